/*
 * Defines the player state for sliding low at a fixed 400 units in the facing direction, with
 * collision off and height locked to the Y on entry. A hit switches to a transition animation that
 * then leads into slideHit. Leaving the crouch-slide area turns collision back on and moves to run
 * if the state animation is still playing, or to idle otherwise. Each update plays the slide sound
 * and fires a particle in front of the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    public class PlayerSlideLow : PlayerBasicStates
    {
        //Animations
        private AnimationDefinition run, slideHit, slideLowToSlideHit, slideHitToIdle;
        private float initialY; 
        public PlayerSlideLow(Player player)
            : base(player, PlayerState.SlideLow)
        {
        }        
        protected override void LoadContentForState()
        {
            run = loadPreviouseAnimation(PlayerState.Run);
            slideHit = player.loadAnimation("slideHit");
            slideHitToIdle = player.loadAnimation("slideHit_To_Idle");
            slideLowToSlideHit = player.loadAnimation("SlideLow_To_slideHit");
        }
        protected override void initialize(PlayerState previouseState)
        {  
            // Horizontal movement input is disabled below, so this velocity is the only thing
            // moving the player.
            player.velocity = new Vector2(player.getDirectionFactor() * 400f, 0);
            player.CollisionEnabled = false;
            initialY = player.world.Y;
            switch (previouseState)
            {
                // Coming from Run uses the animation loaded for Run; any other entry uses this
                // state's own animation without repeat.
                case PlayerState.Run: animation = run; break;
                default:
                    animation = this.stateAnimation;
                    dontRepeat = true;
                    break;
            }            
            player.DisableMovementLeftRight = true;
        }
        protected override void UpdateState(float timeUnit) 
        {
            // The height is reset every update, so the slide never drifts up or down.
            player.world = new Vector3(player.world.X, initialY, player.world.Z); // posicion inicial          
            player.level.playContinuousSound("Player_SlideLow", player.WorldCenter);
            // Each hit restarts the transition animation from time 0 and calls PlayerHit.HitPlayer
            // again.
            if (isHit())
            {
                animation = slideLowToSlideHit;
                animationTime = 0;
                PlayerHit.HitPlayer(player);
                dontRepeat = true;
            }            
            if (!player.isCrouchSlideArea)
            {
                player.CollisionEnabled = true;
                // Entering from Run or being hit replaces stateAnimation, so either case leads to
                // idle rather than run.
                if (animation == stateAnimation)
                {
                    player.runState.execute(state);
                }
                else
                {
                    player.idleState.execute(state);
                }
            }
            if (animation == slideLowToSlideHit)
            {
                // Once the transition ends, slideHit takes over.
                if (isAnimationEnd())
                {
                    animation = slideHit;
                }
            }

            // The particle sits 45 units ahead in the facing direction and 37 units off in Y from
            // the player's center.
            TheGame.Get.ParticleManager.TriggerParticle(
                "_Player_SlideLow", 
                player.WorldCenter+new Vector3(45*player.getDirectionFactor(),37,0));
        }        
    }
}
