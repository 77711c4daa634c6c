/*
 * Runs a hazardous bouncing ball that damages the player on contact. It either follows a scripted
 * sequence or, when it has none, moves at a constant vertical speed and reverses when it collides.
 * Each sequence step change, and each free-mode bounce, triggers the same particle and sound.
 * reset sets the starting velocity from SPEED and, in free mode, moves the ball forward by
 * TIME_OFFSET so several balls can be out of phase.
 */
using Oozi.Model;

using Microsoft.Xna.Framework;

using IndieEngine;

namespace Oozi
{
    public class MachineBouncingBall : Machine, IPhysics, IRegion, IBox, ISequence
    {
        public float MOVE_SPEED
        {
            get;
            set;
        }
        public Vector2 velocity
        {
            get;
            set;
        }
        public Vector2 forceCollision
        {
            get;
            set;
        }
        public Vector2 translation
        {
            get;
            set;
        }
        public float forceJump
        {
            get;
            set;
        }
        public float forceDoubleJump
        {
            get;
            set;
        }
        public float forceGravity
        {
            get;
            set;
        }
        public bool enabled
        {
            get;
            set;
        }

        private AnimationDefinition idle;

        private float groundTime;
        private float topTime;
        private float currentTime;

        private bool isMoving;
        private float timeOffset;

        protected SequenceEngine engine;

        private float afterBounceTime = 0f;
        private float particleCooldown;

        private Region collision;

        public MachineBouncingBall(ModelGameObject gameObject) : base(gameObject)
        {
        }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");

            groundTime = 2.5f;
            topTime = 2.5f;

            // If the script leaves them out, SPEED defaults to 200 and TIME_OFFSET to 0.
            MOVE_SPEED = Utils.findFloatValue(script, "SPEED", 200);
            timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);


            collision = new Region();
            collision.type = RegionType.Collision;
            collision.shape = RegionShape.Box;
            collision.collisionBox = collisionBox;


            if (SequenceEngine.isContainSequence(script))
            {
                engine = new SequenceEngine(this, script, level);
            }

            // reset runs last so the velocity and time offset use the values just read.
            reset();
        }

        public void collisionWithRegion(IRegion region, Vector2 response)
        {
        }

        public override void UpdateForMachine()
        {
            base.UpdateForMachine();

            // The player takes damage on every frame of contact, unless they are dying, dead or in
            // the hide state.
            if (isCollisionWithPlayer() && !level.player.die && !level.player.dead &&
                !(level.player.currentState is PlayerHide))
            {
                level.player.makeDamage(this);

                TheGame.Get.ParticleManager.TriggerParticle("voltageBallActive", WorldCenter);
            }

            particleCooldown -= timeUnit;

            if (particleCooldown < 0)
            {
                TheGame.Get.ParticleManager.TriggerParticle("voltageBallIdle", WorldCenter);
            }

            if (engine != null)
            {
                // The current step is saved before the update so a change of step can be detected
                // and marked with effects.
                SequenceStep current = engine.sequence;

                engine.update(timeUnit);

                if (engine.sequence != current)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("voltageBallActive", WorldCenter);
                    TheGame.Get.level.playSound("CannonAmmo_Remove", WorldCenter);
                }
            }
            else
            {
                currentTime += timeUnit;
                afterBounceTime += timeUnit;

                translation = velocity * timeUnit;

                // The collision manager call happens before the move. forceCollision is added to
                // the translation right after it, and any nonzero value counts as a bounce.
                level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);

                world += new Vector3(translation + forceCollision, 0f);

                // Only Y is flipped, so (0, 200) becomes (0, -200). The 0.1 delay stops the ball
                // from flipping twice while it is still overlapping what it hit.
                if (forceCollision != Vector2.Zero && afterBounceTime > .1f)
                {
                    velocity *= new Vector2(1f, -1f);
                    afterBounceTime = 0f;
                    currentTime = 0f;
                    TheGame.Get.ParticleManager.TriggerParticle("voltageBallActive", WorldCenter);
                    TheGame.Get.level.playSound("CannonAmmo_Remove", WorldCenter);                    
                }
            }
        }

        public override void reset()
        {
            base.reset();

            currentTime = timeOffset;

            animation = idle;
            // Movement is only vertical, at MOVE_SPEED along +Y.
            velocity = new Vector2(0f, MOVE_SPEED);

            if (engine != null)
            {
                engine.reset();
            }
            else
            {
                // In free mode, the start position moves forward by velocity times TIME_OFFSET.
                // For example, speed 200 with offset 0.5 moves it 100 units along +Y.
                world += velocity.toVector3() * timeOffset;
            }
        }
    }
}
