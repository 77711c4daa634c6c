/*
 * A top-solid ground region that breaks under the player. LoadContent registers it as a collision.
 * onEnter (for a stomping Player only), handleRegionTrigger and execute each remove the region
 * from the collision manager, zero the player's gravity and set the player's bounce to the
 * configured ground bounce force.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class MachineRegionGroundRegion : MachineRegion, IOnEnter, ITrigger
    {
        public MachineRegionGroundRegion(Region region) : base(region)
        {

        }

        public override void LoadContent(ILevel level)
        {
            this.level = (Level)level;
            type = RegionType.GroundRegion;
            collisionType = CollisionType.TopSolid;
            level.addCollision(this);
        }

        /// <summary>
        /// Update does nothing, because the region acts only through these calls.
        /// </summary>
        public override void Update(GameTime gameTime, float timeUnit)
        {
        }

        public void onEnter(IRegion intruder)
        {
            // Any other intruder, or a player who is not stomping, leaves the region in place.
            if (intruder is Player && ((Player)(intruder)).isStomping())
            {
                level.collisionManager.removeCollision(this);
                level.player.forceGravity = 0;
                level.player.forceBounce = Configuration.MACHINE_GROUND_BOUNCE_FORCE;
                
            }
        }


        public void handleRegionTrigger(IRegion region)
        {
            level.collisionManager.removeCollision(this);
            level.player.forceGravity = 0;
            level.player.forceBounce = Configuration.MACHINE_GROUND_BOUNCE_FORCE;
        }


        public void execute(IRegion source, IRegion executedBy)
        {
            level.collisionManager.removeCollision(this);
            level.player.forceGravity = 0;
            level.player.forceBounce = Configuration.MACHINE_GROUND_BOUNCE_FORCE;
        }
    }


}
