/*
 * Runs an immortal spike ball that is moved by the base sequence engine. It plays its own move
 * sound only while the current step is a SequenceMove.
 */
using Microsoft.Xna.Framework;

using Oozi.Model;

namespace Oozi
{
    public class EnemySpikeBall : EnemyWasp02
    {
        public EnemySpikeBall(ModelGameObject gameObject) : base(gameObject)
        {
        }

        public override void UpdateForEnemy()
        {
            base.UpdateForEnemy();

            // Without an engine, no sound plays. Circle steps get the particle from the base class
            // but not this sound.
            if (engine != null && engine.sequence is SequenceMove)
            {
                level.playContinuousSound("SpikeBall_Move", world + collisionBox.center);
            }
        }

        public override void LoadContentForEnemy()
        {
            fly = loadAnimation("Idle");
            hit = loadAnimation("Idle");
            stomp = loadAnimation("Idle");

            init();

            isImmortal = true;

            // Setting flySound to null stops the base class from playing its continuous fly sound,
            // so only the move sound is heard.
            flySound = null;
            flyParticleOffset = Vector3.Zero;
            flyParticle = "w2spikeballMove";
        }
    }
}
