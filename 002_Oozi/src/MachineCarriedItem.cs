/*
 * A base for items the player can carry, holding the current Stage and the physics properties the
 * collision code reads and writes. makeDamage calls explode only while the item is not dead.
 * explode does nothing here, and subclasses such as the fruit override it.
 */
namespace Oozi
{
    using Oozi.Model;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class MachineCarriedItem : Machine, IPhysics, IRegion, IBox, IStomping, IMakeDamage 
    {
        public Stage stage;
        
        public MachineCarriedItem(ModelGameObject gameObject) : base(gameObject)
        {
        }
        
        public virtual void explode()
        {
        }

        public Vector2 velocity { get; set; }

        public Vector2 forceCollision { get; set; }
        public Vector2 translation { get; set; }
        public float forceJump { get; set; }
        public float forceDoubleJump { get; set; }
        public float forceGravity { get; set; }
        public bool enabled { get; set; }

        public void collisionWithRegion(IRegion region, Vector2 response)
        {
        }

        public virtual void makeDamage()
        {
            if (!dead)
            {
                explode();
            }
        }

        public bool isStomping()
        {
            return true;
        }

        /// <summary>
        /// Lifecycle states of a carried item, switched between by a subclass's Update.
        /// </summary>
        public enum Stage
        {
            Dead,
            Falling,
            Ground,
            Carried,
            Thrown,
            Planted,
            Unpickable
        }
        
        private interface ITriggeredByExplosion
        {
            void Trigger(Vector3 explosionWorld);
        }
    }
}
