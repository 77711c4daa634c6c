/*
 * PlayerBasicStates is the base for one player state: it keeps the state's default animation, the
 * animation now playing, and timers. execute resets those timers and the player's movement flags,
 * runs the initialize hook, makes this state current and applies one Update(0). Update advances a
 * queued animation, the timers and any requested bounce, falls back once to the default animation
 * and then calls the UpdateState hook. The is* predicates read player input, the mouse and forces
 * so that subclasses can choose transitions. PlayerPressButton plays a press clip while easing the
 * player toward targetX, then a press-to-idle clip, then hands control to the idle state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class PlayerBasicStates
    {
        public PlayerState state;

        /// <summary>
        /// Default animation of the state; animation holds what is playing now and can differ
        /// during a transition.
        /// </summary>
        protected AnimationDefinition stateAnimation;
        public AnimationDefinition animation;
        /// <summary>
        /// Time since execute, checked by isReadyForDoubleJump and isReadyForStomp.
        /// </summary>
        protected float stateTime;
        public float animationTime;
        /// <summary>
        /// Once true, updateAnimation no longer falls back to stateAnimation.
        /// </summary>
        protected bool dontRepeat;

        /// <summary>
        /// Animation to switch to when the current one ends; cleared on switch and on execute.
        /// </summary>
        private AnimationDefinition nextAnimation;

        protected Player player;

        public PlayerBasicStates(Player player, PlayerState state)
        {
            this.player = player;
            this.state = state;

            // Called from the base constructor, so an override of LoadContentForState runs before
            // the derived constructor body.
            LoadContent();
        }

        protected void LoadContent()
        {
            stateAnimation = player.loadAnimation(this.state);
            animation = stateAnimation;
            LoadContentForState();
        }

        protected virtual void LoadContentForState()
        {
        }

        protected void PlayAnimation(AnimationDefinition animation,
        AnimationDefinition nextAnimation)
        {
            this.animation = animation;
            this.animationTime = 0;
            this.nextAnimation = nextAnimation;
        }

        public void Update(float timeUnit)
        {
            // The swap is checked before time advances. Example: with total time 1.0 and
            // animationTime 1.05, it switches and restarts at 0, then timeUnit is added.
            if (nextAnimation != null && isAnimationEnd())
            {
                animation = nextAnimation;
                animationTime = 0;
                nextAnimation = null;
            }
            animationTime += timeUnit;
            stateTime += timeUnit;

            // While requestedBounceForce is nonzero, every update clears the gravity and jump
            // forces and applies the bounce; nothing here clears the request.
            if (player.requestedBounceForce != 0)
            {
                player.forceGravity = 0;
                player.forceJump = 0;
                player.forceBounce = player.requestedBounceForce;
            }

            updateAnimation();
            UpdateState(timeUnit);
        }

        protected virtual void UpdateState(float timeUnit)
        {
        }

        protected bool isAnimationEnd()
        {
            // Strictly greater than the total time, so the last frame is held for one extra tick.
            return animationTime > animation.totalAnimationTime;
        }
        protected void updateAnimation()
        {
            // The first time the current animation ends, it reverts to stateAnimation a single
            // time. For example, a transition started by PlayAnimation gives way to the state's
            // own clip.
            if (!dontRepeat && isAnimationEnd())
            {
                animation = stateAnimation;
                animationTime = 0;
                dontRepeat = true;
            }
        }

        public PlayerBasicStates execute(PlayerState previouseState)
        {
            nextAnimation = null;

            stateTime = 0;
            animationTime = 0;
            // Cleared on every entry; subclasses that need no fallback set it again in initialize.
            dontRepeat = false;

            player.gravityOn = true;
            player.moveOn = true;
            player.DisableInput = false;
            player.DisableMovementLeftRight = false;
            initialize(previouseState);
            player.currentState = this; //this come after initialize because states inside intialize can call this method.
            // Applies the first frame right away without advancing any time.
            Update(0);
            return this;
        }

        protected virtual void initialize(PlayerState previouseState)
        {
        }

        protected AnimationDefinition loadNextAnimation(PlayerState nextState)
        {
            // Transition clips are keyed by a pair of states (from, to): this state to the next
            // one, or the previous one to this.
            return player.loadAnimation(this.state, nextState);
        }
        protected AnimationDefinition loadPreviouseAnimation(PlayerState previouseState)
        {
            return player.loadAnimation(previouseState, this.state);
        }

        public bool isHit()
        {
            return player.requestedDamage;
        }
        public bool isTurn()
        {
            // True when input points against the facing and the player is either nearly still (|X|
            // < 0.2) or on slippery ground still sliding toward the facing side. Example: facing
            // right, X = -0.5 on a slippery area, pressing left gives true.
            return (Math.Abs(player.translation.X) < 0.2f
                ||//while standing and slipping hard
                (player.isSlipperyArea && ((player.translation.X < 0 && player.isTurnedRight() && player.InputMoveLeft) || (player.translation.X > 0 && player.isTurnedLeft() && player.InputMoveRight)))
                    )
                &&
                    ((player.isTurnedRight() && player.InputMoveLeft)
                    || (player.isTurnedLeft() && player.InputMoveRight));

        }
        public bool isFall()
        {
            // Falling means airborne with gravity at least as strong as jump, or airborne with no
            // jump force and gravity above 2.
            return Math.Abs(player.forceGravity) >= Math.Abs(player.forceJump) && !player.isOnGround()
                || (player.forceJump == 0 && !player.isOnGround() && player.forceGravity > 2);
        }
        public bool isLookUp()
        {
            // Mouse look needs the middle button held, while isClimbUp below requires it released,
            // so that button separates looking from climbing; the same holds for crouch and climb
            // down.
            return (player.InputLookUp || InputModule.Get.MouseControl.IsUp && InputModule.Get.MouseControl.IsButtonMiddle) && !player.IsCarryingItem;
        }
        public bool isClimbUp()
        {
            return (player.InputLookUp || InputModule.Get.MouseControl.IsUp) && !player.IsCarryingItem && !InputModule.Get.MouseControl.IsButtonMiddle;
        }
        public bool isClimbDown()
        {
            return (player.InputLookDown || InputModule.Get.MouseControl.IsDown) && !player.IsCarryingItem && !InputModule.Get.MouseControl.IsButtonMiddle;
        }
        public bool isCrouch()
        {
            return (player.InputLookDown || InputModule.Get.MouseControl.IsDown && InputModule.Get.MouseControl.IsButtonMiddle) && !player.IsCarryingItem;
        }

        public bool isJump()
        {
            // Stays true while still rising from a jump, even after the jump input is released.
            return (player.InputJump || isJumping()) && !player.IsCarryingItem;
        }

        public bool isDoubleJump()
        {
            // Needs a first jump already made, no double jump yet, no bounce in progress, and
            // enough time spent in this state.
            return player.InputJump && isDoubleJumpEnabled()
                    && player.forceBounce == 0 //no bounce effects
                    && !player.madeDoubleJump && player.madeJump
                    && isReadyForDoubleJump();
        }

        private bool isDoubleJumpEnabled()
        {
            return !Configuration.PLAYER_DISABLE_DOUBLE_JUMP && !player.madeLadderJump;
        }

        public bool isReadyForDoubleJump()
        {
            return player.readyForDoubleJump && stateTime >= Configuration.PLAYER_DOUBLE_JUMP_AFTER_TIME;
        }

        public bool isJumping()
        {
            // Rising while the jump force is stronger than gravity.
            return Math.Abs(player.forceGravity) < Math.Abs(player.forceJump);
        }

        public bool isBouncing()
        {
            return 0 < Math.Abs(player.forceBounce);
        }


        public bool isRun()
        {
            return player.InputMoveLeft || player.InputMoveRight;
        }

        public bool isSlide()
        {
            return (player.translation.X > 0 && player.InputMoveLeft)
            || (player.translation.X < 0 && player.InputMoveRight);
        }

        public bool isDie()
        {
            return player.die;
        }

        public bool isStomp()
        {
            // The down key only counts when the mouse is not also pointing down; the right mouse
            // button always counts.
            return (player.InputMoveDown && !InputModule.Get.MouseControl.IsDown) || InputModule.Get.MouseControl.IsButtonRight;
        }

        public bool isReadyForStomp()
        {
            // Blocked for the first 0.2 time units of the state and while carrying an item.
            return stateTime > 0.2f && !Configuration.PLAYER_DISABLE_STOMP && player.carriedItem == null;
        }

        public bool isTurnAir()
        {
            return (player.isTurnedRight() && player.InputMoveLeft)
            || (player.isTurnedLeft() && player.InputMoveRight);
        }

        public bool isOnLedder()
        {
            return player.isOnLedder() && !player.isLaddeDisabled();
        }

        public bool isClimbJump()
        {
            return player.InputMoveLeft || player.InputMoveRight;
        }
    }

    public class PlayerPressButton : PlayerBasicStates
    {
        AnimationDefinition buttonPress;
        AnimationDefinition buttonPressToIdle;
        /// <summary>
        /// Horizontal position the player eases toward while pressing; set by the caller before
        /// execute.
        /// </summary>
        public float targetX;
        float timeToTeleportOut;

        public PlayerPressButton(Player player)
            : base(player, PlayerState.ButtonPress)
        {
        }

        protected override void LoadContentForState()
        {
            buttonPress = player.loadAnimation("ButtonPress");
            // Neither clip loops, so isAnimationEnd can become true and move the sequence on.
            buttonPress.isLooped = false;
            buttonPressToIdle = player.loadAnimation("ButtonPress_To_Idle");
            buttonPressToIdle.isLooped = false;
            stateAnimation = buttonPress;
            dontRepeat = true;
        }

        protected override void initialize(PlayerState previouseState)
        {
            animation = buttonPress;
            // Set again because execute clears dontRepeat just before calling initialize; without
            // this, updateAnimation would restart buttonPress when it ends.
            dontRepeat = true;
        }

        protected override void UpdateState(float timeUnit)
        {
            if (animation == buttonPress && animationTime < 1)
            {
                // Moves 10% of the remaining distance each update during the first time unit.
                // Example: from x = 0 toward 10, it goes 1, then 1.9, then 2.71.
                player.world = new Vector3(MathHelper.Lerp(player.world.X, targetX, 0.1f), player.world.Y, player.world.Z);
            }
            if (animation == buttonPress && isAnimationEnd())
            {
                animation = buttonPressToIdle;
                animationTime = 0;
            }

            if (animation == buttonPressToIdle && isAnimationEnd())
            {
                // Hands control to the idle state first and then re-enables movement.
                player.idleState.execute(this.state);
                player.DisableMovement = false;
            }
        }
    }
}
