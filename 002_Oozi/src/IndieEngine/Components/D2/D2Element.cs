using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace IndieEngine.Components.D2
{
    /// <summary>
    /// A node of the 2D GUI tree. Position is a pixel offset inside the parent, placed by the
    /// alignments within the parent's Size; Scale, AlphaModifier, Color and IsHidden combine down
    /// the tree. PreUpdate resolves the draw values from the parent's resolved ones, so a parent
    /// is resolved before its children.
    /// </summary>
    public abstract class D2Element : D2Base
    {
        public D2Group Parent { get; internal set; }
        public Vector2 Position { get; set; }
        public Vector2 PositionModifier { get; set; }
        public Vector2 Size { get; set; }
        public float Scale { get; set; }
        public byte AlphaModifier { get; set; }
        public Color Color { get; set; }
        public bool IsHidden { get; set; }
        public HorizontalAlignmentType HorizontalAlignment { get; set; }
        public VerticalAlignmentType VerticalAlignment { get; set; }

        /// <summary>Action sent through the menu's ProcessAction when the element gets selected.</summary>
        public string OnSelectAction { get; set; }
        public List<KeyValuePair<int, string>> OnKeyPressedActions { get; private set; }

        /// <summary>Resolved screen rectangle (top-left and scaled size), used for hit tests.</summary>
        public Rectangle targetRectangle;

        protected Vector2 positionDrawValue;
        protected float scaleDrawValue;
        protected Color colorDrawValue;
        protected bool isHiddenDrawValue;

        protected D2Element(D2Group parent)
        {
            Scale = 1;
            AlphaModifier = 255;
            Color = Color.White;
            OnKeyPressedActions = new List<KeyValuePair<int, string>>();
            if (parent != null)
                parent.AddChild(this);
        }

        /// <summary>Centres the element in its parent, so Position becomes its centre's offset from the parent's centre.</summary>
        public void AlignToCenter()
        {
            HorizontalAlignment = HorizontalAlignmentType.CENTER;
            VerticalAlignment = VerticalAlignmentType.CENTER;
        }

        public void AddOnKeyPressedAction(int key, string action)
        {
            OnKeyPressedActions.Add(new KeyValuePair<int, string>(key, action));
        }

        public virtual void PreUpdate()
        {
            // A parentless element lives in screen pixels, aligned within the viewport.
            Vector2 parentPosition = Vector2.Zero;
            Vector2 parentSize = GraphicsModule.Get != null ? GraphicsModule.Get.ViewportSize : Vector2.Zero;
            float parentScale = 1;
            Color parentColor = Color.White;
            bool parentHidden = false;
            if (Parent != null)
            {
                parentPosition = Parent.positionDrawValue;
                parentScale = Parent.scaleDrawValue;
                parentSize = Parent.Size * parentScale;
                parentColor = Parent.colorDrawValue;
                parentHidden = Parent.isHiddenDrawValue;
            }
            scaleDrawValue = Scale * parentScale;
            Vector2 size = Size * scaleDrawValue;
            positionDrawValue = parentPosition + Align(parentSize, size, HorizontalAlignment, VerticalAlignment) + (Position + PositionModifier) * parentScale;

            Color c = Color;
            colorDrawValue = new Color(c.R * parentColor.R / 255, c.G * parentColor.G / 255, c.B * parentColor.B / 255,
                c.A * AlphaModifier / 255 * parentColor.A / 255);
            isHiddenDrawValue = IsHidden || parentHidden;
            targetRectangle = new Rectangle((int)positionDrawValue.X, (int)positionDrawValue.Y, (int)size.X, (int)size.Y);
        }

        /// <summary>Runs after the component's update, once the draw values are resolved.</summary>
        public virtual void PostUpdate()
        {
        }

        public virtual void Draw(Vector2 screenOffset)
        {
        }

        /// <summary>Absolute top-left on screen, as resolved by the last PreUpdate.</summary>
        public Vector2 GetFinalPosition()
        {
            return positionDrawValue;
        }

        public bool IsInside(Vector2 point, float margin = 0)
        {
            return IsInside(targetRectangle, point, margin);
        }

        public static bool IsInside(Rectangle rectangle, Vector2 point, float margin)
        {
            return point.X >= rectangle.Left - margin && point.X < rectangle.Right + margin
                && point.Y >= rectangle.Top - margin && point.Y < rectangle.Bottom + margin;
        }

        public virtual void OnSelected()
        {
        }

        public virtual void OnDeselected()
        {
        }

        /// <summary>
        /// The offset that places a box of the given size inside a container under the alignments
        /// (left and top stay at zero).
        /// </summary>
        protected static Vector2 Align(Vector2 container, Vector2 size, HorizontalAlignmentType horizontal, VerticalAlignmentType vertical)
        {
            Vector2 offset = Vector2.Zero;
            if (horizontal == HorizontalAlignmentType.CENTER)
                offset.X = (container.X - size.X) / 2;
            else if (horizontal == HorizontalAlignmentType.RIGHT)
                offset.X = container.X - size.X;
            if (vertical == VerticalAlignmentType.CENTER)
                offset.Y = (container.Y - size.Y) / 2;
            return offset;
        }

        /// <summary>Straight colour to the premultiplied tint SpriteBatch expects.</summary>
        protected Color Tint()
        {
            return Color.FromNonPremultiplied(colorDrawValue.R, colorDrawValue.G, colorDrawValue.B, colorDrawValue.A);
        }
    }
}
