/*
 * Implements the player's standing state. On entry it picks a transition animation from the
 * previous state and handles landing side effects such as a stomp region or keeping speed on ice.
 * Each update emits run particles and a slide sound while the player still moves and routes throw
 * input while an item is carried. Otherwise it checks transitions in a fixed priority order: hit,
 * hide, turn, fall, jump, look up, crouch, run. When none applies it handles ground movement and,
 * after five lengths of the current animation, starts a random boredom animation. InitializeTake
 * starts the pick-up animation and stores the carried item.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class PlayerIdle : PlayerBasicStates
    {
        /// <summary>
        /// Count of boredom animations, loaded as Borring_01 up to Borring_03.
        /// </summary>
        private const int borringSize = 3;

        private AnimationDefinition idle;
        private AnimationDefinition crouch;
        private AnimationDefinition lookUp;
        private AnimationDefinition fall;
        private AnimationDefinition jump;
        private AnimationDefinition run;
        private AnimationDefinition turn;
        private AnimationDefinition stomp;
        private AnimationDefinition slide;
        private AnimationDefinition punch;
        private AnimationDefinition wall;
        private AnimationDefinition wallDown;
        private AnimationDefinition slideHit;
        private AnimationDefinition takeIdle;
        private AnimationDefinition idleToTakeIdle;
        private AnimationDefinition throwDirToTakeIdle;
        private AnimationDefinition throwUpToTakeIdle;
        private AnimationDefinition takeFallToTakeIdle;
        private AnimationDefinition hide;
        private AnimationDefinition[] borring;

        private bool isBorring = false;
        /// <summary>
        /// Holds back a jump carried over from the previous state until jump is released or
        /// pressingJumpTimeout is positive.
        /// </summary>
        private bool allowJump;

        public PlayerIdle(Player player) : base(player, PlayerState.Idle) { }

        protected override void LoadContentForState()
        {
            idle = stateAnimation;

            crouch = loadPreviouseAnimation(PlayerState.Crouch);
            lookUp = loadPreviouseAnimation(PlayerState.LookUp);
            fall = loadPreviouseAnimation(PlayerState.Fall);
            jump = loadPreviouseAnimation(PlayerState.Jump);
            run = loadPreviouseAnimation(PlayerState.Run);
            turn = loadPreviouseAnimation(PlayerState.Turn);
            stomp = loadPreviouseAnimation(PlayerState.Stomp);
            slide = loadPreviouseAnimation(PlayerState.Slide);

            if (player.GotGlove())
            {
                slideHit = player.loadAnimation("SlideHit_To_Idle");
                punch = loadPreviouseAnimation(PlayerState.Punch);
                wall = loadPreviouseAnimation(PlayerState.Wall);
                wallDown = player.loadAnimation("WallDown_To_Idle");

                idleToTakeIdle = player.loadAnimation("Idle_To_TakeIdle");
                takeIdle = player.loadAnimation("TakeIdle");
                throwUpToTakeIdle = player.loadAnimation("ThrowUpIdle_To_TakeIdle");
                throwDirToTakeIdle = player.loadAnimation("ThrowDirIdle_To_TakeIdle");
                takeFallToTakeIdle = player.loadAnimation("TakeFall_To_TakeIdle");

                hide = loadPreviouseAnimation(PlayerState.Hide);
            }

            borring = new AnimationDefinition[borringSize];
            for(int i=0; i<borringSize; i++)
            {
                // The D2 format pads the number, so i = 0 loads "Borring_01".
                borring[i] = player.loadAnimation(String.Format("Borring_{0:D2}",i+1));
            }
        }

        protected override void initialize(PlayerState previouseState)
        {
            allowJump = false; // wait for unpress

            switch (previouseState)
            {
                case PlayerState.Crouch:
                    animation = crouch;
                    break;
                case PlayerState.LookUp:
                    animation = lookUp;
                    break;
                // Landing on a slippery area keeps at least 100 of horizontal speed in the facing
                // direction, e.g. a landing at 40 becomes 100 times the direction factor.
                case PlayerState.Fall:
                    // ice physic
                    if (player.isSlipperyArea && Math.Abs(player.velocity.X) < 100)
                        player.velocity = new Vector2(player.getDirectionFactor() * 100, player.velocity.Y);

                    if (player.IsCarryingItem)
                        animation = takeFallToTakeIdle;   
                    else
                        animation = fall;

                    break;
                case PlayerState.Jump:
                    animation = jump;
                    break;
                case PlayerState.Run:
                    // While carrying, running into idle goes straight to the carry idle with no
                    // transition.
                    if (player.IsCarryingItem)
                        animation = takeIdle;
                    else
                        animation = run;
                                    
                    break;
                // A stomp landing triggers the region stored at stomp time, if there is one, and
                // sets groundStompTime to 0.1.
                case PlayerState.Stomp:
                    animation = stomp;
                    if (player.stompRegion != null)
                        player.level.handleRegion(player.stompRegion);
                    player.groundStompTime = 0.1f;
                    break;
                case PlayerState.Slide:
                    animation = slide;
                    break;
                case PlayerState.Punch:
                    animation = stateAnimation;
                    break;
                case PlayerState.Wall:

                    if (player.playerWall.isWallDown)
                        animation = wallDown;
                    else
                        animation = wall;
                    break;
                case PlayerState.SlideLow:
                    animation = slideHit;
                    break;
                // A throw that still leaves an item carried returns through a throw-to-carry
                // transition, with Down selecting the ThrowUp variant; with nothing carried the
                // plain idle plays.
                case PlayerState.Throw:
                    if (player.IsCarryingItem)
                    {
                        if (player.playerThrow.ThrowDirection == Direction.Down)
                            animation = throwUpToTakeIdle;
                        else
                            animation = throwDirToTakeIdle;
                    }
                    else
                        animation = stateAnimation;

                    break;

                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }
        }

        protected override void UpdateState(float timeUnit)
        {
            // particle for that one idle animation - whem moving, for same reason particles are defined here
            if (Math.Abs(player.velocity.X) > 50)
            {
                TheGame.Get.ParticleManager.TriggerPlayerRunParticle();
            }

            // On slippery ground above 20 of horizontal speed, the slide sound keeps playing
            // through playContinuousSound each frame.
            if (player.isSlipperyArea && Math.Abs(player.velocity.X) > 20)
            {
                player.level.playContinuousSound("Liana_Down", player.world);
            }


            // While carrying, the plain idle is replaced by the carry idle, and throw input is
            // read only once the carry idle plays, so transition animations finish first.
            if (player.IsCarryingItem)
            {
                if (animation == stateAnimation)
                    animation = takeIdle;

                if (animation == takeIdle)
                {
                    Vector2 move = IndieEngine.InputModule.Get.MainController.getVector2(Controller.MOVE_STICK);
                    // Operator precedence groups this as (stick up and mouse not held) or a new
                    // mouse click; either one throws upward unless movement is disabled.
                    if (move.Y < -0.5f && !InputModule.Get.MouseControl.IsDown || InputModule.Get.MouseControl.IsNewClick())
                    {
                        if (!player.DisableMovement)
                        {
                            player.playerThrow.ThrowDirection = Direction.Up;
                            player.playerThrow.execute(this.state);
                            return;
                        }
                    }

                    // With an item, jump throws instead of jumping: a stick past 0.5 right, left
                    // or down picks that direction, and otherwise the current facing is used. Each
                    // branch returns, so no other transition runs this frame.
                    if (InputModule.Get.MainController.getBool(Controller.KEY_JUMP, true) && !player.DisableMovement)
                    {
                        if (move.X > 0.5f)
                        {
                            player.playerThrow.ThrowDirection = Direction.Right;
                            player.playerThrow.execute(this.state);
                            return;
                        }
                        else if(move.X < -0.5f)
                        {
                            player.playerThrow.ThrowDirection = Direction.Left;
                            player.playerThrow.execute(this.state);
                            return;
                        }
                        else if (move.Y > 0.5f)
                        {
                            player.playerThrow.ThrowDirection = Direction.Down;
                            player.playerThrow.execute(this.state);
                            return;
                        }
                        else
                        {
                            player.playerThrow.ThrowDirection = player.direction;
                            player.playerThrow.execute(this.state);
                            return;
                        }
                    }
                    else if (move.Y < -0.5f && !InputModule.Get.MouseControl.IsDown && !player.DisableMovement)
                    {
                        player.playerThrow.ThrowDirection = Direction.Up;
                        player.playerThrow.execute(this.state);
                        player.level.playSound("Player_Land3", player.world);
                        return;
                    }
                }
            }

            // Re-enables jumping once jump is released or the press timeout is still running.
            if ((!isJump() || player.pressingJumpTimeout > 0.0f))
            {
                allowJump = true;
            }
           
            // Only one transition runs per frame and earlier checks win, so a hit overrides any
            // input.
            if (isHit())
            {
                player.hitState.execute(this.state);
            }
            else if (player.isRegionHide != null && InputModule.Get.MainController.getBool(Controller.KEY_JUMP, true) && !player.DisableMovement)
            {
                player.playerHide.execute(this.state);
            }
            else if (isTurn())
            {
                player.turnState.execute(this.state);
            }
            else if (isFall())
            {
                player.fallState.execute(this.state);
            }
            else if (isJump() && allowJump)
            {
                player.jumpState.execute(this.state);
            }
            else if (isLookUp() && player.velocity.X == 0.0f)
            {
                player.lookUpState.execute(this.state);
            }
            else if (isCrouch() && ((player.velocity.X == 0.0f) || player.isSlipperyArea))
            {
                player.crouchState.execute(this.state);
            }
            else if (isRun())
            {
                player.runState.execute(this.state);
            }
            else
            {
                player.handleGroundMoving();

                // e.g. with an animation 2 long, a boredom animation starts once animationTime
                // exceeds 10; dontRepeat is cleared and the timer restarts.
                if (animationTime > 5 * animation.totalAnimationTime)
                {
                    animation = borring[Utils.getRandomInt(borringSize)];
                    animationTime = 0;
                    dontRepeat = false;
                }
            }
        }

        /// <summary>
        /// Plays the pick-up transition from its start and stores the item as the carried item.
        /// </summary>
        public void InitializeTake(MachineCarriedItem bomb)
        {
            animation = idleToTakeIdle;
            animationTime = 0;
            dontRepeat = false;
            player.carriedItem = bomb;
        }
    }
}
