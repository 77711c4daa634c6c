/*
 * Controls the playable character: it reads controller and mouse input, integrates gravity and
 * jump forces into velocity, resolves collisions through the level's collision manager, and hands
 * behaviour to a set of state objects, one of which is `currentState` at any time. `UpdateLayer`
 * runs once per frame. It splits the frame into substeps for movement and collision probing, then
 * calls `currentState.Update`. After that it refreshes the animation mesh and handles oxygen,
 * extra lives and a carried item. Region and platform callbacks such as `onLadder`, `onPlatform`,
 * `regionGas`, `regionForce` and `collisionWithRegion` fill per-frame fields that the update reads
 * and then clears. The constructor leaves the player `dead`, `LoadContentLayer` must create the
 * state objects before any update, and `initSpawn` resets everything for a new life.
 */
using System;
using System.Collections.Generic;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Gracz.
    /// </summary>
    public class Player : LevelLayerAbstract, IPlayer, IPhysics, IRegion, IAnimation, IStomping, IMakeBounce, IMakeDamage, IOnLadder
    {
        /// <summary>
        /// Same value as the literal 30 that `initSpawn`, `LoadContentLayer` and the oxygen code in
        /// `UpdateLayer` use directly; those places do not read this constant.
        /// </summary>
        public const float maxOxygen = 30f;

        /// <summary>
        /// Vertical movement uses screen-style Y, where positive velocity.Y means moving down. So
        /// up is -1 and down is +1, which matches the asymmetric clamp in `handleLadderMoving`.
        /// </summary>
        protected const int MOVE_UP = -1;
        protected const int MOVE_DOWN = 1;
        protected const int MOVE_LEFT = -1;
        protected const int MOVE_RIGHT = 1;

        public int id { get; set; }

        /// <summary>
        /// Active state object; the `animation` getter, `getPlayerState` and many checks
        /// dereference it, so it must be set before the first update or draw.
        /// </summary>
        public PlayerBasicStates currentState;
        public PlayerIdle idleState;
        public PlayerHit hitState;
        public PlayerTurn turnState;
        public PlayerFall fallState;
        public PlayerLookUp lookUpState;
        public PlayerCrouch crouchState;
        public PlayerJump jumpState;
        public PlayerRun runState;
        public PlayerSlide slideState;
        public PlayerSpawn spawnState;
        public PlayerTurnAir turnAirState;
        public PlayerStomp stompState;
        public PlayerDoubleJump doubleJumpState;
        public PlayerBounce bounceState;
        public PlayerDead deadState;
        public PlayerClimbDown climbDownState;
        public PlayerClimbIdle climbIdleState;
        public PlayerClimbJump climbJumpState;
        public PlayerClimbUp climbUpState;
        /// <summary>
        /// The fields from here down are created only when `GotGlove()` is true; otherwise they
        /// stay null.
        /// </summary>
        public PlayerPunch punchState;
        public PlayerWall playerWall;
        public PlayerHook playerHook;
        public PlayerSlideLow playerSlideLow;
        public PlayerThrow playerThrow;
        public PlayerHide playerHide;
        public PlayerTeleport playerTeleport;
        public PlayerPressButton playerPressButton;

        /// <summary>
        /// Seconds spent with health at or below zero; the dead state starts once this reaches 6.
        /// </summary>
        private float timeDying = 0.0f;

        /// <summary>
        /// Cleared whenever the physics loop finds the player on the ground outside the jump state.
        /// </summary>
        public bool madeJump = false;
        public bool madeDoubleJump = false;
        public bool readyForDoubleJump;
        /// <summary>
        /// When set, `handleAirMoving` uses the ladder speed limit and `handleJump` applies a fixed
        /// ladder jump force.
        /// </summary>
        public bool madeLadderJump;

        /// <summary>
        /// Recomputed in every physics substep from the main collision pass and a downward probe.
        /// </summary>
        public bool _isOnGround = false;
        /// <summary>
        /// Computed only in the last substep and only in the wall or fall state; false in every
        /// other state.
        /// </summary>
        public bool _isOnWall = false;

        /// <summary>
        /// Set by `regionHide` and cleared at the end of each update, so the hide region must
        /// report again every frame.
        /// </summary>
        public Region isRegionHide = null;

        /// <summary>
        /// Seconds spent continuously on the ground; reset to 0 in any frame spent in the air.
        /// </summary>
        public float onGroundTime = 0.0f;
        /// <summary>
        /// Held at 0.1 while jump is released; while jump is held it counts down and stops at 0.
        /// </summary>
        public float pressingJumpTimeout = 0.0f;

        /// <summary>
        /// Limits the ceiling-hit sound to at most once per second.
        /// </summary>
        float hitUpSoundCooldown = 0.0f;

        public Texture2D texture { get; set; }
        public VertexPositionColorTexture[] vertexs { get; set; }

        public bool IsCarryingItem
        {
            get
            {
                return carriedItem != null;
            }
        }
        /// <summary>
        /// Updated and drawn by this class each frame, cleared on respawn, and told to explode when
        /// damage is accepted.
        /// </summary>
        public MachineCarriedItem carriedItem;
        /// <summary>
        /// Hand position taken from the current animation mesh; recomputed each update while an
        /// item is carried.
        /// </summary>
        public Vector3 bombWorldFromAnimation;

        /// <summary>
        /// Always reports the active state's animation; assignments are ignored.
        /// </summary>
        public AnimationDefinition animation
        {
            get
            {
                return currentState.animation;
            }
            set { }
        }

        public Direction direction;

        /// <summary>
        /// The extra-life logic compares this with 10 and 20 and adds 10, so one heart is 10 points
        /// of health.
        /// </summary>
        public int health { get; set; }
        public int score { get; set; }
        public int lastExtraLifeScore { get; set; }

        public float protectionTime { get; set; }

        /// <summary>
        /// Cleared at the start of each update and set again through `onLadder` during the
        /// collision passes.
        /// </summary>
        private IRegion ladderRegion = null;
        public IRegion stompRegion = null;
        public IRegion groundRegion = null;
        /// <summary>
        /// While set, its bounce force replaces `forceSingleJump` in the next substep; it is
        /// cleared in every substep after that.
        /// </summary>
        public IMachineJump tranpoline = null;
        public IMovingPlatform movingPlatform = null;
        /// <summary>
        /// Holds the platform of the previous frame, because `movingPlatform` is cleared at the end
        /// of each update.
        /// </summary>
        public IMovingPlatform prevMovingPlatform = null;
        /// <summary>
        /// One-frame request: set by `makeDamage` and cleared after the state update of the same
        /// frame.
        /// </summary>
        public bool requestedDamage = false;
        /// <summary>
        /// One-frame bounce request from `makeBounce`, cleared together with `requestedDamage`.
        /// </summary>
        public float requestedBounceForce = 0;

        /// <summary>
        /// Filled by `level.updateAnimation` and copied into `vertexs` for drawing.
        /// </summary>
        public List<VertexPositionColorTexture> verticesList = new List<VertexPositionColorTexture>();

        #region ModelGameObject
        /// <summary>
        /// Level model that backs the player; `world`, `collisionBox`, `collisionType`, `shape` and
        /// `type` all forward to it.
        /// </summary>
        ModelGameObject gameObject;

        public Vector3 world
        {
            get
            {
                return gameObject.world;
            }
            set
            {
                gameObject.world = value;
            }
        }

        public CollisionBox collisionBox
        {
            get
            {
                return gameObject.collisionBox;
            }
            set
            {
                gameObject.collisionBox = value;
            }
        }

        public CollisionType collisionType
        {
            get
            {
                return gameObject.collisionType;
            }
            set
            {
                gameObject.collisionType = value;
            }
        }

        /// <summary>
        /// Always null; assignments are ignored.
        /// </summary>
        public string script
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public RegionShape shape
        {
            get
            {
                return gameObject.shape;
            }
            set
            {
            }
        }
        #endregion

        public VertexPositionColor[] debugFrame { get; set; }

        #region IPhysics members
        public bool enabled { get; set; }
        public bool dead { get; set; }
        public bool die { get; set; }

        private Vector2 _velocity = new Vector2(0, 0);
        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        /// <summary>
        /// Setting a bounce clears single jump, double jump and gravity forces, so the bounce alone
        /// drives the next rise.
        /// </summary>
        private float _forceBounce;
        public float forceBounce
        {
            get
            {
                return _forceBounce;
            }
            set
            {
                _forceBounce = value;
                _forceSingleJump = 0;
                _forceDoubleJump = 0;
                _forceGravity = 0;
            }
        }

        /// <summary>
        /// A nonzero bounce overrides the other two forces. With single 500, double 300 and bounce
        /// 0 the result is 800; with bounce 900 it is 900. The setter writes all three, so
        /// `forceJump = 0` clears every upward force.
        /// </summary>
        public float forceJump
        {
            get
            {
                if (_forceBounce == 0)
                {
                    return _forceSingleJump + _forceDoubleJump;
                }
                else
                {
                    return _forceBounce;
                }
            }
            set
            {
                _forceSingleJump = value;
                _forceDoubleJump = value;
                _forceBounce = value;
            }
        }

        private float _forceSingleJump = 0;
        public float forceSingleJump
        {
            get
            {
                return _forceSingleJump;
            }
            set
            {
                _forceSingleJump = value;
            }
        }

        private float _forceDoubleJump = 0;
        public float forceDoubleJump
        {
            get
            {
                return _forceDoubleJump;
            }
            set
            {
                _forceDoubleJump = value;
            }
        }

        private float _forceGravity = 0;
        /// <summary>
        /// Grows by `FORCE_GRAVITY` times the substep time while `gravityOn` is set; velocity.Y is
        /// this minus `forceJump`.
        /// </summary>
        public float forceGravity
        {
            get
            {
                return _forceGravity;
            }
            set
            {
                _forceGravity = value;
            }
        }

        private Vector2 _translation = new Vector2(0, 0);
        public Vector2 translation
        {
            get
            {
                return _translation;
            }
            set
            {
                _translation = value;
            }
        }

        private Vector2 _forceCollision = new Vector2(0, 0);
        /// <summary>
        /// The offset that each collision pass leaves here is added to `world`, and its sign
        /// decides ground contact (negative Y) and ceiling contact (positive Y).
        /// </summary>
        public Vector2 forceCollision
        {
            get
            {
                return _forceCollision;
            }
            set
            {
                _forceCollision = value;
            }
        }

        /// <summary>
        /// Copied from `Configuration` in `LoadContentLayer`.
        /// </summary>
        public float FORCE_GRAVITY { get; set; }

        /// <summary>
        /// Cleared by `EnterWater` and `enterElectricity` so the player stops accelerating
        /// downward.
        /// </summary>
        public bool gravityOn = true;
        /// <summary>
        /// When false, no gravity, velocity or platform motion is applied; region force still moves
        /// the player.
        /// </summary>
        public bool moveOn = true;

        public bool DisableMovement { get; set; } //Movement zablokowane calkowicie
        public bool DisableInput { get; set; } //Input zablokowany calkowicie - animacja
        public bool DisableMovementLeftRight { get; set; } //Movment zablokowany w lewo/prawo
        public bool DisableMovementLeft { get; set; }//Movement zablokowany w lewo
        public bool DisableMovementRight { get; set; }//Movement zablokowany w prawo

        /// <summary>
        /// Needs the left stick past -0.5 and no block flag, input lock or held middle mouse
        /// button.
        /// </summary>
        public bool InputMoveLeft
        {
            get
            {
                return !DisableMovementLeft && !DisableMovementLeftRight && !DisableMovement &&!DisableInput && !InputModule.Get.MouseControl.IsButtonMiddle && InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).X < -0.5f;
            }
        }
        public bool InputMoveRight
        {
            get
            {
                return !DisableMovementRight && !DisableMovementLeftRight && !DisableMovement && !DisableInput && !InputModule.Get.MouseControl.IsButtonMiddle && InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).X > 0.5f;
            }
        }
        /// <summary>
        /// Blocked by `DisableMovement` or `DisableInput`; the directional move flags do not affect
        /// it.
        /// </summary>
        public bool InputJump
        {
            get
            {
                return !DisableMovement && !DisableInput && InputModule.Get.MainController.getBool(TheGame.ActionJump, false);
            }
        }
        /// <summary>
        /// Also accepts the mouse up signal, and stays false until
        /// `NeedsToReleaseUpDownAfterLanding` clears after a landing.
        /// </summary>
        public bool InputMoveUp
        {
            get
            {
                return !DisableMovement && !DisableInput && !NeedsToReleaseUpDownAfterLanding && (InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).Y > 0.5f || InputModule.Get.MouseControl.IsUp);
            }
        }
        public bool InputMoveDown
        {
            get
            {
                return !DisableMovement && !DisableInput && !NeedsToReleaseUpDownAfterLanding && (InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).Y < -0.5f || InputModule.Get.MouseControl.IsDown);
            }
        }
        /// <summary>
        /// Uses the right stick, unlike the move checks, which use the left stick.
        /// </summary>
        public bool InputLookUp
        {
            get
            {
                return !DisableMovement && !DisableInput && !NeedsToReleaseUpDownAfterLanding && InputModule.Get.MainController.getVector2(InputManager.SmartVector2.RIGHT_THUMBSTICK).Y > 0.5f;
            }
        }
        public bool InputLookDown
        {
            get
            {
                return !DisableMovement && !DisableInput && !NeedsToReleaseUpDownAfterLanding && InputModule.Get.MainController.getVector2(InputManager.SmartVector2.RIGHT_THUMBSTICK).Y < -0.5f;
            }
        }

        /// <summary>
        /// Raw checks use the same 0.5 thresholds but ignore every disable flag and the mouse.
        /// </summary>
        public bool RawInputMoveLeft
        {
            get
            {
                return InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).X < -0.5f;
            }
        }
        public bool RawInputMoveRight
        {
            get
            {
                return InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).X > 0.5f;
            }
        }
        public bool RawInputMoveUp
        {
            get
            {
                return InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).Y > 0.5f;
            }
        }
        public bool RawInputMoveDown
        {
            get
            {
                return InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).Y < -0.5f;
            }
        }

        /// <summary>
        /// Set by `OnLand`; cleared in `UpdateLayer` once the left stick's Y is back inside [-0.5,
        /// 0.5].
        /// </summary>
        public bool NeedsToReleaseUpDownAfterLanding { get; set; }

        /// <summary>
        /// Set by `initSpawn` together with `DisableMovement`; the first update on the ground
        /// clears both.
        /// </summary>
        public bool EnableMovementWhenOnGround { get; set; }

        /// <summary>
        /// Starts at infinity so the double-jump particle, which runs while this is under 0.3,
        /// stays off until something resets it.
        /// </summary>
        public float timeAfterDoubleJump = float.PositiveInfinity;
        public float groundStompTime = 0.0f;
        /// <summary>
        /// While positive, `isLaddeDisabled` is true; it is set after a hit on a ladder and counts
        /// down each frame.
        /// </summary>
        public float ignoreLaddeTime = 0;
        /// <summary>
        /// `EnterWater` and `enterElectricity` are ignored while this is positive; it decreases
        /// every frame.
        /// </summary>
        public float ignoreWaterTime = 0;

        public float animationTotalTime { get; set; }
        public float animationTime { get; set; }
        public float stateTime { get; set; }

        public string GameObjectName
        {
            get { return gameObject.definition.name; }
        }

        /// <summary>
        /// Captured after physics but before `currentState.Update`, so they reflect the state
        /// chosen in the previous frame.
        /// </summary>
        public bool WasStomping { get; private set; }
        public bool WasFalling { get; private set; }

        public bool noWallJump { get; set; }

        /// <summary>
        /// Whole-frame time step set at the start of `UpdateLayer`; the `handle*` methods scale by
        /// it, so they need it set for the current frame.
        /// </summary>
        float timeUnit = 0.0f;

        public float jumpHight = 0.0f;
        public float jumpStartPosition = 0.0f;
        /// <summary>
        /// Grows while jump is held in `handleJump`; once it reaches the long-jump key time, the
        /// long jump force is used.
        /// </summary>
        public float timerJumpKey = 0.0f;
        /// <summary>
        /// Set once the jump's upward force is final; `handleJump` then stops changing forces.
        /// </summary>
        public bool endJump;

        public float timerDoubleJumpKey = 0.0f;
        public bool endDoubleJump;

        public bool isTargetted;
        public bool isGas;
        /// <summary>
        /// Value of `isGas` in the previous frame, used to detect the frame the player enters gas.
        /// </summary>
        public bool wasGas;
        public float gasSpeed;
        public float oxygenLeft;

        /// <summary>
        /// Level playing time at the moment the player entered gas.
        /// </summary>
        public float enterGasAreaTime = 0.0f;

        /// <summary>
        /// Consumed and cleared by `handleGroundMoving`, so a slippery region must set it again
        /// every frame.
        /// </summary>
        public bool isSlipperyArea { get; set; }
        public bool isCrouchSlideArea { get; set; }

        /// <summary>
        /// When false, collision offsets are discarded so the player passes through geometry.
        /// Crushing clears it and `initSpawn` sets it again.
        /// </summary>
        public bool CollisionEnabled { get; set; }
        public bool isCrushed { get; set; }

        /// <summary>
        /// Set by `regionForce` and cleared at the end of each update.
        /// </summary>
        public Vector2 regionForceValue = Vector2.Zero;

        /// <summary>
        /// Seconds until the left and right movement blocks are lifted; 0 or less means no pending
        /// release.
        /// </summary>
        public float enableControlAfterTime;

        public Level level;

        /// <summary>
        /// Counts down every frame; the last hook can be grabbed again only once this is 0 or less.
        /// </summary>
        public float hookCooldown;
        public bool punchFinished;

        /// <summary>
        /// Takes the player model from the level definition and moves it to the active checkpoint
        /// when one with a nonzero position exists. It sets a collision box from (25,25) to
        /// (75,100). It starts `dead`, which makes `UpdateLayer` do nothing, and uses a one-entry
        /// vertex array, which `InnerDraw` skips because it needs 3.
        /// </summary>
        public Player(Level level)
            : base(level, "Player")
        {
            this.level = level;
            gameObject = level.getLevelDefinition().player;
            if (level.activedCheckPoint != null && level.activedCheckPoint.world != Vector3.Zero)
            {
                gameObject.world = level.activedCheckPoint.spawnPoint;
                gameObject.direction = level.activedCheckPoint.direction;
            }
            level.loadDefinition(gameObject);
            Utils.changeCollisionBox(gameObject, new Vector3[] { new Vector3(25, 25, 0), new Vector3(75, 100, 0) });
            dead = true;
            vertexs = new VertexPositionColorTexture[1];
        }

        #region directionState calculating methods

        /// <summary>
        /// Zero horizontal velocity keeps the current facing, and slippery ground never changes it.
        /// </summary>
        private void updateDirection()
        {
            if (!isSlipperyArea)
            {
                if (velocity.X > 0)
                {
                    direction = Direction.Right;
                }
                if (velocity.X < 0)
                {
                    direction = Direction.Left;
                }
            }
        }

        public bool isOnGround()
        {
            return _isOnGround;
        }

        /// <summary>
        /// A ceiling counts only when collision pushes down and the jump force still exceeds
        /// gravity, which means the player is moving upward.
        /// </summary>
        public bool isHitCeling()
        {
            if (forceCollision.Y > 0 && Math.Abs(forceJump) > forceGravity)
            {
                return true;
            }

            return false;
        }

        private float tarcie()
        {
            return 1f;
        }
        #endregion

        #endregion

        /// <summary>
        /// Runs the spawn state first, then clears death causes, forces, crush flags and gas state.
        /// It blocks movement until the first frame on the ground, refills oxygen, drops any
        /// carried item and notifies the level. Setting `forceBounce` last also clears gravity and
        /// both jump forces again.
        /// </summary>
        public void initSpawn()
        {
            UIMenu.Get.CanEnterMenu = true;
            spawnState.execute(PlayerState.Spawn);
            deadState.CrushedByBox = false;
            deadState.Drown = false;
            deadState.Shocked = false;
            deadState.Crushed = false;
            deadState.CrushedWall = false;
            timeDying = 0;
            velocity = Vector2.Zero;
            forceGravity = 0;
            _forceGravity = 0;
            forceSingleJump = 0;
            forceJump = 0;
            forceDoubleJump = 0;
            forceBounce = 0;
            enableControlAfterTime = 0;
            DisableMovement = true;
            EnableMovementWhenOnGround = true;

            CollisionEnabled = true;
            isCrushed = false;

            isCrushedWall = false;
            isTargetted = false;
            isGas = wasGas = false;
            oxygenLeft = 30.0f;

            InputModule.Get.MouseControl.ResetOffsets();

            carriedItem = null;
            level.playerRespawned();
        }

        #region calculating player's movement methods
        /// <summary>
        /// If both directions are held, right wins because it is checked second. Input in the
        /// direction of motion accelerates, and any other input, including from rest where the sign
        /// is 0, uses the braking constant. With no input the speed decays and snaps to 0 once
        /// |v|·dt &lt; 0.2; at dt 0.016 that is |v| &lt; 12.5.
        /// </summary>
        public void handleAirMoving()
        {
            int moveDirection = 0;
            float newVelocity = velocity.X;
            int velocityDirection = Math.Sign(newVelocity);

            if (InputMoveLeft)
            {
                moveDirection = MOVE_LEFT;
            }

            if (InputMoveRight)
            {
                moveDirection = MOVE_RIGHT;
            }

            if (moveDirection != 0)
            {
                if (velocityDirection == moveDirection)
                {
                    newVelocity += moveDirection * Configuration.PLAYER_AIR_ACCELERATION * timeUnit;
                }
                else
                {
                    newVelocity += moveDirection * Configuration.PLAYER_AIR_BRAKING * timeUnit;
                }
            }
            else
            {
                newVelocity += -velocityDirection * Configuration.PLAYER_AIR_DEACCELERATION * timeUnit;

                if (Math.Abs(newVelocity) * timeUnit < 0.2f)
                {
                    newVelocity = 0;
                }
            }

            // After a ladder jump the speed is first clamped to the ladder limit. It then moves
            // toward the normal air limit by a fraction equal to the time step, so it widens
            // gradually.
            if (madeLadderJump)
            {
                newVelocity = MathHelper.Clamp(newVelocity, -Configuration.PLAYER_LADDER_AIR_MAX_SPEED, Configuration.PLAYER_LADDER_AIR_MAX_SPEED);
                velocity = new Vector2(newVelocity, velocity.Y);
                if (velocity.X < 0)
                {
                    velocity = new Vector2(MathHelper.Lerp(velocity.X, -Configuration.PLAYER_AIR_MAX_SPEED, timeUnit), velocity.Y);
                }
                if (velocity.X > 0)
                {
                    velocity = new Vector2(MathHelper.Lerp(velocity.X, Configuration.PLAYER_AIR_MAX_SPEED, timeUnit), velocity.Y);
                }
            }
            else
            {
                newVelocity = MathHelper.Clamp(newVelocity, -Configuration.PLAYER_AIR_MAX_SPEED, Configuration.PLAYER_AIR_MAX_SPEED);
                velocity = new Vector2(newVelocity, velocity.Y);
            }
        }

        /// <summary>
        /// Ground input is scaled by the slippery factor. Deceleration runs only when no slope
        /// direction is pending. On slippery ground it is cut to 4 percent, and it snaps to 0 if it
        /// would flip sign or once |v|·dt &lt; 0.3; at dt 0.016 that is |v| &lt; 18.75.
        /// </summary>
        public void handleGroundMoving()
        {
            float newVelocity = velocity.X;
            int velocityDirection = Math.Sign(newVelocity);
            int moveDirection = 0;
            if (InputMoveLeft)
            {
                moveDirection = MOVE_LEFT;
            }

            if (InputMoveRight)
            {
                moveDirection = MOVE_RIGHT;
            }

            float tar = isSlipperyArea ? Configuration.PLAYER_SLIPPERY_AREA : 1;

            if (moveDirection != 0)
            {
                if (velocityDirection == moveDirection)
                {
                    newVelocity += moveDirection * Configuration.PLAYER_GROUND_ACCELERATION * tar * timeUnit;
                }
                else
                {
                    newVelocity += moveDirection * Configuration.PLAYER_GROUND_BRAKING * tar * timeUnit;
                }

            }
            else if (slipperySlopeDirection == Vector2.Zero)
            {
                float old = newVelocity;
                newVelocity += -velocityDirection * Configuration.PLAYER_GROUND_DEACCELERATION * (isSlipperyArea ? 0.04f : 1f) * timeUnit;
                if (old * newVelocity < 0)
                    newVelocity = 0;

                if (Math.Abs(newVelocity) * timeUnit < 0.3f)
                {
                    newVelocity = 0;
                }
            }

            // The slope pushes 300 units per second along its X component and is consumed here, so
            // `collisionWithRegion` must supply it again each frame.
            if (isSlipperyArea && slipperySlopeDirection != Vector2.Zero)
            {
                newVelocity += (slipperySlopeDirection * timeUnit * 300).X;
                slipperySlopeDirection = Vector2.Zero;
            }

            // Carrying an item lowers the speed cap.
            float maxSpeed = Configuration.PLAYER_GROUND_MAX_SPEED;
            if (IsCarryingItem)
                maxSpeed = Configuration.PLAYER_GROUND_MAX_BOMB_SPEED;

            velocity = new Vector2(MathHelper.Clamp(newVelocity, -maxSpeed, maxSpeed), velocity.Y);
            updateDirection();
            // Cleared after use so slipperiness lasts only while a region keeps setting it.
            isSlipperyArea = false;
        }

        /// <summary>
        /// Unit vector set by `collisionWithRegion` for slippery polygon slopes; `Vector2.Zero`
        /// means no slope.
        /// </summary>
        public Vector2 slipperySlopeDirection;

        /// <summary>
        /// Down wins over up because it is checked second. With no input, upward motion (negative
        /// Y) stops at once while downward motion decays and snaps to 0 once |v|·dt &lt; 0.5. The
        /// final clamp allows different maximum speeds up and down.
        /// </summary>
        public void handleLadderMoving()
        {
            float newVelocity = velocity.Y;
            int velocityDirection = Math.Sign(newVelocity);
            int moveDirection = 0;

            if (InputMoveUp)
            {
                moveDirection = MOVE_UP;
            }

            if (InputMoveDown)
            {
                moveDirection = MOVE_DOWN;
            }

            if (moveDirection != 0)
            {
                newVelocity += moveDirection * Configuration.PLAYER_LADDER_ACCELERATION * timeUnit;

            }
            else
            {
                if (newVelocity < 0)
                {
                    newVelocity = 0;
                }
                else
                {
                    newVelocity += -velocityDirection * Configuration.PLAYER_LADDER_DEACCELERATION * timeUnit;
                    if (Math.Abs(newVelocity) * timeUnit < 0.5f)
                    {
                        newVelocity = 0;
                    }
                }
            }

            velocity = new Vector2(velocity.X, MathHelper.Clamp(newVelocity, -Configuration.PLAYER_LADDER_MAX_SPEED_UP, Configuration.PLAYER_LADDER_MAX_SPEED_DOWN));
        }

        /// <summary>
        /// A short press gives the normal jump force and holding past the long-jump key time gives
        /// the long force, unless a bounce is active. A ladder jump ends at once with its own
        /// force. On release, gravity rises to at least single force minus 700. With no double or
        /// bounce force, velocity.Y becomes at most -700 right away, so an early release cuts the
        /// rise.
        /// </summary>
        public void handleJump()
        {
            bool needsReleaseKey = false;
            if (!endJump && !InputJump)
            {
                endJump = true;
                needsReleaseKey = true;
            }

            if (!endJump)
            {
                if (madeLadderJump)
                {
                    forceSingleJump = Configuration.PLAYER_LADDER_JUMP;
                    endJump = true;
                }
                else
                {
                    if (timerJumpKey < Configuration.PLAYER_KEY_TIME_FOR_LONG_JUMP)
                    {
                        forceSingleJump = Configuration.PLAYER_JUMP;
                    }
                    else
                    {
                        if (forceBounce == 0)
                        {
                            forceSingleJump = Configuration.PLAYER_LONG_JUMP;
                        }

                        if (!InputJump)
                        {
                            endJump = true;
                            needsReleaseKey = true;
                        }
                    }
                }

                if (InputJump)
                {
                    timerJumpKey += timeUnit;
                }
            }

            if (needsReleaseKey)
            {
                _forceGravity = Math.Max(_forceSingleJump - 700, _forceGravity);
            }
        }

        /// <summary>
        /// Works like `handleJump`, but reaching the long-press time sets the long force and ends
        /// at once, and release does not raise gravity.
        /// </summary>
        public void handleDoubleJump()
        {
            if (!endDoubleJump && !InputJump)
            {
                endDoubleJump = true;
            }
            if (!endDoubleJump)
            {
                if (timerDoubleJumpKey < Configuration.PLAYER_KEY_TIME_FOR_LONG_JUMP)
                {
                    forceDoubleJump = Configuration.PLAYER_DOUBLE_JUMP;
                }
                else
                {
                    forceDoubleJump = Configuration.PLAYER_DOUBLE_LONG_JUMP;
                    endDoubleJump = true;
                }
                if (InputJump)
                {
                    timerDoubleJumpKey += timeUnit;
                }
            }
        }
        #endregion

        #region Animations

        /// <summary>
        /// Loads a configuration file named after the model, whose values are read through static
        /// `Configuration` fields. It then builds the shared states, plus the glove states only for
        /// `Player_03` and `Player_04`. Without the glove, `Punch` and `GrabHook` would dereference
        /// null fields.
        /// </summary>
        protected override void LoadContentLayer()
        {
            Configuration conf = new Configuration();
            conf.loadFromFile(gameObject.definition.name + ".conf");
            FORCE_GRAVITY = Configuration.FORCE_GRAVITY;

            idleState = new PlayerIdle(this);
            hitState = new PlayerHit(this);
            turnState = new PlayerTurn(this);
            fallState = new PlayerFall(this);
            lookUpState = new PlayerLookUp(this);
            crouchState = new PlayerCrouch(this);
            jumpState = new PlayerJump(this);
            runState = new PlayerRun(this);
            slideState = new PlayerSlide(this);
            spawnState = new PlayerSpawn(this);
            turnAirState = new PlayerTurnAir(this);
            stompState = new PlayerStomp(this);
            doubleJumpState = new PlayerDoubleJump(this);
            bounceState = new PlayerBounce(this);
            deadState = new PlayerDead(this);
            climbDownState = new PlayerClimbDown(this);
            climbIdleState = new PlayerClimbIdle(this);
            climbJumpState = new PlayerClimbJump(this);
            climbUpState = new PlayerClimbUp(this);

            if (GotGlove())
            {
                punchState = new PlayerPunch(this);
                playerWall = new PlayerWall(this);
                playerHook = new PlayerHook(this);
                playerSlideLow = new PlayerSlideLow(this);
                playerThrow = new PlayerThrow(this);
                playerHide = new PlayerHide(this);
                playerTeleport = new PlayerTeleport(this);
                playerPressButton = new PlayerPressButton(this);
            }

            oxygenLeft = 30.0f;
        }

        public bool isGroundStomp()
        {
            return groundStompTime > 0;
        }

        public bool isLaddeDisabled()
        {
            return ignoreLaddeTime > 0;
        }

        /// <summary>
        /// The order matters: collision passes set the ground, wall, ceiling and crush flags, and
        /// `CheckIfIsCrushed` and `currentState.Update` read them. One-frame requests are cleared
        /// only after the state has used them.
        /// </summary>
        protected override void UpdateLayer(GameTime gameTime)
        {
            if (dead) return;
            Profiler.start("Player.Update");

            // Cleared before the collision passes so only regions touched this frame set them
            // again.
            ladderRegion = null;
            stompRegion = null;
            groundRegion = null;

            timeUnit = AnimationUtil.timeUnit(gameTime);

            // While health is at or below zero, input stays locked; after 6 seconds of dying the
            // dead state starts unless it is already active.
            if (health <= 0 && !dead)
            {
                die = true;
                DisableInput = true;
                timeDying += timeUnit;
                if (timeDying >= 6.0f && currentState != deadState)
                {
                    deadState.execute(currentState.state);
                }
            }


            if (level.isLevelComplete())
            {
                DisableInput = true;
            }

            if (protectionTime > 0)
            {
                protectionTime -= timeUnit;
            }

            if (groundStompTime > 0)
            {
                groundStompTime -= timeUnit;
            }

            if (ignoreLaddeTime > 0)
            {
                ignoreLaddeTime -= timeUnit;
            }

            hitUpSoundCooldown -= timeUnit;

            // Substeps are at most 0.01 s: dt 0.016 gives 2 loops of 0.008, and dt 0.033 gives 4
            // loops of 0.00825.
            int numOfLoops = (int)Math.Floor((timeUnit / 0.01f)) + 1;

            for (int i = 0; i < numOfLoops; i++)
            {
                float timeUnitLoop = timeUnit / (numOfLoops);

                if (moveOn)
                {
                    if (tranpoline != null)
                        forceSingleJump = tranpoline.forceBounce;

                    if (gravityOn)
                    {
                        // Velocity.Y is capped only downward, at the fall limit; upward speed is
                        // unbounded here.
                        forceGravity += FORCE_GRAVITY * timeUnitLoop;
                        velocity = new Vector2(velocity.X, MathHelper.Clamp(forceGravity - forceJump, float.MinValue, Configuration.PLAYER_FALL_MAX_SPEED));
                    }

                    translation = velocity * timeUnitLoop;

                    if (movingPlatform != null)
                    {
                        if (movingPlatform is MachinePlatformMove)
                        {
                            // `MachinePlatformMove` motion is split by (loops−1)·2; with 2 loops
                            // each substep gets half, so the frame carries one full platform step.
                            // Other platforms are split evenly across the loops.
                            translation += new Vector3(movingPlatform.translation / ((numOfLoops - 1) * 2), 0).toVector2();
                        }
                        else
                        {
                            translation += new Vector3(movingPlatform.translation / numOfLoops, 0).toVector2();
                        }
                    }
                }
                else
                {
                    translation = Vector2.Zero;
                }
                // Region force uses the whole-frame time divided evenly, so over a frame the
                // player moves force·timeUnit, even when `moveOn` is false.
                translation += regionForceValue / numOfLoops * timeUnit;

                tranpoline = null;

                Profiler.start("Player.Update.Kolizje");

                // The main pass uses the translation; the region pass then triggers the region and
                // platform callbacks.
                level.collisionManager.obslugaKolizjiGracz(this, timeUnitLoop, true);
                level.collisionManager.obslugaKolizjiZRegionami(this);

                // Ground needs an upward push and gravity above both bounce and jump forces, which
                // means the player is moving down.
                _isOnGround = forceCollision.Y < 0 && forceGravity > forceBounce && forceGravity > forceJump;

                if (ladderRegion != null)
                {
                    if (requestedDamage)
                    {
                        ignoreLaddeTime = Configuration.PLAYER_LADDER_IGNORE_TIME_ON_HIT;
                    }
                }

                if (!CollisionEnabled)
                {
                    forceCollision = Vector2.Zero;
                }
                world += new Vector3(translation + forceCollision, 0);

                // Probing section: the position, translation and correction are saved, then the
                // player is moved temporarily to test surroundings; everything is restored
                // afterwards.
                Vector3 worldCopy = world;
                Vector2 translationCopy = translation;
                Vector2 forceCorrectCopy = forceCollision;
                // A 1-unit upward probe without translation; a downward push means the head
                // touches a ceiling, which triggers dust for world 1, 2 or 3 (any other number
                // uses the world 4 name) and a rate-limited sound.
                world += new Vector3(0, -1, 0);

                level.collisionManager.obslugaKolizjiGracz(this, timeUnitLoop, false);

                if (forceCollision.Y > 0.01f && !die)
                {
                    TheGame.Get.ParticleManager.TriggerPlayerParticle(level.WorldNumber == 1 ? "playerHitGroundUp" : 
                        (level.WorldNumber == 2 ? "playerHitGroundUpW02" :
                        (level.WorldNumber == 3 ? "playerHitGroundUpW03" : "playerHitGroundUpW04")), new Vector2(0, -50));
                    if (hitUpSoundCooldown < 0)
                    {
                        level.playSound("Player_HitUp", world);
                        hitUpSoundCooldown = 1.0f;
                    }
                }

                world = worldCopy + new Vector3(0, 0, 0);
                // Casting a 10-unit downward translation from the restored position also counts
                // ground within 10 units; in the wall state any upward push counts, whatever the
                // forces.
                translation = new Vector2(0, 10);

                level.collisionManager.obslugaKolizjiGracz(this, timeUnitLoop, true);


                _isOnGround |= (forceCollision.Y < 0 && (forceGravity > forceBounce && forceGravity > forceJump || currentState is PlayerWall));

                forceCollision = forceCorrectCopy;
                translation = translationCopy;

                // Wall contact needs a horizontal push at probes 10 units ahead at both +65 and
                // -65 in Y, so a short ledge touched by only one probe does not count.
                if (i == numOfLoops - 1)
                {
                    if (currentState is PlayerWall || currentState is PlayerFall)
                    {
                        world = worldCopy;
                        translation = translationCopy;

                        world += new Vector3(getDirectionFactor() * 10, 65, 0);
                        level.collisionManager.obslugaKolizjiGracz(this, timeUnitLoop, false);
                        _isOnWall = forceCollision.X != 0;

                        world = worldCopy;
                        translation = translationCopy;

                        world += new Vector3(getDirectionFactor() * 10, -65, 0);
                        level.collisionManager.obslugaKolizjiGracz(this, timeUnitLoop, false);
                        _isOnWall &= forceCollision.X != 0;

                    }
                    else
                    {
                        _isOnWall = false;
                    }

                    // At rest with no translation, any large correction means the player is
                    // overlapping geometry. More than 10 units, or any horizontal-only push over
                    // 0.1, counts as crushed, except exactly (0,-2). A mostly vertical push such
                    // as (0,-15) sets `isCrushed`; (12,0) or (0.5,0) sets `isCrushedWall`; (0,-5)
                    // sets neither.
                    if (CollisionEnabled)
                    {
                        world = worldCopy;
                        translation = Vector2.Zero;
                        forceCollision = Vector2.Zero;
                        level.collisionManager.obslugaKolizjiGracz(this, timeUnitLoop, false);
                        Vector2 correction = forceCollision;

                        if ((correction.Length() > 10) || (correction.Length() > 0.1f && correction.Y == 0))
                        {
                            if (forceCollision != new Vector2(0, -2))
                            {
                                if (Math.Abs(forceCollision.X) < Math.Abs(forceCollision.Y))
                                {
                                    isCrushed = true;
                                }
                                else
                                {
                                    isCrushedWall = true;
                                }
                            }
                        }
                    }
                }
                // Restores the values saved before the probes so the test moves never change the
                // actual position.
                world = worldCopy;
                forceCollision = forceCorrectCopy;
                translation = translationCopy;

                Profiler.end("Player.Update.Kolizje");

                // Landing outside the jump state clears vertical speed, gravity and every jump
                // force. Facing against the horizontal motion stops the player on non-slippery
                // ground.
                if (isOnGround() && !(currentState is PlayerJump))
                {
                    madeJump = false;
                    velocity = new Vector2(velocity.X, 0);
                    forceGravity = 0;
                    forceJump = 0;
                    if ((isTurnedRight() && velocity.X < 0) || (isTurnedLeft() && velocity.X > 0))
                    {
                        if (!isSlipperyArea)
                            velocity = new Vector2(0, 0);
                    }
                }

                // After clearing, single force equals gravity, so the net vertical force is zero
                // and the fall starts as gravity keeps growing.
                if (isHitCeling())
                {
                    velocity = new Vector2(velocity.X, 0);
                    forceJump = 0;
                    forceSingleJump = forceGravity;
                    forceCollision = new Vector2(forceCollision.X, 0);
                }
            }
            if (InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).Y <= 0.5f && InputModule.Get.MainController.getVector2(InputManager.SmartVector2.LEFT_THUMBSTICK).Y >= -0.5f)
            {
                NeedsToReleaseUpDownAfterLanding = false;
            }

            if (EnableMovementWhenOnGround && isOnGround())
            {
                EnableMovementWhenOnGround = false;
                DisableMovement = false;
            }

            WasStomping = isStomping();
            WasFalling = isFalling();

            if (!InputJump)
            {
                pressingJumpTimeout = 0.1f;
            }
            else
            {
                pressingJumpTimeout -= timeUnit;
                if (pressingJumpTimeout < 0)
                    pressingJumpTimeout = 0;
            }

            // Reads the crush flags the physics loop just set, before the state update can change
            // state.
            CheckIfIsCrushed();

            currentState.Update(timeUnit);

            updateAnimation();

            #region stand bomb on head position
            // The hand position comes from the animation mesh vertices inside fixed
            // texture-coordinate rectangles (one for bombs, one for other items), moved into world
            // space by the player's transform.
            if (IsCarryingItem)
            {
                Vector3 rightArm;
                if (carriedItem is MachineBomb)
                {
                    rightArm = AnimationUtil.findTextureWorld(verticesList, new Vector2(0.47f, 0.00f), new Vector2(0.62f, 0.26f));
                }
                else
                {
                    rightArm = AnimationUtil.findTextureWorld(verticesList, new Vector2(0.44f, 0.27f), new Vector2(0.58f, 0.53f));
                }
                bombWorldFromAnimation = Vector3.Transform(rightArm, getWorldTranslation());
            }
            #endregion

            // Cleared only after the state update and the crush check have had the chance to use
            // them.
            requestedDamage = false;
            requestedBounceForce = 0;
            ignoreWaterTime -= timeUnit;

            timeAfterDoubleJump += timeUnit;

            if (timeAfterDoubleJump < 0.3f)
            {
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerDoubleJumpJump", new Vector2(0, 18));
            }

            // One step of 2000 points is checked per frame. With `lastExtraLifeScore` at 2000 and
            // score 4100, the threshold 4000 is reached and stored. Health 10 becomes 20 and
            // health 20 becomes 30, each with its heart animation; any other health only advances
            // the threshold. Challenge, arcade and boss levels skip this.
            int extraLifeScoreStep = NumScoreForExtraLife;

            int nextScoreForExtraLifeToGet = lastExtraLifeScore + extraLifeScoreStep;
            if (score >= nextScoreForExtraLifeToGet &&
                !level.isChallengeLevel() &&
                !level.isArcadeLevel() && !level.isBossLevel())
            {
                lastExtraLifeScore = nextScoreForExtraLifeToGet;

                if (health == 10)
                {
                    level.playerInterfaceGuiLayer.showPlayerInterfaceExtraHeart2();
                }

                if (health == 20)
                {
                    level.playerInterfaceGuiLayer.showPlayerInterfaceExtraHeart3();
                }

                if (health == 10 || health == 20) health += 10;

            }

            // When the timer runs out, only the directional blocks are lifted; `DisableMovement`
            // and `DisableInput` stay as they are.
            if (enableControlAfterTime > 0)
            {
                enableControlAfterTime -= timeUnit;
                if (enableControlAfterTime <= 0)
                {
                    DisableMovementLeftRight = false;
                    DisableMovementLeft = false;
                    DisableMovementRight = false;
                }
            }

            // Per-frame region inputs are cleared so that only regions reporting again next frame
            // take effect.
            isCrouchSlideArea = false;

            hookCooldown -= timeUnit;

            prevMovingPlatform = movingPlatform;

            movingPlatform = null;

            isRegionHide = null;
            regionForceValue = Vector2.Zero;

            // Entering gas records the time. Inside gas, oxygen drains at `gasSpeed` per second,
            // the gauge shows oxygen/30 as a percent, and the player dies below 0. Outside gas,
            // oxygen refills at 5 per second up to 30, so a refill from 0 takes 6 seconds. The
            // gauge updates only while oxygen was below full at the start of the frame.
            if (!die && !level.isCompleted() && !dead)
            {
                if (isGas && !wasGas)
                {
                    enterGasAreaTime = level.playingTime;
                }
                if (isGas)
                {
                    oxygenLeft -= timeUnit * gasSpeed;

                    level.playerInterfaceGuiLayer.showOxygenTimeLeftInterface((oxygenLeft / 30.0f) * 100.0f);

                    TheGame.Get.ParticleManager.TriggerParticle("_Player_Gas", WorldCenter + new Vector3(0, 0, 0));

                    if (oxygenLeft < 0.0f)
                    {
                        deadState.execute(currentState.state);
                    }
                }
                else
                {
                    bool oxygenWasFull = oxygenLeft >= 30.0f;
                    oxygenLeft += timeUnit * 5; //Tak aby na oddychanie i miał czas na dojście
                    if (oxygenLeft > 30.0f) oxygenLeft = 30.0f;

                    if (!oxygenWasFull)
                    {
                        level.playerInterfaceGuiLayer.showOxygenTimeLeftInterface((oxygenLeft / 30.0f) * 100.0f);
                    }
                }
            }

            // `isGas` itself is not reset here; `regionGas` must switch it off.
            wasGas = isGas;

            if (isOnGround())
            {
                onGroundTime += timeUnit;
            }
            else
            {
                onGroundTime = 0;
            }


            if (level.isCompleted() && !dead && !die)
            {
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerImmortal", Vector2.Zero);
            }

            if (carriedItem != null) carriedItem.Update(gameTime, timeUnit);

            // Any stick movement resets the mouse control offsets, and a held middle button resets
            // only the X offset.
            if ((InputModule.Get.MainController.getFloat(TheGame.ActionMovementX) != 0.0f) ||
                    (InputModule.Get.MainController.getFloat(TheGame.ActionMovementY) != 0.0f))
            {
                InputModule.Get.MouseControl.ResetOffsets();
            }

            if (InputModule.Get.MouseControl.IsButtonMiddle)
            {
                InputModule.Get.MouseControl.ResetXOffset();
            }

            Profiler.end("Player.Update");
        }

        /// <summary>
        /// The player is drawn between particle layers 4 and 5. In the hide state it is drawn by
        /// `EarlyDraw` instead, so it appears exactly once per frame.
        /// </summary>
        protected override void DrawLayer(GameTime gameTime)
        {
            TheGame.Get.ParticleManager.Draw(4);

            if (!(currentState is PlayerHide))
            {
                InnerDraw();
            }

            TheGame.Get.ParticleManager.Draw(5);

        }

        public long updateCount = 0;
        public long drawCount = 0;

        /// <summary>
        /// Nothing is drawn while dead or with fewer than 3 vertices. During protection, alpha is
        /// 0.4 whenever (int)(protectionTime·2.4) is even, so at 1.0 s the value is 2 (faint) and
        /// at 0.6 s it is 1 (opaque). The reset to 1 after each draw makes the odd phases opaque.
        /// </summary>
        private void InnerDraw()
        {
            if (!dead && vertexs != null && vertexs.Length >= 3)
            {
                drawCount++;
                GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                GraphicsDevice.BlendState = BlendState.AlphaBlend;

                basicEffect.TextureEnabled = true;
                basicEffect.VertexColorEnabled = true;
                basicEffect.View = camera.getViewMatrix();
                basicEffect.Projection = camera.getProjectionMatrix();
                basicEffect.World = getWorldTranslation();
                basicEffect.Texture = texture;

                if (protectionTime > 0 && !die)
                {
                    if ((int)(protectionTime * 2.4f) % 2 == 0)
                    {
                        basicEffect.Alpha = 0.4f;
                        GraphicsDevice.BlendState = BlendState.AlphaBlend;
                    }
                }
                else
                {
                    basicEffect.Alpha = 1.0f;
                }

                foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // The triangle count includes padded default vertices left by
                    // `updateAnimation`; those are all zero and draw nothing visible.
                    GraphicsDevice.DrawUserPrimitives(
                       PrimitiveType.TriangleList,
                       vertexs,
                       0,
                       vertexs.Length / 3);
                }

                basicEffect.Alpha = 1.0f;

                if (carriedItem != null)
                {
                    carriedItem.Draw(camera.getViewMatrix(), camera.getProjectionMatrix());
                }
            }

            GraphicsDevice.BlendState = BlendState.AlphaBlend;
        }

        /// <summary>
        /// The vertex array only grows. When a frame has fewer vertices, for example 24 after 30,
        /// entries 24 to 29 are reset to default so old triangles are not drawn.
        /// </summary>
        public void updateAnimation()
        {
            level.updateAnimation(this, currentState.animationTime, verticesList);

            if (vertexs.Length < verticesList.Count)
            {
                vertexs = new VertexPositionColorTexture[verticesList.Count];
            }

            verticesList.CopyTo(vertexs);

            for (int i = verticesList.Count; i < vertexs.Length; i++)
            {
                vertexs[i] = new VertexPositionColorTexture();
            }
        }

        public AnimationDefinition loadAnimation(PlayerState state)
        {
            return loadAnimation(state.ToString());
        }

        /// <summary>
        /// If loading `animationPath_state` throws, the path is retried with `Player_03` replaced
        /// by `Player_02`, then `Player_04` by `Player_03`, then `Player_04` by `Player_02`. If the
        /// last attempt also fails, its exception reaches the caller. A replacement whose text is
        /// absent retries the same path.
        /// </summary>
        public AnimationDefinition loadAnimation(string state)
        {
            string path = gameObject.definition.animationPath + "_" + state;
            try
            {
                    return level.loadAnimation(path);
            }
            catch (Exception)
            {
                try
                {
                    return level.loadAnimation(gameObject.definition.animationPath.Replace("Player_03", "Player_02") + "_" + state);
                }
                catch (Exception)
                {
                    try
                    {
                        return level.loadAnimation(gameObject.definition.animationPath.Replace("Player_04", "Player_03") + "_" + state);
                    }
                    catch (Exception)
                    {
                        return level.loadAnimation(gameObject.definition.animationPath.Replace("Player_04", "Player_02") + "_" + state);
                    }
                }
            }
        }

        public AnimationDefinition loadAnimation(PlayerState state, PlayerState nextState)
        {
            return loadAnimation(state.ToString(), nextState.ToString());
        }

        /// <summary>
        /// Transition animations are named `state_To_nextState`.
        /// </summary>
        public AnimationDefinition loadAnimation(string state, string nextState)
        {
            return loadAnimation(state + "_To_" + nextState);
        }

        #endregion

        /// <summary>
        /// XNA applies these left to right: mirror X, scale by 10, then translate. Facing right
        /// adds 100 so that mesh X in [0,10], which becomes [-100,0] after mirroring and scaling,
        /// lands back on [0,100] relative to the world position.
        /// </summary>
        public Matrix getWorldTranslation()
        {
            if (isTurnedRight())
            {
                return
                    Matrix.CreateReflection(new Plane(1, 0, 0, 0)) *
                     Matrix.CreateScale(10.0f) *
                     Matrix.CreateTranslation(gameObject.world) * Matrix.CreateTranslation(new Vector3(100, 0, 0));
            }
            else
            {
                return
                     Matrix.CreateScale(10.0f) *
                     Matrix.CreateTranslation(gameObject.world);
            }
        }

        public PlayerState getPlayerState()
        {
            return currentState.state;
        }

        /// <summary>
        /// A bounce counts as jumping, as do the single and double jump states.
        /// </summary>
        public bool isJumping()
        {
            return currentState == jumpState || currentState == doubleJumpState || currentState == bounceState;
        }

        public bool isStomping()
        {
            return currentState == stompState;
        }

        public bool isSpawning()
        {
            return currentState == spawnState;
        }

        public bool isIdling()
        {
            return currentState == idleState;
        }

        public bool isRunning()
        {
            return currentState == runState;
        }

        public bool isFalling()
        {
            return currentState == fallState;
        }

        public bool isSliding()
        {
            return currentState == slideState;
        }

        public bool isCrouching()
        {
            return currentState == crouchState;
        }

        public bool isLookingUp()
        {
            return currentState == lookUpState;
        }

        #region Direction methods
        public bool isTurnedRight()
        {
            return Direction.Right == direction;
        }

        public bool isTurnedLeft()
        {
            return Direction.Left == direction;
        }

        public float getDirectionFactor()
        {
            if (direction == Direction.Right)
                return 1;

            if (direction == Direction.Left)
                return -1;

            return 0;
        }
        #endregion

        #region helper methods
        public bool isTurnAir()
        {
            return currentState == turnAirState;
        }

        public bool isClimbJumping()
        {
            return currentState == climbJumpState;
        }

        /// <summary>
        /// True only when a ladder was reported this frame and the horizontal gap between the two
        /// collision-box centres is 25 units or less.
        /// </summary>
        public bool isOnLedder()
        {
            return getLadderRegion() != null && Math.Abs(world.X + collisionBox.center.X - (getLadderRegion().world.X + getLadderRegion().collisionBox.center.X)) <= 25;
        }

        public bool isClimbing()
        {
            return isOnLedder();
        }

        public bool isClimbUp()
        {
            return currentState == climbUpState;
        }

        public bool isClimbDown()
        {
            return currentState == climbDownState;
        }

        public bool isProtected()
        {
            return protectionTime > 0;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Prints the runtime type, region type and shape, followed by the bounding box corners in
        /// world coordinates.
        /// </summary>
        public override string ToString()
        {
            return "{6} {4} {5}[({0},{1}),({2},{3})]"
                .f(world.X + collisionBox.boundingBox.Min.X, world.Y + collisionBox.boundingBox.Min.Y,
                world.X + collisionBox.boundingBox.Max.X, world.Y + collisionBox.boundingBox.Max.Y,
                type, shape, GetType());
        }

        public string formatVector2D(Vector2 input)
        {
            return "(X={0:f5} Y={1:f5})".f(input.X, input.Y);
        }

        public string formatVector3D(Vector3 input)
        {
            return "(X={0:f5} Y={1:f5})".f(input.X, input.Y);
        }
        #endregion

        #region IRegion luzace interface
        public RegionType type
        {
            get
            {
                return gameObject.type;
            }
            set
            {
            }
        }
        #endregion

        #region IMakeBounce
        /// <summary>
        /// Only stores the force request; it is cleared at the end of the next update.
        /// </summary>
        public void makeBounce()
        {
            requestedBounceForce = Configuration.PLAYER_HIT_FORCE;
        }

        public void makeBounce(float force)
        {
            requestedBounceForce = force;
        }
        #endregion

        #region IMakeDamage
        /// <summary>
        /// `noWallJump` is set even when the damage is ignored. Damage is ignored while dead,
        /// dying, protected, hidden, after level completion, or on a boss level with movement
        /// disabled. Only the first hit of a frame is reported, only on story levels, and reporting
        /// errors are swallowed. Every accepted call makes a carried item explode.
        /// </summary>
        public void makeDamage(object source)
        {
            noWallJump = true;

            if (dead || die || isProtected() || level.isCompleted())
                return;

            if (currentState is PlayerHide) return;

            if (level.isBossLevel() && DisableMovement)
                return;

            if (!requestedDamage)
            {
                if (TheGame.Get.ReportingEnabled)
                {
                    if (Level.Get.isStoryLevel())
                    {
                        try
                        {
                            string sourceName = "RegionDamage";
                                        

                            if (source != null)
                            {
                                sourceName = source.GetType().Name;
                            }

                            Reporting.Report(Level.Get.originalLevelName + " damage " + WorldCenter.toVector2().ToString() + " " + sourceName);
                        }
                        catch(Exception )
                        {

                        }
                    }
                }
            }

            requestedDamage = true;

            if (IsCarryingItem) carriedItem.explode();
        }

        public void makeDamage()
        {
            makeDamage(null);
        }
        #endregion

        #region IOnLadder
        public IRegion getLadderRegion()
        {
            return ladderRegion;
        }

        /// <summary>
        /// Ignored while dead or dying, so no ladder is set during death.
        /// </summary>
        public void onLadder(IRegion ladder)
        {
            if (dead || die)
            {
                return;
            }
            ladderRegion = ladder;
        }
        #endregion

        #region IOnSlope

        /// <summary>
        /// Runs only for polygon regions while the slippery flag is set. The first point with the
        /// smallest Y becomes Min and the next smallest Y among the other points becomes Max.
        /// Points (0,0),(100,50),(100,100),(0,100) give Min (0,0), Max (100,50) and direction about
        /// (0.894, 0.447). The polygon needs at least two points.
        /// </summary>
        public virtual void collisionWithRegion(IRegion region, Vector2 response)
        {
            if (region != null && isSlipperyArea && region is Region && region.shape == RegionShape.Poly)
            {
                Region slopeRegion = region as Region;

                Vector3 Max, Min;

                Vector3[] points = slopeRegion.collisionBox.points;

                Min = points[0];

                for (int i = 1; i < points.Length; i++)
                {
                    if (points[i].Y < Min.Y)
                    {
                        Min = points[i];
                    }
                }

                Max = points[0] != Min ? points[0] : points[1];

                for (int i = 1; i < points.Length; i++)
                {
                    if (points[i].Y < Max.Y && points[i] != Min)
                    {
                        Max = points[i];
                    }
                }

                slipperySlopeDirection = (Max - Min).NormalizedSafeCopy().toVector2();
            }
        }

        #endregion

        #region IOnPlatform

        /// <summary>
        /// Last platform reported in the frame wins; cleared at the end of each update.
        /// </summary>
        public void onPlatform(IMovingPlatform platform)
        {
            movingPlatform = platform;
        }

        #endregion

        public bool isBouncing()
        {
            return currentState is PlayerBounce;
        }

        /// <summary>
        /// Only these two model names get the glove states in `LoadContentLayer`.
        /// </summary>
        public bool GotGlove()
        {
            return GameObjectName.Equals("Player_03") || GameObjectName.Equals("Player_04");
        }

        #region ActionButtonMarker

        /// <summary>
        /// Ignored under immortality, in the dead state, or while `ignoreWaterTime` is positive.
        /// World 3 and world 2 stop the player in place, while other worlds let it sink at 270 with
        /// gravity off. The splash is placed 25 units below the collision centre.
        /// </summary>
        public void EnterWater()
        {
            if ( Configuration.Immortality)
            {
                return;
            }

            if (currentState != deadState && ignoreWaterTime <= 0)
            {

                deadState.Drown = true;
                deadState.execute(getPlayerState());
                
                if (level.WorldNumber == 3)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("acidIn", world + collisionBox.center + new Vector3(0, 25, 0));
                    velocity = new Vector2(0, 0);
                    gravityOn = false;
                    Level.Get.playSound("W3_Acid_In", WorldCenter);
                }
                else if (level.WorldNumber == 2)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("lavaIn", world + collisionBox.center + new Vector3(0, 25, 0));
                    velocity = new Vector2(0, 0);
                    gravityOn = false;
                    Level.Get.playSound("Lawa_In", WorldCenter);
                }
                else
                {
                    TheGame.Get.ParticleManager.TriggerParticle("waterIn", world + collisionBox.center + new Vector3(0, 25, 0));
                    Level.Get.playSound("Water_Out", WorldCenter);
                    velocity = new Vector2(0, 270);
                    gravityOn = false;
                }
                
            }
        }

        public void OnLand()
        {
            NeedsToReleaseUpDownAfterLanding = true;

            TheGame.Get.ParticleManager.TriggerPlayerLandParticle();
            level.playSound("Player_Land1", world);
        }
        #endregion

        #region Punch

        /// <summary>
        /// Needs `punchState`, which exists only for glove models.
        /// </summary>
        public void Punch()
        {
            punchFinished = false;
            punchState.execute(currentState.state);
        }
        #endregion

        #region Hook

        /// <summary>
        /// The hook target is stored even if no grab happens. A grab needs an airborne state plus
        /// either falling within the band from 50 above to 14 below the hook, rising while more
        /// than 14 below it, or, for down hooks, rising while more than 20 above it. For a hook at
        /// Y 200, falling at 180 grabs.
        /// </summary>
        public void GrabHook(Vector3 hookWorld, Direction hookDirection, MachineHang hang)
        {
            playerHook.hookWorld = hookWorld;
            if (currentState == fallState || currentState == playerWall || currentState == jumpState || currentState == turnAirState)
            {
                if ((velocity.Y > 0 && world.Y < hookWorld.Y + 14 && world.Y > hookWorld.Y - 14 - 36) ||
                    (velocity.Y < 0 && world.Y > hookWorld.Y + 14) || (hookDirection == Direction.Down && velocity.Y < 0 && world.Y > hookWorld.Y - 14 - 6))
                {
                    // A different hook can be grabbed at any time; the same hook only after the
                    // cooldown.
                    if (hookCooldown <= 0 || hang != playerHook.lastHook)
                    {
                        playerHook.hookDirection = hookDirection;
                        playerHook.execute(currentState.state);
                        playerHook.lastHook = hang;
                    }
                }
            }
        }
        #endregion

        #region Crushed

        public bool isCrushedWall { get; private set; }

        /// <summary>
        /// Wall crushing wins when both flags are set, and collision is switched off so the body is
        /// no longer pushed. The flags stay set until `initSpawn`; the dying checks stop the dead
        /// state from restarting.
        /// </summary>
        public void CheckIfIsCrushed()
        {
            if (Configuration.Immortality)
            {
                return;
            }
            bool obslugaSmierci = (isCrushedWall || isCrushed) && !(level.player.die) && !(level.player.dead);
            if (obslugaSmierci)
            {
                CollisionEnabled = false;

                if (isCrushedWall)
                {
                    level.player.deadState.CrushedWall = true;
                }
                else
                {
                    level.player.deadState.Crushed = true;
                }
                level.player.deadState.execute(level.player.getPlayerState());
            }
        }
        #endregion

        #region Tutorial

        public bool CanReadTutorial()
        {
            return !level.actionButtonMarker.Visible && !IsCarryingItem;
        }

        #endregion

        #region Hide

        public void targetingRegion(bool isOn)
        {
            isTargetted = isOn;
        }

        /// <summary>
        /// After level completion nothing happens; otherwise the action marker appears 43 units
        /// left of and 210 above the region centre.
        /// </summary>
        public void regionHide(Region region)
        {
            if (!level.isCompleted())
            {
                isRegionHide = region;

                level.actionButtonMarker.markerActive = true;
                level.actionButtonMarker.show(region.world + region.collisionBox.center + new Vector3(-43.0f, -210, 0));
            }
        }

        /// <summary>
        /// Counterpart of `DrawLayer` for the hide state, called separately so a hidden player is
        /// drawn at a different point in the frame.
        /// </summary>
        public void EarlyDraw()
        {
            if (currentState is PlayerHide)
            {
                InnerDraw();
            }
        }

        #endregion

        #region Gas
        /// <summary>
        /// Stays in effect until called again with `isOn` false; `UpdateLayer` does not clear it.
        /// </summary>
        public void regionGas(bool isOn, float speed)
        {
            isGas = isOn;
            gasSpeed = speed;
        }
        #endregion

        #region Force

        public void regionForce(Vector2 force)
        {
            regionForceValue = force;
        }

        #endregion

        /// <summary>
        /// Shares `ignoreWaterTime` with `EnterWater`, so the same grace period blocks both deaths.
        /// </summary>
        public void enterElectricity(Region region)
        {
            if (Configuration.Immortality)
            {
                return;
            }
            if (currentState != deadState && ignoreWaterTime <= 0)
            {
                deadState.Shocked = true;
                deadState.execute(getPlayerState());
                velocity = new Vector2(0, 0);
                gravityOn = false;
            }
        }

        public bool IsHidden()
        {
            return currentState is PlayerHide;
        }

        public Vector3 WorldCenter { get { return world + collisionBox.center; } }

        /// <summary>
        /// Score step between extra-life checks in `UpdateLayer`.
        /// </summary>
        public const int NumScoreForExtraLife = 2000;
    }
}
