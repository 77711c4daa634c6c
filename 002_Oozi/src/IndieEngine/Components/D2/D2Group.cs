using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace IndieEngine.Components.D2
{
    /// <summary>
    /// Element with children. Children are resolved, updated and drawn in list order, so the
    /// first child is at the back.
    /// </summary>
    public class D2Group : D2Element
    {
        public List<D2Element> Children { get; private set; }

        public D2Group(D2Group parent)
            : base(parent)
        {
            Children = new List<D2Element>();
        }

        /// <summary>Appends the element (moving it from its old parent), so it is drawn in front.</summary>
        public void AddChild(D2Element element)
        {
            if (element.Parent != null)
                element.Parent.Children.Remove(element);
            element.Parent = this;
            Children.Add(element);
        }

        public void RemoveChild(D2Element element)
        {
            if (Children.Remove(element))
                element.Parent = null;
        }

        /// <summary>Moves the child to the start of the list, behind its siblings.</summary>
        public void SetFirst(D2Element element)
        {
            if (Children.Remove(element))
                Children.Insert(0, element);
        }

        public override void PreUpdate()
        {
            base.PreUpdate();
            for (int i = 0; i < Children.Count; i++)
                Children[i].PreUpdate();
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
            for (int i = 0; i < Children.Count; i++)
                Children[i].PostUpdate();
        }

        public override void Draw(Vector2 screenOffset)
        {
            if (isHiddenDrawValue)
                return;
            for (int i = 0; i < Children.Count; i++)
                Children[i].Draw(screenOffset);
        }
    }
}
