/*
 * A throwable fruit that is created dead, gets a ten-second fuse on reset, and explodes when the
 * fuse ends, on contact with an enemy, an active geyser or water, or when pushed hard while
 * grounded. Update runs a stage machine. Falling and Thrown integrate gravity through handleFall
 * until a collision lands them on Ground, where an idle player can pick the fruit up. Carried pins
 * it to the player while drawing a predicted throw trail. After the switch, contact with a
 * MachineEat steers the fruit to it and has it eaten, and Draw shows the seconds left above the
 * fruit.
 */
namespace Oozi
{
    using IndieEngine;
    using IndieEngine.Components;
    using IndieEngine.Components.D2;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Oozi.Model;
    using System;
    using System.Globalization;

    public class MachineFruit : MachineCarriedItem 
    {
         /// <summary>
         /// Seconds of integrated motion, added by Fall; handleFall skips collision until it passes
         /// 0.5, and Draw hides the timer until it passes 0.3.
         /// </summary>
         public float movementTime;
        /// <summary>
        /// Fuse in seconds; reset sets it to 10, and Update subtracts each frame's timeUnit.
        /// </summary>
        public float timeLeft;
        public float takenTime;
        
        public float maxFallSpeed;

        public bool isEaten;
        /// <summary>
        /// Eater position the fruit slides toward horizontally; Vector3.Zero means there is no
        /// target.
        /// </summary>
        private Vector3 target = Vector3.Zero;

        public bool wasCarried;
        /// <summary>
        /// Constant acceleration along +Y, the direction handleFall treats as falling.
        /// </summary>
        private Vector2 acceleration;
        private AnimationDefinition idle;

        private AnimationDefinition land;

        /// <summary>
        /// Simulated position of the throw-preview trail, advanced one step per trail particle
        /// while the player aims.
        /// </summary>
        private Vector3 predictionWorld;
        private Vector2 predictionVelocity;

        /// <summary>
        /// Countdown that gates the next trail step; while it is not below zero the trail pauses.
        /// </summary>
        private float predictionWait;
        private D2Text timer;

        public bool isBroken;

        public override void LoadContentForMachine()
        {
            base.LoadContentForMachine();
            // Gravity starts at 400, and reset restores this value.
            this.FORCE_GRAVITY = 400f;
            this.forceGravity = this.FORCE_GRAVITY;
            this.vertexs = this.animation.GetVerticesForFrame(0);
            this.texture = this.animation.texture;
            this.idle = this.loadAnimation("Idle");
            this.land = this.loadAnimation("Land");
            // At 1300 units per second squared, a 0.02 s step adds 26 to velocity.Y.
            this.acceleration = new Vector2(0f, 1300f);
            this.UpdateAlways = true;
            this.timer = new D2Text(null);
            this.timer.SetFont("small");
        }

        public new bool isStomping()
        {
            return true;
        }

        public MachineFruit(ModelGameObject gameObject) : base(gameObject)
        {

            this.maxFallSpeed = 800f;
        }
        
        public static MachineFruit CreateFruit(Level level, ModelGameObject ownerGameObject, int definitionID)
        {
            ModelGameObject newFruitGameObject = new ModelGameObject();
            // The id is negative and derived from the owner's id, so an owner with id 5 gives
            // -10005.
            newFruitGameObject.id = -(10000 + ownerGameObject.id);
            newFruitGameObject.definitionId = definitionID;
            newFruitGameObject.world = ownerGameObject.world + new Vector3(64f, 18f, 0f);
            newFruitGameObject.type = RegionType.Object;
            MachineFruit fruit = new MachineFruit(newFruitGameObject);
            fruit.LoadContent(level);
            // Starts dead; explode, pick-up and reset also set dead, and while it is set
            // makeDamage ignores the fruit.
            fruit.dead = true;
            level.machineLayer.add(fruit);
            return fruit;
        }

        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);
            
			// Collision pushes start from zero each frame, so every forceCollision test below sees
			// only this frame's contacts.
			forceCollision = Vector2.Zero;
            this.timeLeft -= timeUnit;
            
			if (this.timeLeft <= 0f)
            {
                this.explode();
                Level.Get.playSound("W4_Fruit_Remove", WorldCenter);
            }

            // Slides 10% of the remaining horizontal gap per frame: a target 100 units to the
            // right moves the fruit 10, then 9, and so on.
            if (this.target != Vector3.Zero)
            {
                this.world += new Vector3((this.target - this.WorldCenter).X * 0.1f, 0f, 0f);
            }
            base.UpdateForMachine();
            
            switch (this.stage)
            {
                // Falling lands on any collision push, with a landing particle only if the fruit
                // was still moving faster than 60.
                case MachineCarriedItem.Stage.Falling:
                {
                    this.handleFall();
                    if (this.forceCollision != Vector2.Zero)
                    {
                        this.forceGravity = 0f;
                        if (this.velocity.Length() > 60f)
                        {
                            TheGame.Get.ParticleManager.TriggerParticle("W4_Fruit_Land", base.world + (base.collisionBox.center + new Vector3(0f, 30f, 0f)));
                        }
                        this.stage = MachineCarriedItem.Stage.Ground;
                        this.level.playSound("Player_Land1", base.world);
                       
						this.landed();
                    }
                    break;
                }
                case MachineCarriedItem.Stage.Ground:
                    this.UpdatePickUp();
                    this.level.collisionManager.obslugaKolizjiGracz(this, timeUnit, false);
                    
					// A +Y push larger than 15 in one Ground frame destroys the fruit; the Thrown
					// case treats a -Y push as resting on something below.
					if (this.forceCollision.Y > 15f)
                    {
                        Level.Get.playSound("W4_Fruit_Remove", WorldCenter);
                        this.explode();
                    }
                    break;

                // While the player is in PlayerThrow and the throw has not started, one preview
                // step is simulated per frame and marked by a trail particle. The fruit's real
                // world position is saved and restored around the simulation.
                case MachineCarriedItem.Stage.Carried:
                    if ((this.level.player.currentState is PlayerThrow) && !this.level.player.playerThrow.throwInitialized)
                    {
                        // A value below zero means the trail is running; a hit on the simulated
                        // path sets it to 1 and pauses the trail.
                        if (this.predictionWait < 0f)
                        {
                            Vector3 vector2 = this.world;
                            // A zero velocity marks a new trail. The throw is set up and shifted
                            // to the release point: 8 units right for an upward throw, otherwise
                            // 65 units in the facing direction and 10 up.
                            if (this.predictionVelocity == Vector2.Zero)
                            {
                                this.level.player.playerThrow.SetThrowVelocity();
                                this.level.player.playerThrow.SetThrowWorld();
                                if (this.level.player.playerThrow.ThrowDirection == Direction.Up)
                                {
                                    this.world += new Vector3(8f, 0f, 0f);
                                }
                                else
                                {
                                    this.world += new Vector3(this.level.player.getDirectionFactor() * 65f, -10f, 0f);
                                }
                                this.predictionWorld = this.world;
                                this.predictionVelocity = this.velocity;
                            }
                            this.world = this.predictionWorld;
                            this.velocity = this.predictionVelocity;
                            float num = timeUnit;
                            timeUnit *= 1.66f;
                            this.handleFall();
                            timeUnit = num;
                            TheGame.Get.ParticleManager.TriggerParticle("W4_FruitTrial", this.world + this.collisionBox.center);
                            this.predictionWorld = this.world;
                            this.predictionVelocity = this.velocity;
                            // The simulated path hit something, so the trail waits before
                            // restarting from the release point.
                            if (this.forceCollision != Vector2.Zero)
                            {
                                this.predictionWait = 1f;
                            }
                            this.world = vector2;
                        }
                        else
                        {
                            // Clearing the velocity makes the next running step start a fresh
                            // trail. With the decrement after this block, the wait drops by two
                            // timeUnits per frame, so a wait of 1 lasts about half a second.
                            this.predictionWait -= timeUnit;
							this.predictionVelocity = Vector2.Zero;
                         }
                    }
                    else
                    {
                        // When not aiming, the wait is held at 0.5, so the counting above starts
                        // the trail about a quarter second into aiming.
                        this.predictionWait = 0.5f;
                    }
                    // Pins the fruit each frame to the player's bombWorldFromAnimation point,
                    // shifted by (-60,-60), then 10 units toward the side opposite the player's
                    // facing.
                    this.world = this.level.player.bombWorldFromAnimation + new Vector3(-60f, -60f, 0f);
                    if (this.level.player.direction == Direction.Left)
                    {
                        this.world += new Vector3(10f, 0f, 0f);
                    }
                    else
                    {
                        this.world += new Vector3(-10f, 0f, 0f);
                    }
                    this.predictionWait -= timeUnit;
                    break;

                // Thrown stops on any collision, but it only lands on a -Y push. A wall hit leaves
                // it Thrown, falling again from rest.
                case MachineCarriedItem.Stage.Thrown:
                    this.handleFall();
                    if (this.forceCollision != Vector2.Zero)
                    {
                        this.velocity = Vector2.Zero;
                    }
                    TheGame.Get.ParticleManager.TriggerParticle("W4_Fruit_Fall", this.world + this.collisionBox.center + new Vector3(0f, 4f, 0f));
                    
					if (this.forceCollision.Y < 0f)
                    {
                        this.landed();
                        TheGame.Get.ParticleManager.TriggerParticle("W4_Fruit_Land", this.world + this.collisionBox.center + new Vector3(0f, 35f, 0f));
                        this.stage = MachineCarriedItem.Stage.Ground;
                        Level.Get.playSound("Player_Land1", base.world);
                    }
                    break;
            }
			
            this.level.collisionManager.obslugaKolizjiZRegionami(this);
            
			// Touching any displayed enemy destroys the fruit in every stage, including Carried.
			foreach (Enemy t in level.enemyLayer.objectsToDisplay)
            {
                if (this.isCollisionWithObject(t))
                {
                     this.explode();
                     Level.Get.playSound("W4_Fruit_Remove", WorldCenter);
                }
            }
            foreach (Machine t in this.level.machineLayer.objectsToDisplay.Keys)
            {
                // The fruit is captured when it is not carried, not rising, has no target yet, and
                // its offset from the eater lies between -30 and 120 in X and 0 and 130 in Y. For
                // example, an offset of (50,60) while falling captures it. Once a target exists,
                // every later contact passes.
                if (this.isCollisionWithObject(t) && t is MachineEat)
                {
					Vector3 vector3 = this.world - t.world;
                    if (((this.stage != MachineCarriedItem.Stage.Carried) && ((this.velocity.Y >= 0f) && (((((vector3.X > -30f) && (vector3.Y > 0f)) && (vector3.X < 120f)) && (vector3.Y < 130f)) && (this.target == Vector3.Zero)))) || (this.target != Vector3.Zero))
                    {
                        this.target = t.world + new Vector3(100f, 170f, 0f);
                        // It is eaten only when resting on Ground or Planted, and until then it
                        // keeps sliding toward the target. Unpickable has no case in the stage
                        // switch, so the fruit stops moving.
                        if ((this.stage == MachineCarriedItem.Stage.Ground) || (this.stage == MachineCarriedItem.Stage.Planted))
                        {
                            ((t as MachineEat)).Eat(this);
                            this.stage = MachineCarriedItem.Stage.Unpickable;
                        }
                    }
                }
            }
            // A carried fruit ignores geysers. Otherwise the fruit explodes while a geyser plays
            // its active animation and the fruit is between 50 left and 70 right of the geyser's
            // world X and between 200 above and 100 below its world Y.
            if (this.stage != MachineCarriedItem.Stage.Carried)
            {
                foreach (Machine t in this.level.machineLayer.objectsToDisplay.Keys)
                {
                    if (t is MachineGeyser)
                    {
                        MachineGeyser geyser = t as MachineGeyser;
                        if (((geyser.animation == geyser.active) && (((((geyser.world.X - 50f) < this.world.X) && ((geyser.world.Y - 200f) < this.world.Y)) && ((geyser.world.X + 70f) > this.world.X)) && ((geyser.world.Y + 100f) > this.world.Y))))
                        {
                            this.explode();
                        }
                    }
                }
            }
            this.wasCarried = this.stage == MachineCarriedItem.Stage.Carried;
        }
        
        /// <summary>
        /// Pick-up needs the player overlapping the fruit and idle; the action marker appears at
        /// (-37,-100) from the fruit's center.
        /// </summary>
        private void UpdatePickUp()
        {
            if (this.isCollisionWithPlayer() && (this.level.player.currentState is PlayerIdle))
            {
                this.level.actionButtonMarker.markerActive = true;
                this.level.actionButtonMarker.show(this.world + (this.collisionBox.center + new Vector3(-37f, -100f, 0f)));
                if (InputModule.Get.MainController.getBool(TheGame.ActionSpecial) && !this.level.player.DisableMovement)
                {
                    level.actionButtonMarker.markerActive = true;
                    // Turns the player toward the fruit by comparing the player's center, shifted
                    // by -130 times the direction factor minus 10, with the fruit's center. A
                    // factor of 1 shifts by -140 and a factor of -1 by +120.
                    if ((this.level.player.world.X + this.level.player.collisionBox.center.X) + (this.level.player.getDirectionFactor() * -130f - 10f) > (this.world.X + this.collisionBox.center.X))
                    {
                        this.level.player.direction = Direction.Left;
                    }
                    else
                    {
                        this.level.player.direction = Direction.Right;
                    }
                    this.level.player.idleState.InitializeTake(this);
                    // Being dead while carried makes makeDamage skip the fruit, and the new stage
                    // sends Update into the Carried case.
                    this.dead = true;
                    this.stage = MachineCarriedItem.Stage.Carried;
                    this.level.playSound("Player_Land3", base.world);
                    IndieEngine.InputModule.Get.MouseControl.ResetOffsets();
                }
            }
        }
        
		/// <summary>
		/// Sets dead and the Dead stage and detaches the fruit from the player. It damages the
		/// player if the two collision-box centers are within 50 units.
		/// </summary>
		public override void explode()
        {
            this.dead = true;
            if (this.level.player.carriedItem == this)
            {
                this.level.player.carriedItem = null;
            }
            if ((this.level.player.world + this.level.player.collisionBox.center - (this.world + this.collisionBox.center)).Length() < 50f)
            {
                this.level.player.makeDamage(this);
            }
            this.stage = MachineCarriedItem.Stage.Dead;
            TheGame.Get.ParticleManager.TriggerParticle("W4_Fruit_Remove", this.world + this.collisionBox.center);
        }

        /// <summary>
        /// Velocity integration: a 0.1 s step adds 130 to velocity.Y and 0.1 to movementTime.
        /// </summary>
        protected void Fall(float time)
        {
            this.velocity += this.acceleration * time;
            this.movementTime += time;
        }

        /// <summary>
        /// Advances one step with the timeUnit field. It adds gravity, turns velocity into this
        /// step's translation, and flags the fruit as rising (forceJump 100) or falling
        /// (forceGravity 100) for the collision code. No collision is run until movementTime passes
        /// 0.5, so until then forceCollision stays zero on this path.
        /// </summary>
        private void handleFall()
        {
            this.Fall(this.timeUnit);
            this.translation = this.velocity * this.timeUnit;
            if (this.velocity.Y < 0f)
            {
                this.forceJump = 100f;
                this.forceGravity = 0f;
            }
            else
            {
                this.forceJump = 0f;
                this.forceGravity = 100f;
            }
            if (this.movementTime > 0.5f)
            {
                this.level.collisionManager.obslugaKolizjiGracz(this, this.timeUnit, false);
            }
            // The collision push is added on top of the translation, so contact corrects the
            // position in the same step.
            this.world += new Vector3(this.translation + this.forceCollision, 0f);
            // A -Y push means ground underneath, so gravity is switched off.
            if (this.forceCollision.Y < 0f)
            {
                this.forceGravity = 0f;
            }
            TheGame.Get.ParticleManager.TriggerParticle("W4_Fruit_Fall", WorldCenter);
        }

        /// <summary>
        /// The countdown appears only while time remains, the fruit is not broken and it has moved
        /// for more than 0.3 s.
        /// </summary>
        public override void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            base.Draw(viewMatrix, projectionMatrix);
            if (((this.timeLeft > 0f) && !isBroken) && (this.movementTime > 0.3f))
            {
                Viewport viewport = GraphicsModule.Get.GraphicsDevice.Viewport;
                Vector3 offset = new Vector3(-7f, -67f, 0f);
                // Two points 100 world units apart are projected to find the screen scale: if they
                // land 80 pixels apart, the font size is 0.8.
                Vector3 source = viewport.Project((this.world + this.collisionBox.center) + offset, projectionMatrix, viewMatrix, Matrix.Identity);
                Vector3 vector3 = viewport.Project(((this.world + this.collisionBox.center) + offset) + new Vector3(100f, 0f, 0f), projectionMatrix, viewMatrix, Matrix.Identity);
                float num = (source - vector3).Length();
                this.timer.FontSize = num / 100f;
                this.timer.Position = source.toVector2();
                // The time is rounded up, so 9.2 shows as 10, and two-digit values are moved 6
                // pixels left.
                float time = (float) Math.Ceiling(timeLeft);
                if (time >= 10f)
                {
                    timer.Position -= new Vector2(6, 0);
                }
                this.timer.SetText(time.ToString(CultureInfo.InvariantCulture));
                // Under letterboxing the text is scaled vertically by 16:9 over the viewport
                // aspect, for example 1.7777778 / (1024/768) = 1.333 on a 4:3 viewport.
                timer.yScale = TheGame.Get.GameState.IsLetterboxing ? 1.7777778f / (GraphicsModule.Get.ViewportSize.X / GraphicsModule.Get.ViewportSize.Y) : 1f;
                this.timer.ProcessText();
                this.timer.PreUpdate();
                this.timer.Draw(Vector2.Zero);
            }
        }

        /// <summary>
        /// Plays the landing clip, with idle queued through nextAnimation.
        /// </summary>
        private void landed()
        {
            this.animation = this.land;
            this.nextAnimation = this.idle;
        }

        /// <summary>
        /// Returns the fruit to a dead, motionless, untargeted state with gravity restored and a
        /// full 10-second fuse.
        /// </summary>
        public override void reset()
        {
            base.reset();
            this.forceGravity = this.FORCE_GRAVITY;
            this.animation = this.idle;
            this.stage = MachineCarriedItem.Stage.Dead;
            this.dead = true;
            this.movementTime = 0f;
            this.stage = MachineCarriedItem.Stage.Dead;
            this.timeLeft = 10f;
            this.velocity = Vector2.Zero;
            this.target = Vector3.Zero;
            this.isEaten = false;
        }

        /// <summary>
        /// Same guard as the base, plus the removal sound; a carried fruit is dead and so is
        /// skipped.
        /// </summary>
        public override void makeDamage()
        {
            if (!this.dead)
            {
                Level.Get.playSound("W4_Fruit_Remove", WorldCenter);
                this.explode();
            }
        }

        /// <summary>
        /// Water destroys the fruit without the dead check that makeDamage uses.
        /// </summary>
        public override void EnterWater()
        {
            base.EnterWater();
            this.explode();
        }

        private interface ITriggeredByExplosion
        {
            void Trigger(Vector3 explosionWorld);
        }
    }
}
