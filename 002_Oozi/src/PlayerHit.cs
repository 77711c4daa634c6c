/*
 * Implements the player's hit state. On entry it picks a transition animation from the interrupted
 * state, applies damage and feedback through HitPlayer, and stops horizontal and jump motion while
 * starting a bounce. HitPlayer is public and static and can be called without this state.
 * UpdateState does nothing while a transition animation plays, and once the hit animation itself
 * ends it hands the player to the fall state.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class PlayerHit : PlayerBasicStates
    {
        /// <summary>
        /// Same object as stateAnimation; UpdateState acts only while this one is playing.
        /// </summary>
        private AnimationDefinition hit;
        private AnimationDefinition crouch;
        private AnimationDefinition fall;
        private AnimationDefinition idle;
        private AnimationDefinition jump;
        private AnimationDefinition lookUp;
        private AnimationDefinition run;
        private AnimationDefinition slide;
        private AnimationDefinition stomp;
        private AnimationDefinition climbDown;
        private AnimationDefinition climbIdle;
        private AnimationDefinition climbJump;
        private AnimationDefinition climbUp;
        private AnimationDefinition punch;
        private AnimationDefinition wall;
        private AnimationDefinition wallDown;
        private AnimationDefinition hook;
        private AnimationDefinition hookUp;

        private AnimationDefinition takeIdleToHit;
        private AnimationDefinition takeMoveToHit;
        private AnimationDefinition TakeFallToHit;
        private AnimationDefinition ThrowDirIdleToHit;
        private AnimationDefinition ThrowUpIdleToHit;

        public PlayerHit(Player player) : base(player, PlayerState.Hit) { }

        protected override void LoadContentForState()
        {
            hit = stateAnimation;

            // Transition animations keyed by the state the hit interrupts; initialize picks one of
            // them.
            crouch = loadPreviouseAnimation(PlayerState.Crouch);
            fall = loadPreviouseAnimation(PlayerState.Fall);
            idle = loadPreviouseAnimation(PlayerState.Idle);
            jump = loadPreviouseAnimation(PlayerState.Jump);
            lookUp = loadPreviouseAnimation(PlayerState.LookUp);
            run = loadPreviouseAnimation(PlayerState.Run);
            slide = loadPreviouseAnimation(PlayerState.Slide);
            stomp = loadPreviouseAnimation(PlayerState.Stomp);
            climbDown = loadPreviouseAnimation(PlayerState.ClimbDown);
            climbIdle = loadPreviouseAnimation(PlayerState.ClimbIdle);
            climbJump = loadPreviouseAnimation(PlayerState.ClimbJump);
            climbUp = loadPreviouseAnimation(PlayerState.ClimbUp);

            // Loaded only when the player has the glove; without it these fields remain null.
            if (player.GotGlove())
            {
                punch = loadPreviouseAnimation(PlayerState.Punch);
                wall = loadPreviouseAnimation(PlayerState.Wall);
                wallDown = player.loadAnimation("WallDown_To_Hit");
                hook = loadPreviouseAnimation(PlayerState.Hook);
                hookUp = player.loadAnimation("HookUp_To_Hit");

                takeIdleToHit = player.loadAnimation("TakeIdle_To_Hit");
                takeMoveToHit = player.loadAnimation("TakeMove_To_Hit");
                TakeFallToHit = player.loadAnimation("TakeFall_To_Hit");
                ThrowDirIdleToHit = player.loadAnimation("ThrowDirIdle_To_Hit");
                ThrowUpIdleToHit = player.loadAnimation("ThrowUpIdle_To_Hit");
            }
        }

        /// <summary>
        /// The carried item, the wall-down flag, an upward hook and the throw direction choose
        /// dedicated variants; any unlisted state plays the hit animation itself with dontRepeat
        /// set.
        /// </summary>
        protected override void initialize(PlayerState previouseState)
        {
            switch (previouseState)
            {
                case PlayerState.Crouch:
                    animation = crouch;
                    break;
                case PlayerState.Fall:
                    if (player.IsCarryingItem)
                        animation = TakeFallToHit;
                    else
                        animation = fall;
                    break;
                case PlayerState.Idle:
                    if (player.IsCarryingItem)
                        animation = takeIdleToHit;
                    else
                        animation = idle;
                    break;
                case PlayerState.Jump:
                    animation = jump;
                    break;
                case PlayerState.LookUp:
                    animation = lookUp;
                    break;
                case PlayerState.Run:
                    if (player.IsCarryingItem)
                        animation = takeMoveToHit;
                    else
                        animation = run;
                    break;
                case PlayerState.Slide:
                    animation = slide;
                    break;
                case PlayerState.Stomp:
                    animation = stomp;
                    break;
                case PlayerState.ClimbDown:
                    animation = climbDown;
                    break;
                case PlayerState.ClimbIdle:
                    animation = climbIdle;
                    break;
                case PlayerState.ClimbJump:
                    animation = climbJump;
                    break;
                case PlayerState.ClimbUp:
                    animation = climbUp;
                    break;
                case PlayerState.Punch:
                    animation = punch;
                    break;
                case PlayerState.Wall:
                    if (player.playerWall.isWallDown)
                        animation = wallDown;
                    else
                        animation = wall;
                    break;
                case PlayerState.Hook:
                    if(player.playerHook.hookDirection == Direction.Up)
                        animation = hookUp;
                    else
                        animation = hook;
                    break;
                case PlayerState.Throw:
                    // A Down throw direction selects the ThrowUp transition, and every other
                    // direction selects the directional one.
                    if (player.playerThrow.ThrowDirection == Direction.Down)
                        animation = ThrowUpIdleToHit;
                    else
                        animation = ThrowDirIdleToHit;
                    break;
                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }

            // Damage and feedback are applied first; the motion changes follow.
            HitPlayer(player);

            // Cancels jump and gravity forces, marks the double jump as already made, keeps only
            // the vertical velocity and starts a bounce of PLAYER_HIT_FORCE.
            player.forceJump = 0;
            player.forceGravity = 0;
            player.madeDoubleJump = true;
            player.velocity = new Vector2(0, player.velocity.Y);
            player.forceJump = 0;
            player.forceBounce = Configuration.PLAYER_HIT_FORCE;
        }

        /// <summary>
        /// Each hit costs 10 health and one health unit on the level unless
        /// Configuration.Immortality is set; protection time, vibration, particle and sound happen
        /// either way.
        /// </summary>
        public static void HitPlayer(Player player)
        {
            if (!Configuration.Immortality)
            {
                player.health -= 10;
                player.level.removeHealthUnit();
            }

            // Protection time is restarted on every hit, even when immortality skips the damage.
            player.protectionTime = Configuration.PLAYER_HIT_PROTECTION_TIME;

            InputModule.Get.MainController.SetVibration(1.0f);


            TheGame.Get.ParticleManager.TriggerPlayerParticle("playerHit", Vector2.Zero);

            // The remainder of a random draw modulo 8 picks one of the eight hit sounds, one per
            // case.
            switch (CommonTools.Random.Next() % 8)
            {
                case 0: player.level.playSound("1a", player.world); break;
                case 1: player.level.playSound("1b", player.world); break;
                case 2: player.level.playSound("1c", player.world); break;
                case 3: player.level.playSound("1d", player.world); break;
                case 4: player.level.playSound("1e", player.world); break;
                case 5: player.level.playSound("1f", player.world); break;
                case 6: player.level.playSound("1g", player.world); break;
                case 7: player.level.playSound("1h", player.world); break;
            }
        }

        protected override void UpdateState(float timeUnit)
        {
            // Transition animations are left to play; the switch happens only after the main hit
            // animation ends.
            if (animation == stateAnimation)
            {
                if (isAnimationEnd())
                {
                    // A small gravity force is restored and jump force cleared before falling,
                    // with Hit passed as the previous state.
                    player.forceGravity = 0.1f;
                    player.forceJump = 0;

                    player.fallState.execute(this.state);
                }
            }
        }
    }
}
