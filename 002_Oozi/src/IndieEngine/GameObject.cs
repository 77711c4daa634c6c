using System;
using System.Collections.Generic;
using IndieEngine.Components;

namespace IndieEngine
{
    /// <summary>
    /// An object of the game loop; it registers itself with the running IndieGame and updates its
    /// enabled components in the order they were created.
    /// </summary>
    public class GameObject
    {
        readonly List<Component> components = new List<Component>();

        public bool UpdateThoughPaused { get; set; }

        internal bool IsRemoved { get; private set; }

        public GameObject()
        {
            if (IndieGame.Get != null)
            {
                IndieGame.Get.AddGameObject(this);
            }
        }

        internal void AddComponent(Component component)
        {
            components.Add(component);
        }

        internal void OnRemoved()
        {
            IsRemoved = true;
            for (int i = 0; i < components.Count; i++)
            {
                components[i].OnOwnerRemoved();
            }
        }

        public virtual void Update(TimeSpan timeSpan)
        {
            // Indexed so that components created during the update are updated too.
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].Enabled)
                {
                    components[i].Update(timeSpan);
                }
            }
        }

        /// <summary>
        /// Does nothing here; an owner whose components send it actions overrides this and hands
        /// them to its state machine (UIMenu does).
        /// </summary>
        public virtual void ProcessAction(string action)
        {
        }
    }
}
