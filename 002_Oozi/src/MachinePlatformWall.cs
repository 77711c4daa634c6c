/*
 * A platform that cycles between shown and hidden. After TIME_IDLE in idle it plays idle-to-hide
 * and removes its collision turnTime into that clip. It stays hidden for TIME_HIDDEN, then plays
 * hide-to-idle and re-adds its collision turnTime into that clip. isCollisionRemoved records
 * whether the collision is currently removed, so that adds and removes stay paired. Definition id
 * 770 makes a rotating variant: it uses a different sound and a turnTime of 0.9, and it damages
 * the player on contact in both states. reset starts the clock at TIME_OFFSET, so walls can be out
 * of phase.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    class MachinePlatformWall : Machine, IMovingPlatform, ISequence, IOnEnter
    {
        AnimationDefinition idle;
        AnimationDefinition hide;
        AnimationDefinition hideToIdle;
        AnimationDefinition idleToHide;

        float timeIdle;
        float timeHidden;

        bool isCollisionRemoved = false;
        float timeOffset=0;
        bool isRotating;

        public float forceJump { get; set; }
        public float forceGravity { get; set; }
        public float MOVE_SPEED { get; set; }
        public Vector2 translation { get; set; }
        /// <summary>
        /// The collision type is always TopSolid, and the setter ignores any assigned value.
        /// </summary>
        public override CollisionType collisionType { get { return CollisionType.TopSolid; } set { } }
        float turnTime=0.83f;

        public MachinePlatformWall(ModelGameObject gameObject)
            : base(gameObject)
        {

        }

        public void onEnter(IRegion intruder)
        {
        
        }

        public override void LoadContentForMachine()
        {
            if (gameObject.definitionId == 770)
            {
                isRotating = true;
                turnTime = 0.9f;
            }
            idle = loadAnimation("Idle");
            hide = loadAnimation("Hide");
            hideToIdle = loadAnimation("Hide_To_Idle");
            idleToHide = loadAnimation("Idle_To_Hide");
            animation = idle;
            timeIdle = Utils.findFloatValue(script, "TIME_IDLE", 3f);
            timeHidden = Utils.findFloatValue(script, "TIME_HIDDEN", 3f);
            timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0f);

            reset();
            level.collisionManager.addCollision(this);
        }

        public override void UpdateForMachine()
        {
            // The checks run in order within one update, and each compares the current clip with
            // animationTime.
            if (animation == idle && animationTime > timeIdle)
            {
                animation = idleToHide;
            }
            // With the default turnTime of 0.83, collision drops 0.83 time units into the hide
            // transition, and only once per cycle.
            if (animation == idleToHide && animationTime > turnTime && !isCollisionRemoved)
            {
                isCollisionRemoved = true;
                level.collisionManager.removeCollision(this);
                if (!isRotating)
                {
                    TheGame.Get.level.playSound("W3_WallPlatform_In", WorldCenter);
                }
                else
                {
                    TheGame.Get.level.playSound("RotatePlatform_Rotate", WorldCenter);
                }
            }

            if (animation == idleToHide && isAnimationFinished())
            {
                animation = hide;
            }

            if (animation == hide && animationTime > timeHidden)
            {
                animation = hideToIdle;
            }

            if (animation == hideToIdle && animationTime > turnTime && isCollisionRemoved)
            {
                isCollisionRemoved = false;
                level.collisionManager.addCollision(this);
                if (!isRotating)
                {
                    TheGame.Get.level.playSound("W3_WallPlatform_Out", WorldCenter);
                }
                else
                {
                    TheGame.Get.level.playSound("RotatePlatform_Rotate", WorldCenter);
                }
            }

            if (animation == hideToIdle && isAnimationFinished())
            {
                animation = idle;
            }

            // A rotating wall damages a player touching it while it is hidden.
            if (isCollisionRemoved && isRotating && isCollisionWithPlayer())
            {
                level.player.makeDamage(this);
            }

            if (isRotating && !isCollisionRemoved)
            {
                // While the rotating wall is shown, its box is moved into the player's frame, 20
                // units further in Y, and any overlap also damages the player.
                var PlayerTestPosition = (this.world - level.player.world) + new Vector3(0, 20f, 0);
                var PlayerCollisionBoxForTest = Utils.moveBoundingBox(collisionBox.boundingBox, PlayerTestPosition);
                if (PlayerCollisionBoxForTest.Intersects(level.player.collisionBox.boundingBox))
                {
                    level.player.makeDamage(this);
                }
            }
        }

        public override void reset()
        {
            base.reset();
            // The collision is re-added only if it was removed, which avoids a second
            // registration.
            if (isCollisionRemoved)
            {
                level.collisionManager.addCollision(this);
            }
            isCollisionRemoved = false;
            animation = idle;
            // TIME_OFFSET defaults to 0, so by default walls start their idle time from zero.
            animationTime = timeOffset;
        }
    }
}
