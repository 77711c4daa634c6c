/*
 * Runs a snail enemy that sits idle until a region or trigger asks it to move, then crawls along
 * the ground at MOVE_RUN and dies when it hits a wall or lands after running off a ledge.
 * UpdateForEnemy works as a small state machine over the State field. Each update checks for a
 * landing, then restores gravity, detects a ledge, sets the run speed and handles the Idle-to-Move
 * switch, in that order. Ground movement, the wall check and player damage follow.
 * handleRegionTrigger and execute only set newState, so the actual switch to Move happens in a
 * later update.
 */
namespace Oozi
{
    using IndieEngine;
    using IndieEngine.Components;
    using Microsoft.Xna.Framework;

    public class EnemySnail04 : Enemy
    {
        // animation definition
        private Oozi.Model.AnimationDefinition idle;
        private Oozi.Model.AnimationDefinition idleToMove;
        private Oozi.Model.AnimationDefinition move;
        private Oozi.Model.AnimationDefinition moveToFall;
        private Oozi.Model.AnimationDefinition moveToHit;
        private Oozi.Model.AnimationDefinition fall;
        private Oozi.Model.AnimationDefinition fallToHit;

        /// <summary>
        /// Cleared while the run-to-fall transition plays, which skips groundMoveHandler for those
        /// frames; set again once that transition has ended.
        /// </summary>
        private bool gravityOn = true;

        private State state;
        /// <summary>
        /// Requested state written by handleRegionTrigger and execute; UpdateForEnemy reads it only
        /// while the snail is still idle.
        /// </summary>
        private State newState;

        public float MOVE_RUN { get; set; }

        public EnemySnail04(Oozi.Model.ModelGameObject gameObject) : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            this.state = State.Idle;

            // load animation
            idle = loadAnimation("Idle");
            idleToMove = loadAnimation("Idle_to_Run");
            move = loadAnimation("Run");
            moveToFall = loadAnimation("Run_to_Fall");
            moveToHit = loadAnimation("Run_to_Hit");
            fall = loadAnimation("Fall");
            fallToHit = loadAnimation("Fall_to_Hit");

            startAnimation = idle;
            playRemoveParticleWhenDead = false;
        }

        public override void UpdateForEnemy()
        {
            if (this.state == State.Fall)
            {
                // A landing is either a negative vertical collision force or accumulated
                // forceGravity above 3000; in both cases the snail becomes Hit, plays the
                // fall-to-hit animation and is marked dead.
                if (forceCollision.Y < 0 || forceGravity > 3000f)
                {
                    this.state = State.Hit;
                    animation = fallToHit;
                    die = true;

                    Level.Get.playSound("Player_Land1", WorldCenter);

                    TheGame.Get.ParticleManager.TriggerParticle(
                        "enemyLand",
                        world + collisionBox.center);
                }
            }

            // Gravity resumes only once nextAnimation is null again, after the Run_to_Fall
            // transition has handed over to the Fall loop.
            if (this.state == State.Fall && nextAnimation == null)
            {
                gravityOn = true;
            }

            // A moving snail with no vertical collision force has left the ground, so it stops,
            // plays the fall transition, emits a particle 40 units above its centre and switches
            // gravity off.
            if (this.state == State.Move && forceCollision.Y == 0)
            {
                this.state = State.Fall;
                velocity = Vector2.Zero;
                nextAnimation = fall;
                animation = moveToFall;

                TheGame.Get.ParticleManager.TriggerParticle(
                    "snail04Wonder",
                    world + collisionBox.center - new Vector3(0, 40, 0));

                gravityOn = false;
            }

            // Velocity is set only when nextAnimation is null, so the snail does not slide while
            // the Idle_to_Run transition plays.
            if (this.state == State.Move &&
                forceCollision.Y != 0 && nextAnimation == null)
            {
                TheGame.Get.ParticleManager.TriggerParticle(
                    "snail04Move",
                    world + collisionBox.center);

                velocity = new Vector2(MOVE_RUN, 0);
            }

            // This check runs after the Move checks, so the first frame that applies run velocity
            // comes in a later update.
            if (this.state == State.Idle && newState == State.Move)
            {
                this.state = State.Move;
                nextAnimation = move;
                animation = idleToMove;

                TheGame.Get.ParticleManager.TriggerParticle(
                    "snail04Start",
                    world + collisionBox.center);
            }

            if (gravityOn)
            {
                groundMoveHandler(level, false);
            }

            // Wall contact kills the snail in any state, zeroes its velocity and shows the
            // run-to-hit animation.
            if (isHitWall())
            {
                die = true;
                animation = moveToHit;
                velocity = Vector2.Zero;
            }
            
            // A dead snail deals no damage; after a hit the enemy's protection timer is reset, so
            // later frames are gated by isProtected.
            if (!die && isCollisionWithPlayer(level) && !isProtected())
            {
                level.player.makeDamage(this);
                _protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
            }
        }

        public override void handleRegionTrigger(Oozi.Model.IRegion region)
        {
            newState = State.Move;
            level.removeRegion(region);
            Level.Get.playSound("Snail_Attack", WorldCenter);
        }

        public override void execute(Oozi.Model.IRegion source, Oozi.Model.IRegion executedBy)
        {
            newState = State.Move;
            UpdateAlways = true;
            source.dead = true;
            Level.Get.playSound("Snail_Attack", WorldCenter);
        }

        public override void reset()
        {
            base.reset();
            this.state = State.Idle;
            newState = State.Idle;
            animation = idle;
            velocity = new Vector2(0, 0);
            UpdateAlways = false;
        }

        /// <summary>
        /// A snail counts as eliminated as soon as it starts falling, before it lands.
        /// </summary>
        public override bool IsEliminated()
        {
            return base.IsEliminated() || this.state == State.Fall;
        }
    }
}
