/*
 * Runs a throwable bomb with a ten-second fuse that moves through the Falling, Ground, Carried and
 * Thrown stages, or a broken variant that just drops and blows up on contact. Update counts the
 * fuse down, steps the current stage, then checks enemy, region and geyser contacts. explode is
 * the common end point: it damages the player, kills nearby enemies, breaks ground machines and
 * notifies bomb lifts. While the player aims a throw, the bomb simulates its own flight to leave a
 * particle trail, then returns to its held position. handleFall is the shared physics step, and
 * Draw shows the remaining seconds above the bomb.
 */
using System;
using Microsoft.Xna.Framework;
using Oozi.Model;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework.Input;
using IndieEngine;
using ProjectMercury;
using System.Globalization;

namespace Oozi
{
    public class MachineBomb : MachineCarriedItem
    {
        /// <summary>
        /// Seconds of simulated motion since reset, added by Fall. handleFall skips collision until
        /// this exceeds 0.5, and the timer text stays hidden until it exceeds 0.3.
        /// </summary>
        public float movementTime;
        /// <summary>
        /// Fuse in seconds. reset sets it to 10, and Update explodes once it reaches 0.
        /// </summary>
        public float timeLeft;
        public float takenTime;
        /// <summary>
        /// Constant acceleration added to velocity by Fall. Positive Y is the falling direction
        /// here.
        /// </summary>
        Vector2 acceleration;
        /// <summary>
        /// Speed limit applied only on the broken path; a value of 0 turns the limit off.
        /// </summary>
        public float maxFallSpeed;
        public bool isBroken;

        private AnimationDefinition idle;

        public MachineBomb(ModelGameObject gameObject)
            : base(gameObject)
        {
            maxFallSpeed = 800;
        }

        override public void LoadContentForMachine()
        {
            base.LoadContentForMachine();

            FORCE_GRAVITY = 400;
            forceGravity = FORCE_GRAVITY;

            vertexs = animation.GetVerticesForFrame(0);
            texture = animation.texture;

            idle = loadAnimation("Idle");
            
            acceleration = new Vector2(0, 1300);
            UpdateAlways = true;
            timer = new D2Text(null);

            timer.SetFont("small");
        }
        /// <summary>
        /// Builds a bomb for an owner. Its id is -(10000 + owner id), so owner 42 gives -10042, and
        /// it starts offset by (64, 18) from the owner. It is loaded, marked dead and added to the
        /// machine layer, and the caller sets its stage.
        /// </summary>
        public static MachineBomb CreateBomb(Level level, ModelGameObject ownerGameObject, int definitionID)
        {
            ModelGameObject newGameObject = new ModelGameObject();

            newGameObject.id = -(10000 + ownerGameObject.id);
            newGameObject.definitionId = definitionID;
            newGameObject.world = (ownerGameObject.world + new Vector3(64, 18, 0));
            newGameObject.type = RegionType.Object;

            MachineBomb bomb = new MachineBomb(newGameObject);
            bomb.LoadContent(level);
            bomb.dead = true;

            level.machineLayer.add(bomb);

            return bomb;
        }


        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);
            // Clears the collision force so the stage checks below see only what this update's
            // handlers produce.
            forceCollision = Vector2.Zero;
            if (!isBroken)
            {
                
                timeLeft -= timeUnit;

                if (timeLeft <= 0)
                {
                    explode();
                }

                base.UpdateForMachine();
                switch (stage)
                {
                    // On the first collision the bomb lands: gravity is cleared, a dust burst
                    // plays only when speed is above 60, and the stage becomes Ground.
                    case Stage.Falling:

                        handleFall();
                        if (forceCollision != Vector2.Zero) //collision
                        {
                            forceGravity = 0;
                            if (velocity.Length() > 60)
                            {
                                TheGame.Get.ParticleManager.TriggerParticle("bombLand", this.world + collisionBox.center + new Vector3(0, 30, 0));
                            }
                            stage = Stage.Ground;
                            level.playSound("Player_Land1", world);
                        }

                        break;
                    case Stage.Ground:

                        UpdatePickUp();
                        // After the collision pass, a push of more than 15 units along +Y means
                        // something is pressing from above, and the bomb detonates.
                        level.collisionManager.obslugaKolizjiGracz(this, timeUnit, false);

                        //top collision
                        if (forceCollision.Y > 15)
                        {
                            explode();
                        }

                        break;
                    case Stage.Carried:

                        // Trajectory preview. It runs only while the player is in the throw state
                        // and the throw has not started yet. Each preview run that hits something
                        // triggers a wait; the wait branch clears predictionVelocity, so the next
                        // run restarts from the launch point.
                        if (level.player.currentState is PlayerThrow && !level.player.playerThrow.throwInitialized)
                        {
                            if (predictionWait < 0)
                            {
                                Vector3 oldWorld = world;

                                // A zero predictionVelocity marks a fresh preview. The player's
                                // throw code sets the launch state, then the bomb is offset to the
                                // release point: 8 on X for an upward throw, otherwise 65 toward
                                // the facing side and -10 on Y. That position becomes the preview
                                // start.
                                if (predictionVelocity == Vector2.Zero)
                                {
                                    level.player.playerThrow.SetThrowVelocity();
                                    level.player.playerThrow.SetThrowWorld();

                                    if (level.player.playerThrow.ThrowDirection == Direction.Up)
                                    {
                                        world += new Vector3(8, 0, 0); //throw up offset
                                    }
                                    else
                                    {
                                        world += new Vector3(level.player.getDirectionFactor() * 65, -10, 0);
                                    }

                                    predictionWorld = world;
                                    predictionVelocity = velocity;
                                }

                                world = predictionWorld;
                                velocity = predictionVelocity;

                                float oldTimeUnit = timeUnit;
                                // The preview steps with 1.66 times the update time, so the arc is
                                // drawn faster than the real throw. timeUnit is restored right
                                // away because handleFall and later code read it.
                                timeUnit *= 1.66f;
                                handleFall();
                                timeUnit = oldTimeUnit;

                                TheGame.Get.ParticleManager.TriggerParticle("bombTrail", this.world + collisionBox.center);

                                predictionWorld = world;
                                predictionVelocity = velocity;

                                if (forceCollision != Vector2.Zero)
                                {
                                    // A hit ends this preview run and starts the pause. The wait
                                    // also loses timeUnit at the end of the Carried case, so while
                                    // aiming it shrinks twice per update and a value of 1 lasts
                                    // about 0.5 s.
                                    predictionWait = 1;
                                }

                                // Puts the real position back so the preview step does not move
                                // the held bomb.
                                world = oldWorld;
                            }
                            else
                            {
                                predictionWait -= timeUnit;
                                predictionVelocity = Vector2.Zero;
                            }
                        }
                        else
                        {
                            // Outside aiming, the wait is held at 0.5 minus this update's step at
                            // the end of the case. This delays the first preview after aiming
                            // starts.
                            predictionWait = 0.5f;
                        }
                            
                        
                        // A carried bomb follows the player's animation-driven hold point, shifted
                        // by (-60, -60) and then 10 units toward the facing side.
                        world = level.player.bombWorldFromAnimation + new Vector3(-60, -60, 0);

                        if (level.player.direction == Direction.Right){
                            world += new Vector3(10, 0, 0);
                        }
                        else
                        {
                            world += new Vector3(-10, 0, 0);
                        }
                        

                        predictionWait -= timeUnit;
                        break;
                    // Any collision stops the bomb. Only a push with negative Y, which is against
                    // gravity, lands it in Ground.
                    case Stage.Thrown:
                        handleFall();

                        if (forceCollision != Vector2.Zero)
                        {
                            velocity = Vector2.Zero; // Reset movement after collision

                           
                        }

                        TheGame.Get.ParticleManager.TriggerParticle("bombThrow", this.world + collisionBox.center + new Vector3(0, 4, 0));
                        if (forceCollision.Y < 0) //collision
                        {
                            TheGame.Get.ParticleManager.TriggerParticle("bombLand", this.world + collisionBox.center + new Vector3(0, 35, 0));
                            stage = Stage.Ground;
                            level.playSound("Player_Land1", world);
                        }

                        break;
                }

                // These contact checks run for every stage, including Carried, so touching an
                // enemy while held also detonates the bomb. EnemyBoss02 is the one enemy type
                // excluded.
                level.collisionManager.obslugaKolizjiZRegionami(this);
                foreach (Enemy e in level.enemyLayer.objectsToDisplay)
                {
                    if (isCollisionWithObject(e))
                    {
                        if (!(e is EnemyBoss02))
                        {
                            explode();
                        }
                    }
                }
                // Geysers detonate the bomb only outside Carried and only in their active
                // animation. The bomb must be inside a box around the geyser origin, X from -50 to
                // +70 and Y from -200 to +100, exclusive.
                if (stage != Stage.Carried)
                {
                    foreach (Machine m in level.machineLayer.objectsToDisplay.Keys)
                    {
                        if (m is MachineGeyser)
                        {
                            MachineGeyser geyser = m as MachineGeyser;
                            if (geyser.animation == geyser.active && geyser.world.X - 50 < world.X && geyser.world.Y - 200 < world.Y && geyser.world.X + 70 > world.X && geyser.world.Y + 100 > world.Y)
                            {
                                explode();
                            }
                        }
                    }
                }
            }
            else //isBroken
            {
                // The broken bomb falls and explodes on its first collision or on touching the
                // player. After each step its speed is capped at maxFallSpeed.
                TheGame.Get.ParticleManager.TriggerParticle("bombFall", world + collisionBox.center + new Vector3(0, 0, 0));
                handleFall();
                if (forceCollision != Vector2.Zero)
                {
                    explode();
                }

                if (isCollisionWithPlayer())
                {
                    explode();
                }

                if (maxFallSpeed != 0)
                {
                    if (velocity.Length() > maxFallSpeed)
                    {
                        velocity = maxFallSpeed * velocity.normalizedSafeCopy();
                    }
                }
            }
        }

        /// <summary>
        /// Offers pickup only while the player touches the bomb and is idle. The marker request is
        /// renewed on each such update.
        /// </summary>
        private void UpdatePickUp()
        {
            if (isCollisionWithPlayer() && level.player.currentState is PlayerIdle)
            {
                level.actionButtonMarker.markerActive = true;
                level.actionButtonMarker.show(this.world + collisionBox.center + new Vector3(-37, -100, 0));
                if (InputModule.Get.MainController.getBool(TheGame.ActionSpecial, true) && !level.player.DisableMovement)
                {
                    level.actionButtonMarker.markerActive = true;

                    // Chooses the player's facing before taking the bomb. For example, with
                    // direction factor 1, player center X 500 and bomb center X 300: 500 - 130 -
                    // 10 = 360 > 300, so the player faces Right; otherwise Left.
                    if (level.player.world.X + level.player.collisionBox.center.X +
                        level.player.getDirectionFactor() * -130 - 10 >
                        world.X + collisionBox.center.X)
                    {
                        level.player.direction = Direction.Right;
                    }
                    else
                    {
                        level.player.direction = Direction.Left;
                    }

                    level.player.idleState.InitializeTake(this);
                    // Taking the bomb marks it dead and switches it to Carried, so the Ground
                    // branch no longer runs.
                    dead = true;
                    stage = Stage.Carried;
                    level.playSound("Player_Land3", world);

                    InputModule.Get.MouseControl.ResetOffsets();
                }
            }
        }

        /// <summary>
        /// Measures the blast from centers: the player is damaged within 120 units, and living
        /// non-immortal enemies within 150 are killed.
        /// </summary>
        public override void explode()
        {
            dead = true;
            if (level.player.carriedItem == this)
            {
                level.player.carriedItem = null;
            }
            Vector3 posDiff = level.player.world + level.player.collisionBox.center - (this.world + collisionBox.center);
            if (posDiff.Length() < 120)
            {
                level.player.makeDamage(this);
            }
            foreach (Enemy e in level.enemyLayer.enemies)
            {
                if (!e.dead)
                {
                    Vector3 posDiffE = e.world + e.collisionBox.center - (this.world + collisionBox.center);
                    if (posDiffE.Length() < 150)
                    {
                        if (!e.isImmortal)
                        {
                            e.kill(level, e.deathAnimation);
                        }
                    }
                }
            }
            // The first ground machine within 250 of the bomb starts a chain: every ground machine
            // within 600 of it, itself included, is executed. This plays one sound, camera shake
            // and vibration, then break stops further searching. Machine distances use world
            // origins, not collision centers.
            foreach (Machine m in level.machineLayer.machines)
            {
                if (m is MachineGround)
                {
                    Vector3 posDiffM = m.world - this.world;
                    if (posDiffM.Length() < 250)
                    {
                        foreach (Machine m1 in level.machineLayer.machines)
                        {
                            if (m1 is MachineGround)
                            {
                                Vector3 posDiffM1 = m1.world - m.world;
                                if (posDiffM1.Length() < 600)
                                {
                                    m1.execute(null, null);
                                }
                            }
                        }
                        level.playSound("Ground_Break", m.world);
                        Level.Get.levelScreenCamera.shaking = 0.7f;
                        InputModule.Get.MainController.SetVibration(0.85f);
                        break;
                    }
                }
            }

            // Each bomb lift within 500 units is told about the blast.
            foreach (Machine m in level.machineLayer.machines)
            {
                if (m is MachineBombLift)
                {
                    if ((m.world - this.world).Length() < 500)
                    {
                        (m as MachineBombLift).BombExplosion(this);
                    }
                }
            }

            TheGame.Get.ParticleManager.TriggerParticle("bombRemove", this.world + collisionBox.center);
            TheGame.Get.ParticleManager.TriggerParticle("stompDistortion", this.world + collisionBox.center);
            level.playSound("Bomb_Remove", world + collisionBox.center);
        }

        /// <summary>
        /// Adds the constant acceleration. At 1300 units/s², an update of 0.02 s adds 26 to the
        /// downward speed.
        /// </summary>
        protected void Fall(float time)
        {
            velocity += acceleration * time;
            movementTime += time;
        }

        /// <summary>
        /// Shared motion step for falling, thrown, broken and preview flight. forceJump and
        /// forceGravity are set from the sign of velocity.Y before the collision pass. Collision is
        /// skipped while movementTime is 0.5 s or less, so the bomb passes through geometry then.
        /// The collision push is added to the move, and a push against gravity clears forceGravity.
        /// </summary>
        private void handleFall()
        {
            Fall(timeUnit);
            translation = velocity * timeUnit;

            if (velocity.Y < 0)
            {
                forceJump = 100;
                forceGravity = 0;
            }
            else
            {
                forceJump = 0;
                forceGravity = 100;
            }

            if (movementTime > 0.5f)
            {
                level.collisionManager.obslugaKolizjiGracz(this, timeUnit, false);
            }
            world += new Vector3(translation + forceCollision, 0);

            if (forceCollision.Y < 0)
            {
                forceGravity = 0;
            }
        }
        Vector3 predictionWorld;
        Vector2 predictionVelocity;
        float predictionWait;
        D2Text timer;

        /// <summary>
        /// The countdown appears once the bomb has moved for 0.3 s. Two points 100 world units
        /// apart are projected to the screen so the font size follows the on-screen scale; if they
        /// land 80 pixels apart, the size is 0.8.
        /// </summary>
        override public void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
            base.Draw(viewMatrix, projectionMatrix);
            if (timeLeft > 0 && !isBroken && movementTime > 0.3f)
            {
                Viewport viewport = GraphicsModule.Get.GraphicsDevice.Viewport;
                Vector3 offset = new Vector3(-7, -67, 0);
                Vector3 pos1 = viewport.Project(world + collisionBox.center + offset,
                    projectionMatrix, viewMatrix, Matrix.Identity);
                Vector3 pos2 = viewport.Project(world + collisionBox.center + offset + new Vector3(100, 0, 0),
                    projectionMatrix, viewMatrix, Matrix.Identity);

                float sizeScaler = ((pos1 - pos2)).Length();
                timer.FontSize = sizeScaler / 100;

                timer.Position = pos1.toVector2();
                // Shows whole seconds rounded up, so 9.2 reads 10. Two-digit values shift 6 pixels
                // left.
                float sec = (float)Math.Ceiling(timeLeft);
                if (sec >= 10)
                {
                    timer.Position -= new Vector2(6, 0);
                }
                timer.SetText(sec.ToString(CultureInfo.InvariantCulture));
                // Under letterboxing, Y is scaled by 16:9 divided by the viewport aspect; a 4:3
                // viewport gives 1.7778 / 1.3333 ≈ 1.33.
                timer.yScale = (TheGame.Get.GameState.IsLetterboxing ? 1.7777778f / (GraphicsModule.Get.ViewportSize.X / GraphicsModule.Get.ViewportSize.Y) : 1);
                timer.ProcessText();
                timer.PreUpdate();
                timer.Draw(Vector2.Zero);
            }
        }

        /// <summary>
        /// Rearms the bomb: Dead stage, idle animation, fuse at 10 and motion timer cleared.
        /// </summary>
        override public void reset()
        {
            base.reset();
            forceGravity = FORCE_GRAVITY;
            animation = idle;
            stage = Stage.Dead;
            dead = true;
            movementTime = 0;
            timeLeft = 10;
            velocity = Vector2.Zero;
        }

        /// <summary>
        /// Water always detonates the bomb.
        /// </summary>
        public override void EnterWater()
        {
            base.EnterWater();
            explode();
        }
    }
}
