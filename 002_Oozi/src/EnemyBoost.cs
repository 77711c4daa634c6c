/*
 * Drives an enemy that walks at a patrol pace and switches to a faster run once it has sensed the
 * player for a short time. It drops back to walking after losing sight for a while. execute sets a
 * sight flag that UpdateForEnemy reads and then clears at its end, so sight has to be reported
 * again before every update. A countdown turns this per-frame flag into a delay before boosting
 * and a grace period before calming. An optional DOOR script value links a machine door that is
 * closed whenever the player is seen.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi {
public class EnemyBoost : Enemy {
    /// <summary>
    /// Objects with this definition id are immortal and use a different run particle with a lower
    /// offset.
    /// </summary>
    private const int W3_Robot_04_ID = 710;

    AnimationDefinition move;
    AnimationDefinition run;

    // boost related
    bool canSeePlayer = false;
    /// <summary>
    /// Counts down by timeUnit each update: the time left before boosting while calm, or before
    /// calming while boosted.
    /// </summary>
    float canSeePlayerCooldown = 0;
    bool isBoosted = false;

    // special case
    int doorID = 0;
    MachineDoor door = null;

    public override void LoadContentForEnemy() {
        move = loadAnimation("move");
        run = loadAnimation("run");
        deathAnimation = loadAnimation("Dead");
        deathSound = null;
        deathParticle = "rockMonster05Remove";

        startAnimation = move;
        MOVE_SPEED = 250f;
        isImmuneToBullets = true;

        distanceBasedActivation = 2100f;

        // make W3_Robot_04 indestructible
        if (gameObject.definitionId == W3_Robot_04_ID) {
            isImmortal = true;
        }

        // Zero means no linked door; the door object itself is looked up lazily in execute.
        doorID = (int)Utils.findFloatValue(script, "DOOR", 0f);
    }

    public EnemyBoost(ModelGameObject gameObject) : base(gameObject) {
    }

    public override void Update(GameTime gameTime, float timeUnit) {
        base.Update(gameTime, timeUnit);
    }

    public override void UpdateForEnemy() {
        base.UpdateForEnemy();

        groundMoveHandler(level);

        regionCollisionHandler(level);

        updateProtectionTime();

        // state for player and bullets
        if (!die) {
            // boost state
            if (isBoosted) {
                // Each update with sight refills a one-unit grace period; with timeUnit 0.25 the
                // countdown goes 0.75, 0.5, 0.25, 0, -0.25, so the enemy calms on the fifth update
                // without sight.
                if (canSeePlayer) {
                    canSeePlayerCooldown = 1f;
                } else {
                    canSeePlayerCooldown -= timeUnit;
                    if (canSeePlayerCooldown < 0) {
                        isBoosted = false;
                    }
                }
            } else {
                // normal state
                if (!canSeePlayer) {
                    // Any update without sight restarts the 0.12 delay, so sight must last without
                    // a gap before boosting starts.
                    canSeePlayerCooldown = 0.12f;
                } else {
                    canSeePlayerCooldown -= timeUnit;
                    if (canSeePlayerCooldown < 0) {
                        isBoosted = true;
                    }
                }
            }

            if (!isBoosted) {
                animation = move;
                velocity = new Vector2(200, 0);
            } else {
                // see player
                if (animation != run) {
                    // The spotting particle fires only on the first boosted update, while the
                    // animation is not yet run.
                    TheGame.Get.ParticleManager.TriggerParticle("rockMonster05See", world + collisionBox.center + new Vector3(getDirectionFactor() * 100, -20, 0));
                }
                // run
                animation = run;

                if (gameObject.definitionId != W3_Robot_04_ID) {
                    TheGame.Get.ParticleManager.TriggerParticle("rockMonster05Run", world + collisionBox.center + new Vector3(getDirectionFactor() * -20, 70, 0));
                } else {
                    TheGame.Get.ParticleManager.TriggerParticle("robot04Run", world + collisionBox.center + new Vector3(getDirectionFactor() * -20, 55, 0));
                }

                velocity = new Vector2(450, 0);

                level.playContinuousSound("RockMonster_Run", world + collisionBox.center);
            }
        }

        // Cleared here so a stale sighting cannot keep the enemy boosted.
        canSeePlayer = false;
    }

    public override void reset() {
        base.reset();
        velocity = new Vector2(200, 0);
    }

    public override void execute(IRegion source, IRegion executedBy) {
        // The player counts as seen only when ahead in the facing direction: left of the origin
        // when facing left, or past the collision box's right edge when facing right.
        if (((level.player.world.X < world.X) && (direction == Direction.Left)) || ((level.player.world.X > world.X + collisionBox.boundingBox.Max.X) && (direction == Direction.Right))) {
            if (!level.player.IsHidden()) {
                canSeePlayer = true;

                // special case: linked door
                if (doorID != 0 && door == null) {
                    // Stored after the first lookup so later sightings reuse the same door.
                    door = (MachineDoor)level.machineLayer.map[doorID];
                }
                if (door != null) {
                    // close door
                    door.Close();
                }
            }
        }
    }
}
}
