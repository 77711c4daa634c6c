using Microsoft.Xna.Framework;
using IndieEngine;
using Oozi.Model;

namespace Oozi
{
    public class EnemyWalkingPlatform : Enemy
    {
        private AnimationDefinition move;
        private AnimationDefinition moveToRun;
        private AnimationDefinition run;
        private AnimationDefinition runStomp;
        private AnimationDefinition stomp;

        private bool canSeePlayer;
        private float canSeePlayerCooldown;

        private bool isBoosted;

        public override void LoadContentForEnemy()
        {
            this.move = loadAnimation("move");
            this.moveToRun = loadAnimation("move_to_run");
            this.run = loadAnimation("run");
            this.runStomp = loadAnimation("runStomp");
            this.stomp = loadAnimation("Stomp");

            this.startAnimation = move;

            // A fast, bullet-immune, immortal enemy that activates within a distance of 2100.
            this.MOVE_SPEED = 250;
            this.isImmuneToBullets = true;
            this.isImmortal = true;
            this.distanceBasedActivation = 2100;
        }

        public EnemyWalkingPlatform(ModelGameObject gameObject)
            : base(gameObject)
        {

        }

        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);
        }

        public override void UpdateForEnemy()
        {
            base.UpdateForEnemy();

            this.groundMoveHandler(level);
            this.regionCollisionHandler(level);
            updateProtectionTime();

            onHitDamage(level, isBoosted ? run : moveToRun, run);
            // When hit handling leaves it in moveToRun, the boost starts immediately with a fresh
            // 2 s timer. The "see" particle and sound play only if it was not already boosted.
            if (animation == moveToRun)
            {
                if(!isBoosted)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_05_See", world + collisionBox.center + new Vector3(getDirectionFactor() * 100, -70, 0));
                    Level.Get.playSound("W4_MonsterBig_See", WorldCenter);
                }

                isBoosted = true;
                canSeePlayerCooldown = 2f;
                level.playContinuousSound("RockMonster_Run", world + collisionBox.center);
            }
            onStompDamage(level, runStomp, run);
            // The same immediate boost applies when stomp handling leaves it in runStomp.
            if (animation == runStomp)
            {
                if (!isBoosted)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_05_See", world + collisionBox.center + new Vector3(getDirectionFactor() * 100, -70, 0));
                    Level.Get.playSound("W4_MonsterBig_See", WorldCenter);
                }

                isBoosted = true;
                canSeePlayerCooldown = 2f;
                level.playContinuousSound("RockMonster_Run", world + collisionBox.center);
            }

            if (animation == runStomp)
                animation = runStomp;

            if (!die)
            {
                // Hysteresis: while boosted, each sighting refills 2 s, and the boost ends once 2
                // s pass with no sighting. While not boosted, the 0.12 s timer is refilled on
                // every frame without a sighting, so about 8 consecutive sighted frames at 60 fps
                // are needed.
                if (isBoosted)
                {
                    if (canSeePlayer)
                        canSeePlayerCooldown = 2f;
                    else
                    {
                        canSeePlayerCooldown -= timeUnit;
                        if (canSeePlayerCooldown < 0)
                            isBoosted = false;
                    }
                }
                else
                {
                    if (!canSeePlayer)
                    {
                        canSeePlayerCooldown = 0.12f;
                    }
                    else
                    {
                        canSeePlayerCooldown -= timeUnit;
                        if (canSeePlayerCooldown < 0)
                            isBoosted = true;
                    }
                }

                if (!isBoosted)
                {
                    // Returns to patrolling at 200 unless a stomp animation is still playing; move
                    // is not re-set while it already runs.
                    if (animation != move && animation != stomp && animation != runStomp)
                    {
                        animation = move;

                        velocity = new Vector2(200f, 0);
                    }
                }
                else
                {
                    // Entering the boost plays moveToRun followed by run, with the "see" particle
                    // and sound, only if no run-type animation is already playing.
                    if (animation != runStomp && animation != moveToRun && animation != run)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_05_See", world + collisionBox.center + new Vector3(getDirectionFactor() * 100, -70, 0));
                        animation = moveToRun;
                        nextAnimation = run;
                        Level.Get.playSound("W4_MonsterBig_See", WorldCenter);
                    }

                    // While boosted, a run particle is emitted behind it on every frame, and speed
                    // and the running sound are kept up.
                    TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_05_Run", world + collisionBox.center + new Vector3(-getDirectionFactor() * 20, 35, 0));
                    velocity = new Vector2(450, 0);
                    level.playContinuousSound("RockMonster_Run", world + collisionBox.center);
                }
            }

            // Cleared so each sighting counts for one update only.
            canSeePlayer = false;
        }

        public override void reset()
        {
            base.reset();

            // Back to patrolling at 200 with the boost off.
            velocity = new Vector2(200f, 0);
            animation = move;

            isBoosted = false;
        }

        public override void execute(IRegion source, IRegion executedBy)
        {
            if ((level.player.world.X < world.X && direction == Direction.Right) || (level.player.world.X > world.X + collisionBox.boundingBox.Max.X && direction == Direction.Left))
                if (!level.player.IsHidden())
                    canSeePlayer = true;
        }
    }
}
