/*
 * Throw state for a carried item. On entry it plays a transition into aiming up or sideways, or
 * into putting the item down when no direction is given. While the special action stays held,
 * movement input switches between side and up aim and turns the player round through chains of
 * transition animations, each leading to the next when it ends. Releasing the button plays a
 * release animation; 0.3 seconds into it the item gets a position and velocity and is let go, and
 * when the animation ends the player returns to idle. ThrowDirection must be set before the state
 * runs, because initialize reads it.
 */
using IndieEngine;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class PlayerThrow : Oozi.PlayerBasicStates
    {
        private AnimationDefinition throwDirIdle;
        private AnimationDefinition throwUpIdle;
        private AnimationDefinition takeIdleToThrowDirIdle;
        private AnimationDefinition takeIdleToThrowUpIdle;
        private AnimationDefinition throwUpToIdle;
        private AnimationDefinition throwDirToIdle;
        private AnimationDefinition takeIdleToIdle;
        private AnimationDefinition throwDirIdleToTakeIdle;
        private AnimationDefinition throwUpIdleToTakeIdle;
        private AnimationDefinition turnTakeToTakeIdle;
        private AnimationDefinition turnTakeToThrowDirIdle;
        private AnimationDefinition throwDirIdleToThrowUpIdle;
        private AnimationDefinition throwDirIdleToTurnTake;
        private AnimationDefinition throwUpIdleToThrowDirIdle;
        private AnimationDefinition throwUpIdleToTurnTake;
        private AnimationDefinition turnTake;
        public Direction ThrowDirection { get; set; }

        /// <summary>
        /// False while aiming. It becomes true once the release animation runs, after which only
        /// letting go and the return to idle are handled.
        /// </summary>
        public bool throwInitialized;

        public PlayerThrow(Player player)
            : base(player, Oozi.PlayerState.Throw)
        {
        }

        protected override void LoadContentForState()
        {
            throwDirIdle = player.loadAnimation("ThrowDirIdle");
            takeIdleToThrowDirIdle = player.loadAnimation("TakeIdle_To_ThrowDirIdle");
            throwUpIdle = player.loadAnimation("ThrowUpIdle");
            takeIdleToThrowUpIdle = player.loadAnimation("TakeIdle_To_ThrowUpIdle");
            throwDirToIdle = player.loadAnimation("ThrowDirIdle_To_Idle");
            throwDirIdleToTakeIdle = player.loadAnimation("ThrowDirIdle_To_TakeIdle");
            throwUpIdleToTakeIdle = player.loadAnimation("ThrowUpIdle_To_TakeIdle");
            throwUpToIdle = player.loadAnimation("ThrowUpIdle_To_Idle");
            takeIdleToIdle = player.loadAnimation("TakeIdle_To_Idle");
            turnTakeToTakeIdle = player.loadAnimation("TurnTake_To_TakeIdle");
            turnTakeToThrowDirIdle = player.loadAnimation("TurnTake_To_ThrowDirIdle");
            throwDirIdleToThrowUpIdle = player.loadAnimation("ThrowDirIdle_To_ThrowUpIdle");
            throwDirIdleToTurnTake = player.loadAnimation("ThrowDirIdle_To_TurnTake");
            throwUpIdleToThrowDirIdle = player.loadAnimation("ThrowUpIdle_To_ThrowDirIdle");
            throwUpIdleToTurnTake = player.loadAnimation("ThrowUpIdle_To_TurnTake");
            turnTake = player.loadAnimation("turnTake");
        }

        /// <summary>
        /// Up and sideways entries end in a looping aim animation. Direction.None skips aiming and
        /// goes straight to the release phase, which puts the item down in place.
        /// </summary>
        protected override void initialize(Oozi.PlayerState previouseState)
        {
            throwInitialized = false;

            // Set up entry animation
            if (ThrowDirection == Direction.Up)
            {
                stateAnimation = throwUpIdle;
                animation = takeIdleToThrowUpIdle;
                dontRepeat = false;
            }
            else if (ThrowDirection == Direction.None)
            {
                animation = takeIdleToIdle;
                throwInitialized = true;
                dontRepeat = true;
            }
            else
            {
                // A sideways throw also turns the player to face that way.
                player.direction = ThrowDirection;
                stateAnimation = throwDirIdle;
                animation = takeIdleToThrowDirIdle;
                dontRepeat = false;
            }
            // Movement stops on entry, and the mouse control's offsets are reset.
            player.velocity = new Vector2(0, 0);
            InputModule.Get.MouseControl.ResetOffsets();
        }

        protected override void UpdateState(float timeUnit)
        {
            if (isHit())
            {
                player.hitState.execute(this.state);
            }

            // While the player returns to the carry pose, nothing else runs this update. When that
            // animation ends, holding up starts the up aim; otherwise the player goes idle.
            if (animation == throwDirIdleToTakeIdle || animation == throwUpIdleToTakeIdle)
            {
                if (isAnimationEnd())
                {
                    if (player.RawInputMoveUp)
                    {
                        ThrowDirection = Direction.Up;
                        animation = takeIdleToThrowUpIdle;
                        animationTime = 0f;
                    }
                    else
                    {
                        player.idleState.execute(this.state);
                    }
                }
                return;
            }
            else if (animation == takeIdleToThrowUpIdle && isAnimationEnd())
            {
                // The transition into up aim ends in the looping up-aim animation.
                animationTime = 0f;
                animation = throwUpIdle;
            }

            // A turn runs as three animations in a row: out of the current aim into the turn, the
            // turn itself, then into side aim.
            if (animation == throwDirIdleToTurnTake || animation == throwUpIdleToTurnTake)
            {
                if (isAnimationEnd())
                {
                    animation = turnTake;
                    animationTime = 0f;
                }
            }
            
            if (animation == turnTake && isAnimationEnd())
            {
                animation = turnTakeToThrowDirIdle;
                animationTime = 0f;
                // The facing is flipped here, at the end of the turn animation itself.
                player.direction = (player.direction == Direction.Right ? Direction.Left : Direction.Right);
            }

            if (animation == turnTakeToThrowDirIdle && isAnimationEnd())
            {
                animation = throwDirIdle;
                animationTime = 0f;
            }
            // Switches between side aim and up aim settle into the matching looping aim when they
            // end.
            if (animation == throwDirIdleToThrowUpIdle && isAnimationEnd())
            {
                animation = throwUpIdle;
                animationTime = 0f;
            }
            if (animation == throwUpIdleToThrowDirIdle && isAnimationEnd())
            {
                animation = throwDirIdle;
                animationTime = 0f;
            }

            if (!throwInitialized)
            {
                // Aiming continues while ActionSpecial is held and movement is allowed. Letting go
                // starts the release.
                if (InputModule.Get.MainController.getBool(TheGame.ActionSpecial) && !player.DisableMovement)
                {
                    InputModule.Get.MainController.getVector2(TheGame.ActionMovement);
                    {
                        // Pressing down hands control to the idle state without letting go of the
                        // item.
                        if (player.RawInputMoveDown)
                        {
                            player.idleState.execute(this.state);
                        }

                        if (animation == throwDirIdle)
                            if ((player.RawInputMoveLeft && player.direction == Direction.Right) ||
                                (player.RawInputMoveRight && player.direction == Direction.Left))
                            {
                                // Obrat doleva/doprava - Turning player (Throw animation)
                                animation = throwDirIdleToTurnTake;
                                animationTime = 0f;
                                dontRepeat = true;
                                // ThrowDirection takes the opposite side as soon as the turn
                                // begins, while player.direction changes only when the turn
                                // animation ends.
                                ThrowDirection = (player.direction == Direction.Right ? Direction.Left : Direction.Right);
                            }
                        if ((player.RawInputMoveRight && player.direction == Direction.Right) ||
                            (player.RawInputMoveLeft && player.direction == Direction.Left))
                        {
                            // HODIT HORE DOLEVA/DOPRAVA

                            if (ThrowDirection == Direction.Up)
                            {
                                // Pressing toward the facing side while aiming up switches to side
                                // aim on that side.
                                animation = throwUpIdleToThrowDirIdle;
                                animationTime = 0f;
                                dontRepeat = true;
                                ThrowDirection = player.direction;
                            }
                        }
                        if ((player.RawInputMoveRight && player.direction == Direction.Left) ||
                            (player.RawInputMoveLeft && player.direction == Direction.Right))
                        {
                            // HODIT HORE TAM KAM SE HLEDI
                            if (ThrowDirection == Direction.Up)
                            {
                                // Pressing away from the facing side while aiming up turns the
                                // player round and aims sideways toward the new side.
                                animation = throwUpIdleToTurnTake;
                                animationTime = 0f;
                                dontRepeat = true;
                                ThrowDirection = (player.direction == Direction.Right ? Direction.Left : Direction.Right);
                            }
                        }
                    }

                    // Up while aiming sideways switches to up aim. This check runs after the
                    // sideways ones, so it wins when both are pressed in the same update.
                    if (player.RawInputMoveUp && ThrowDirection != Direction.Up)
                    {
                        animation = throwDirIdleToThrowUpIdle;
                        animationTime = 0f;
                        dontRepeat = true;
                        ThrowDirection = Direction.Up;
                    }
                }
                else
                {
                    // Letting go picks the release animation for the current aim, up or sideways,
                    // and starts it from zero.
                    throwInitialized = true;
                    if (ThrowDirection == Direction.Up)
                    {
                        animationTime = 0f;
                        animation = throwUpToIdle;
                        dontRepeat = true;
                    }
                    else
                    {
                        animation = throwDirToIdle;
                        animationTime = 0f;
                        dontRepeat = true;
                    }

                }
            }
            else
            {
                // The item is let go 0.3 seconds into the release animation; carriedItem is then
                // cleared, so this block runs once per throw.
                if (animationTime > 0.3f && player.carriedItem != null)
                {
                    player.carriedItem.dead = false;
                    SetThrowWorld();
                    if (ThrowDirection != Direction.None)
                    {
                        SetThrowVelocity();
                        player.carriedItem.stage = MachineCarriedItem.Stage.Thrown;
                    }
                    else
                    {
                        // With no direction, the item is placed with zero velocity.
                        player.carriedItem.velocity = new Vector2(0, 0);
                        player.carriedItem.stage = MachineCarriedItem.Stage.Thrown;
                    }
                    player.carriedItem = null;
                }
                if (isAnimationEnd())
                {
                    player.idleState.execute(this.state);
                }
            }
        }

        /// <summary>
        /// Places the item at the throw point reported by the player's animation, shifted 60 units
        /// left and 60 units up.
        /// </summary>
        public void SetThrowWorld()
        {
            player.carriedItem.world = player.bombWorldFromAnimation + new Vector3(-60, -60, 0);
        }

        /// <summary>
        /// Up throws go straight up at 1000. Side throws move 430 horizontally, signed by the
        /// player's direction factor, and 650 upward, using the same negative-Y-up sign as the up
        /// throw.
        /// </summary>
        public void SetThrowVelocity()
        {
            if (ThrowDirection == Direction.Up)
                player.carriedItem.velocity = new Vector2(0, -1000);
            else
                player.carriedItem.velocity = new Vector2(430 * player.getDirectionFactor(), -650);
        }
    }
}
