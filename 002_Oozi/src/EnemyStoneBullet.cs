/*
 * A falling rock that stays inert until stage becomes 1. It then drops, damaging the player and
 * pushing other enemies, and moves to stage 2 on landing. In stage 2 the punch and flight logic of
 * EnemyStunPunch drives it, and dying in flight moves it to stage 3, where it stops updating. It
 * never moves on its own, can't be stunned and gives no score. The inherited player-collision
 * handler is emptied, so contact damage happens only while it falls.
 */
namespace Oozi {
public class EnemyStoneBullet : EnemyStunPunch {
    public int stage;
    private float fallingTime;
    public EnemyStoneBullet(Oozi.Model.ModelGameObject gameObject) : base(gameObject)
 {
    }
    /// <summary>
    /// Most states share the idle clip, and the crash clip doubles as the death animation.
    /// deathParticle is cleared and then set, so the later value stands.
    /// </summary>
    public override void LoadContentForEnemy() {
        fly = loadAnimation("fly");
        flyHit = loadAnimation("fly");
        hit = loadAnimation("idle");
        move = loadAnimation("idle");
        stomp = loadAnimation("idle");
        stun = loadAnimation("idle");
        stunToFly = loadAnimation("idle");
        stunHit = loadAnimation("idle");
        stunStomp = loadAnimation("idle");
        moveToStun = loadAnimation("idle");
        crash = loadAnimation("idle");
        stunToMove = loadAnimation("idle");
        startAnimation = move;
        deathParticle = null;
        onStompParticle = null;
        deathParticle = "rockUpRemove";
        flyParticle = "rockUpFly";
        hitParticle = "rockMonsterHit";
        punchParticle = null;
        crashParticle = "rockUpRemove";
        deathAnimation = crash;
        FLIGHT_SPEED = 1500f;
        deathSound = "RockAmmo_Remove";
        earlyDraw = true;
        isReallyEnemy = false;
        score = 0;
    }
    protected override bool IsMoving() {
        return false;
    }
    protected override bool IsStunnable() {
        return false;
    }
    public override void collisionWithPlayerHandler(Level level) {
    }
    public override void UpdateForEnemy() {
        if (stage == 1) {
            fallingTime += timeUnit;
            velocity = Microsoft.Xna.Framework.Vector2.Zero;
            if (isCollisionWithPlayer(level)) {
                level.player.makeDamage(this);
            }
            isCrushingUp = true;
            CollideWithOtherEnemies();
            TheGame.Get.ParticleManager.TriggerParticle("rockUpFall", world + collisionBox.center);
            // For the first 0.2 of falling time the rock speeds up by hand, adding FORCE_GRAVITY
            // to forceGravity each frame, without any ground check. After that groundMoveHandler
            // moves it, and a nonzero forceCollision marks the landing.
            if (fallingTime < 0.2f) {
                forceGravity += FORCE_GRAVITY * timeUnit;
                world += new Microsoft.Xna.Framework.Vector3(0f, forceGravity * timeUnit, 0f);
            } else {
                groundMoveHandler(level);
                if (forceCollision != Microsoft.Xna.Framework.Vector2.Zero) {
                    stage = 2;
                    forceGravity = 0f;
                    TheGame.Get.ParticleManager.TriggerParticle("rockUpLand", world + collisionBox.center + new Microsoft.Xna.Framework.Vector3(0f, 50f, 0f));
                    level.playSound("Player_Land1", world);
                }
            }
        }
        // This is not an else, so on the landing frame stage 2 runs at once. While not flying the
        // rock only updates its punch state. In flight, translation and forceCollision are cleared
        // so leftover ground movement doesn't add to UpdateFlight.
        if (stage == 2) {
            isCrushingUp = false;
            if (!isFlying) {
                UpdatePunch();
                return;
            }
            translation = Microsoft.Xna.Framework.Vector2.Zero;
            forceCollision = Microsoft.Xna.Framework.Vector2.Zero;
            UpdateFlight();
            if (die) {
                stage = 3;
            }
        }
    }
    public override void reset() {
        base.reset();
        stage = 0;
        fallingTime = 0f;
    }
}
}
