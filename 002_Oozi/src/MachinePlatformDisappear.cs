/*
 * A platform that hides some seconds after the player first lands on it, then reappears. Once
 * touched, a timer keeps running even if the player leaves. After 1 second the hide clip starts,
 * and collision is removed 0.2 into it. The show clip starts after 5, and collision returns 0.5
 * into showing, which also re-arms the timer. isCollisionRemoved keeps each removeCollision
 * matched by one addCollision.
 */
namespace Oozi {
internal class MachinePlatformDisappear : Machine, ISequence, Oozi.Model.IOnEnter, Oozi.Model.ILoadContent, Oozi.Model.IReset, IMovingPlatform {
    private Oozi.Model.AnimationDefinition idle;
    private Oozi.Model.AnimationDefinition hideToIdle;
    private Oozi.Model.AnimationDefinition idleToHide;
    private float timeHidden;
    private float timeOnBubble;
    private bool isCollisionRemoved;
    public float forceJump { get; set; }
    public float forceGravity { get; set; }
    public float MOVE_SPEED { get; set; }
    public Microsoft.Xna.Framework.Vector2 translation { get; set; }
    /// <summary>
    /// Reads always give the default value and writes are ignored.
    /// </summary>
    public override Oozi.Model.CollisionType collisionType {
        get {
            return default(Oozi.Model.CollisionType);
        }
        set {
        }
    }
    public MachinePlatformDisappear(Oozi.Model.ModelGameObject gameObject) : base(gameObject)
 {
    }
    public void onEnter(Oozi.Model.IRegion intruder)
 {
    }
    public override void LoadContentForMachine() {
        idle = loadAnimation("Idle");
        hideToIdle = loadAnimation("Show");
        hideToIdle.isLooped = false;
        idleToHide = loadAnimation("Hide");
        idleToHide.isLooped = false;
        animation = idle;
        reset();
        level.collisionManager.addCollision(this);
    }
    public override void UpdateForMachine() {
        Microsoft.Xna.Framework.Vector3 savedWorld = world;
        if (animation == idle) {
            bool playerOnTop = isCollisionWithPlayer();
            // timeOnBubble is 0 only until first contact in each cycle, so the land particle fires
            // once per cycle.
            if (timeOnBubble == 0f) {
                if (playerOnTop) {
                    TheGame.Get.ParticleManager.TriggerParticle("W4_BubblePlatform_Land", WorldCenter);
                }
            }
            if (playerOnTop || timeOnBubble > 0f) {
                timeOnBubble += timeUnit;
            }
            if (timeOnBubble > 1f) {
                animation = idleToHide;
                TheGame.Get.ParticleManager.TriggerParticle("W4_BubblePlatform_Hide", WorldCenter);
            }
        }
        // The player-on-top test uses the box lifted 70 units in Y, and world is restored at once,
        // so the shift never persists. This test also runs during the hide clip.
        if (animation == idle || animation == idleToHide) {
            world -= new Microsoft.Xna.Framework.Vector3(0f, 70f, 0f);
            if (isCollisionWithPlayer()) {
                level.player.onPlatform(this);
            }
            world = savedWorld;
        }
        if (animation == idleToHide && animationTime > 0.2f && !isCollisionRemoved) {
            isCollisionRemoved = true;
            level.collisionManager.removeCollision(this);
            Level.Get.playSound("W4_BubblePlatform_Hide", WorldCenter);
        }
        if (animation == idleToHide && animationTime > 5f) {
            animation = hideToIdle;
            TheGame.Get.ParticleManager.TriggerParticle("W4_BubblePlatform_Show", WorldCenter);
        }
        if (animation == hideToIdle && animationTime > 0.5f && isCollisionRemoved) {
            isCollisionRemoved = false;
            level.collisionManager.addCollision(this);
            Level.Get.playSound("W4_BubblePlatform_Show", WorldCenter);
            timeOnBubble = 0f;
        }
        if (animation == hideToIdle && isAnimationFinished()) {
            animation = idle;
        }
    }
    /// <summary>
    /// Collision is re-added only when it was removed, so add and remove calls stay paired.
    /// LoadContent calls reset while the flag is still false, then adds collision itself.
    /// </summary>
    public override void reset() {
        base.reset();
        if (isCollisionRemoved) {
            level.collisionManager.addCollision(this);
        }
        isCollisionRemoved = false;
        timeHidden = 0f;
        timeOnBubble = 0f;
        animation = idle;
        animationTime = 5f;
    }
}
}
