/*
 * Provides the shared behaviour for flying enemies. It moves along an optional scripted sequence,
 * plays a continuous sound, emits movement particles and handles stomp or hit damage against the
 * player. Subclasses load their own animations and must call init after fly is set. UpdateForEnemy
 * drives the sequence engine and damage each frame. reset rewinds the engine.
 */
using Microsoft.Xna.Framework;

using Oozi.Model;

namespace Oozi
{
    public class EnemyWasp02 : Enemy, ISequence
    {
        protected AnimationDefinition fly;
        protected AnimationDefinition hit;
        protected AnimationDefinition stomp;

        protected SequenceEngine engine;
        protected string flyParticle;
        protected Vector3 flyParticleOffset;

        protected string flySound;

        /// <summary>
        /// Subclasses set this to false to turn off the stomp and hit damage checks below.
        /// </summary>
        protected bool dealsDamage = true;

        public EnemyWasp02(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            fly = loadAnimation("Fly");

            flyParticle = "waspFly";
            flySound = "Wasp_Fly";

            init();

            flyParticleOffset = new Vector3(10f, 0f, 0f);
            score = 0;
        }

        /// <summary>
        /// This reads fly, so it must run after fly is loaded. The sequence engine is created only
        /// when the script contains a sequence. Otherwise engine stays null and the enemy does not
        /// move.
        /// </summary>
        protected void init()
        {
            startAnimation = fly;

            if (SequenceEngine.isContainSequence(script))
            {
                engine = new SequenceEngine(this, script, level);
            }

            collisionType = CollisionType.Solid;
        }

        public override void UpdateForEnemy()
        {
            if (engine != null)
            {
                // Sound and particles are tied to having an engine. A static enemy gets neither.
                engine.update(timeUnit);

                if (flySound != null)
                {
                    Level.Get.playContinuousSound(flySound, WorldCenter);
                }

                if (flyParticle != null)
                {
                    // Particles come out only during move or circle steps, not during pauses or
                    // other step types.
                    if (engine.sequence is SequenceMove || engine.sequence is SequenceCircle)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle(flyParticle, world + collisionBox.center 
                            + flyParticleOffset);
                    }
                }
            }

            // When damage is on, stomp is checked before hit. Both fall back to the fly animation.
            if (dealsDamage)
            {
                onStompDamage(level, stomp, fly);
                onHitDamage(level, hit, fly);
            }

            updateProtectionTime();
        }

        public override void reset()
        {
            base.reset();

            // reset rewinds the sequence so the enemy starts its path again from the beginning.
            if (engine != null)
            {
                engine.reset();
            }
        }
    }
}
