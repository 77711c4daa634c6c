/*
 * A ground block that the player can stomp to launch it. It then moves at 500 per time unit toward
 * negative Y until it is HEIGHT (default 400) past its placed position, waits TIME_TO_WAIT
 * (default 2), and returns at 200 per time unit. Its solid Region is registered in reset. Each
 * update takes the region out of the collision box map before moving and puts it back at the new
 * position afterward. A player touching the block is carried by that update's translation.
 * UpdateAlways is on only while the block is up or moving.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;
using IndieEngine;

namespace Oozi
{
    public class MachineGroundStompUp : Machine, IPhysics, IMovingPlatform, IRegion, IBox
    {
        Region collision;

        Vector3 initialWorld;

        float height;

        float timeToWait;
        float waitTime = 0.0f;

        bool isUp;

        bool isMoving;

        public MachineGroundStompUp(ModelGameObject modelGameObject)
            : base(modelGameObject)
        {

        }

        public override void LoadContentForMachine()
        {
            base.LoadContentForMachine();

            animation = loadAnimation("IDle");

            collision = new Region();
            collision.type = RegionType.Collision;
            collision.shape = RegionShape.Box;
            collision.collisionBox = this.collisionBox;
            // reset runs here so the region gets registered, and runs again once the script values
            // are read. Its remove-then-add order leaves a single registration.
            this.reset();

            initialWorld = world;
            height = Utils.findFloatValue(script, "HEIGHT", 400);
            timeToWait = Utils.findFloatValue(script, "TIME_TO_WAIT", 2);
            reset();
            earlyDraw = true; 
        }

        public override void reset()
        {
            base.reset();
            level.collisionManager.removeCollision(collision);
            this.collision.world = this.world;
            this.collision.collisionBox = this.collisionBox;
            this.collision.collisionType = CollisionType.Solid;
            level.collisionManager.addCollision(collision);
            UpdateAlways = false;
            isUp = false;
            isMoving = false;
        }

        public override void UpdateForMachine()
        {
            base.UpdateForMachine();
            level.collisionManager.removeCollisionFromBoxMap(collision);
            Vector3 startWorld = this.world;
            if (isMoving)
            {
                Level.Get.playContinuousSound("BossArena_GrounMove", this.world + new Vector3(collisionBox.center.X, 0, 0));
                this.world += velocity.toVector3() * timeUnit;

                if (velocity.Y < 0)
                {
                    // With a placed Y of 1000 and a height of 400, the rise stops once Y drops
                    // below 600; isUp is then set and the wait restarts at 0.
                    if (this.world.Y < gameObject.world.Y - height)
                    {
                        isMoving = false;
                        isUp = true;
                        waitTime = 0;
                    }
                }
                else
                {
                    // On the way back, overshooting the placed position snaps the block exactly
                    // onto it and stops it.
                    if (this.world.Y > gameObject.world.Y)
                    {
                        this.world = gameObject.world;
                        isMoving = false;
                    }
                }
            }

            if (isUp)
            {
                // The wait only counts while the block is still past the top.
                if (this.world.Y < gameObject.world.Y - height)
                {
                    waitTime += timeUnit;

                    if (waitTime > timeToWait)
                    {
                        isMoving = true;
                        this.velocity = new Vector2(0, 200);
                        isUp = false;
                    }
                }
            }

            UpdateAlways = isUp || isMoving;

            collision.world = this.world;

            // translation is this update's movement, and it is later applied to a player in
            // contact.
            this.translation = (this.world - startWorld).toVector2() + new Vector2(0, 0);
            Vector3 wBasePosition = this.world;
            Vector3 offset = (level.player.world - (this.world + collisionBox.center)).NormalizedSafeCopy();

            // For the player test, the block is moved 20 units toward negative Y and one unit in X
            // away from the player. It is restored at the end of the update.
            world = startWorld + new Vector3(-offset.X, -20f, 0);

            if (this.isCollisionWithPlayer() && level.player.CollisionEnabled)
            {
                if (!isMoving && !isUp)
                {
                    // Only a block that is at rest, neither moving nor up, reacts to a stomp or a
                    // just-finished stomp.
                    if (level.player.isStomping() || level.player.WasStomping)
                    {
                        velocity = new Vector2(0, -500);
                        isMoving = true;
                        
                        TheGame.Get.ParticleManager.TriggerParticle(gameObject.definitionId == 1347 ? "W4_GroundStompUp_01_Start" : "W4_GroundStompUp_02_Start", new Vector3(WorldCenter.X, world.Y + 50, 0));
                    }

                }
                // A touching player is moved by the block's movement plus 10 units in +Y.
                if (translation != Vector2.Zero)
                {
                    level.player.world += translation.toVector3() + new Vector3(0, 10, 0);
                }
            }
            world = wBasePosition;
            level.collisionManager.addCollisionToBoxMap(collision);
        }

        public Vector2 velocity { get; set; }

        public Vector2 forceCollision { get; set; }

        public Vector2 translation { get; set; }

        public float forceJump { get; set; }

        public float forceDoubleJump { get; set; }

        public float forceGravity { get; set; }

        public bool enabled { get; set; }



        public void collisionWithRegion(IRegion region, Vector2 response)
        {

        }
    }
}
