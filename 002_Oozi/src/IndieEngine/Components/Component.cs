using System;
using IndieEngine.Components.D2;

namespace IndieEngine.Components
{
    /// <summary>
    /// A part of a GameObject; it registers with its owner, which updates it while Enabled. With
    /// no owner it is driven by hand.
    /// </summary>
    public class Component : D2Base
    {
        protected GameObject owner;

        public GameObject Owner
        {
            get { return owner; }
        }

        public bool Enabled { get; set; }

        public Component(GameObject owner)
        {
            this.owner = owner;
            Enabled = true;
            if (owner != null)
            {
                owner.AddComponent(this);
            }
        }

        public virtual void Update(TimeSpan timeSpan)
        {
        }

        public T As<T>() where T : class
        {
            return this as T;
        }

        /// <summary>
        /// Called when the owner is removed from the game.
        /// </summary>
        protected internal virtual void OnOwnerRemoved()
        {
        }
    }
}
