using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace IndieEngine.Components.D2
{
    /// <summary>
    /// Component owning a tree of 2D elements under Root (which spans the viewport). Each update
    /// advances its animations, resolves the tree (PreUpdate) and then runs the elements'
    /// PostUpdate; it is drawn with the UI drawables unless hidden or disabled. It leaves the UI
    /// drawables when its owner is removed.
    /// </summary>
    public class D2Component : Component, GraphicsModule.Drawable2D
    {
        readonly Dictionary<string, List<D2Animation>> animationSets = new Dictionary<string, List<D2Animation>>();
        readonly List<D2Animation> animations = new List<D2Animation>();

        public D2Group Root { get; private set; }
        public bool IsHidden { get; set; }

        public D2Component(GameObject owner, bool addToUI)
            : base(owner)
        {
            Root = new D2Group(null);
            Root.Size = GraphicsModule.Get.ViewportSize;
            if (addToUI)
                GraphicsModule.Get.AddDrawableUI2D(this);
        }

        public void AddAnimationToSet(D2Animation animation, string set)
        {
            List<D2Animation> list;
            if (!animationSets.TryGetValue(set, out list))
                animationSets[set] = list = new List<D2Animation>();
            list.Add(animation);
            animations.Add(animation);
        }

        /// <summary>Starts every animation of the set, stopping other animations of the same targets.</summary>
        public void PlayAnimationSet(string set)
        {
            List<D2Animation> list;
            if (!animationSets.TryGetValue(set, out list))
                return;
            foreach (D2Animation animation in list)
            {
                foreach (D2Animation other in animations)
                    if (other.Target == animation.Target)
                        other.Stop();
                animation.Play();
            }
        }

        public bool IsPlayingAnimation
        {
            get
            {
                foreach (D2Animation animation in animations)
                    if (animation.IsPlaying)
                        return true;
                return false;
            }
        }

        public override void Update(TimeSpan timeSpan)
        {
            base.Update(timeSpan);
            foreach (D2Animation animation in animations)
                animation.Update(timeSpan);
            PreUpdate();
            Root.PostUpdate();
        }

        /// <summary>Resolves the draw values of the whole tree.</summary>
        public virtual void PreUpdate()
        {
            Root.Size = GraphicsModule.Get.ViewportSize;
            Root.PreUpdate();
        }

        /// <summary>Resolves the tree again, so changes made after this frame's update show at once, and draws it.</summary>
        public virtual void Draw(Vector2 screenOffset)
        {
            if (!Enabled || IsHidden)
                return;
            PreUpdate();
            Root.Draw(screenOffset);
        }

        protected internal override void OnOwnerRemoved()
        {
            base.OnOwnerRemoved();
            GraphicsModule.Get.RemoveDrawableUI2D(this);
        }
    }
}
