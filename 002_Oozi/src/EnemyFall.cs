/*
 * A falling enemy that drops under growing gravity until it collides vertically or is protected,
 * and then marks itself dead. reset leaves it dead and undrawn with full gravity. The first
 * UpdateForEnemy after that makes it visible, plays a world-1 start particle once, lowers gravity
 * to 0.8 × FORCE_GRAVITY, and from then on each update runs fall(). fall() emits trail particles,
 * integrates gravity and applies the collision manager's correction, and the landing effects are
 * chosen by the object's exact name.
 */
using System;
using Microsoft.Xna.Framework;
using IndieEngine;
using Oozi.Model;

namespace Oozi
{
    public class EnemyFall : Enemy
    {
        public EnemyFall(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            // World 2 enemies get a smaller collision box, from (20, 20) to (180, 180).
            this.startAnimation = loadAnimation("Idle");

            if (level.WorldNumber == 2)
                Oozi.Model.Utils.changeCollisionBox(this, new Vector3[] { new Vector3(20, 20, 0), new Vector3(180, 180, 0) });
        }

        /// <summary>
        /// A one-shot flag that only reset clears.
        /// </summary>
        private bool startParticlePlayed = false;

        /// <summary>
        /// Seconds accumulated since the last trail particle.
        /// </summary>
        private float fallParticleCooldown;

        public override void UpdateForEnemy()
        {
            // Set on every update, which undoes reset's DrawEnabled = false.
            DrawEnabled = true;
            if (!startParticlePlayed)
            {
                startParticlePlayed = true;

                if (level.WorldNumber == 1)
                    TheGame.Get.ParticleManager.TriggerParticle("acornStart", world + collisionBox.center);

                forceGravity = FORCE_GRAVITY * 0.8f;
            }

            fall();

            // forceCollision is filled during fall(), so any vertical push, whether landing or
            // hitting from below, ends the fall on the same frame.
            if ((forceCollision.Y != 0) || isProtected())
            {
                dead = true;
                this._protectionTime = 0;
                forceGravity = 0;
                if (name.Equals("W1_Acorn_01"))
                {
                    TheGame.Get.ParticleManager.TriggerParticle("acornRemove", world + collisionBox.center);
                    Level.Get.playSound("Acorn_Land",WorldCenter);
                }
                if (name.Equals("W2_FallingStoneEnemy_01"))
                {
                    TheGame.Get.ParticleManager.TriggerParticle("fallingStoneRemove", world + collisionBox.center + new Vector3(0,70,0));
                    level.playSound(IndieEngine.CommonTools.Random.Next(2) == 0 ? "RollingStone_Remove" : "RollingStone_Remove2", world + collisionBox.center);
                }
            }
        }

        private void fall()
        {
            fallParticleCooldown += Level.Get.timeUnit;
            // A trail particle about every 0.1 s: the acorn trail for W1_Acorn_01, and the stone
            // trail for any world 2 enemy.
            if (fallParticleCooldown > 0.1f)
                {
                fallParticleCooldown = 0;
                if (name.Equals("W1_Acorn_01"))
                    {
                    TheGame.Get.ParticleManager.TriggerParticle("acornFall", world + collisionBox.center);
                }

                if(level.WorldNumber == 2)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("fallingStoneFall", world + collisionBox.center);
                }
            }

            // Gravity grows by a quarter of FORCE_GRAVITY per second. The cap to 1.2 ×
            // FORCE_GRAVITY is applied after the translation is computed, and starting from 0.8 it
            // is reached after 1.6 s.
            this.forceGravity += (FORCE_GRAVITY * timeUnit * 0.25f);

            this.translation = ((this.velocity * getDirectionFactor()) + new Vector2(0, this.forceGravity)) * timeUnit;
            
            if (forceGravity > FORCE_GRAVITY * 1.2f)
                forceGravity = FORCE_GRAVITY * 1.2f;

            // The collision manager sets forceCollision from the pending translation, and the
            // position then receives both.
            this.level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
            this.world += new Vector3(translation + forceCollision, 0);

            if (forceCollision.Y < 0)
            {
                // An upward push means the enemy landed, so gravity is cleared.
                this.forceGravity = 0;
            }
        }

        public override void reset()
        {
            base.reset();

            this.dead = true;
            this.visible = true;
            this.velocity = Vector2.Zero;
            this.startParticlePlayed = false;

            DrawEnabled = false;
            forceGravity = FORCE_GRAVITY;
        }
    }
}
