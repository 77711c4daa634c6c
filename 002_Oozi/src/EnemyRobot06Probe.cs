/*
 * Runs an immortal, harmless probe that follows the base sequence movement and closes a linked
 * door when the player comes near. The door is found by the DOOR id in the machine map on the
 * first update that needs it. Hits and stomps only play a bounce animation.
 */
using Microsoft.Xna.Framework;

using Oozi.Model;

namespace Oozi
{
    public class EnemyRobot06Probe : EnemyWasp02
    {
        private Vector3 targetOffset;
        private Vector3 initialWorld;

        private float timeOffset;
        private MachineDoor door;
        private int doorID;

        public EnemyRobot06Probe(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            fly = loadAnimation("Idle");
            hit = loadAnimation("hit");
            stomp = loadAnimation("hit");

            init();

            isImmortal = true;
            flyParticleOffset = Microsoft.Xna.Framework.Vector3.Zero;
            initialWorld = world;

            // A DOOR value of 0 (the default) means no door is linked, and the probe only moves.
            doorID = (int)Utils.findFloatValue(script, "DOOR", 0);

            flyParticle = "robot06Idle";
            dealsDamage = false;

            flySound = "W1_PlatformMove_Idle";
        }

        public override void UpdateForEnemy()
        {
            base.UpdateForEnemy();

            // The door is looked up lazily, on the first update, and the result is cast to
            // MachineDoor.
            if (door == null && doorID != 0)
            {
                door = (MachineDoor)level.machineLayer.map[doorID];
            }

            if (door != null)
            {
                // If the player's center is within 150 units, the door closes. Close does nothing
                // when the door is already closed, so repeated calls have no effect.
                if ((WorldCenter - level.player.WorldCenter).Length() < 150)
                {
                    door.Close();
                }
            }
   
            onHitBounce(level, hit, fly);
            onStompBounce(level, hit, fly);

            // This is set again after every update so nothing turns damage back on.
            dealsDamage = false;
        }

        public override void reset()
        {
            base.reset();
        }
    }
}
