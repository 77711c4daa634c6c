/*
 * An enemy that walks at a constant speed until a stomp lands in an area around it. The stomp
 * knocks it into a fallen-over state, where it stands still and answers stomps and hits with its
 * own transition animations. When isFallOver() turns false it plays a get-up animation and walks
 * again. UpdateForEnemy first runs movement, region collisions and both timers, then branches on
 * isFallOver(). It compares that with wasfallOver to find the single frames on which the state
 * changes. reset clears the flag so a reused enemy starts out walking.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class EnemyMoveFallOver : Enemy
    {
        #region Content

        AnimationDefinition move;
        AnimationDefinition hit;
        AnimationDefinition stomp;
        AnimationDefinition moveToFallOver;
        AnimationDefinition fallOver;
        AnimationDefinition fallOverToHit;
        AnimationDefinition fallOverToStomp;
        AnimationDefinition fallOverToMove;

        #endregion


        /// <summary>
        /// Given in milliseconds: the walking branch divides it by 1000 before passing it on, so
        /// 1500 reaches onStompInArea as 1.5.
        /// </summary>
        public float STUNT_TIME { get; set; }
        /// <summary>
        /// The same area value is used both to knock the enemy over and, while fallen, to zero its
        /// fall-over time.
        /// </summary>
        public float STUNT_AREA {get;set;} 
        public EnemyMoveFallOver(ModelGameObject gameObject)
            : base(gameObject)
        {

        }
        public override void LoadContentForEnemy()
        {
            velocity = new Vector2(MOVE_SPEED, 0);
            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            stomp = loadAnimation("Stomp");
            moveToFallOver = loadAnimation("Move_To_FallOver");
            fallOver = loadAnimation("FallOver");

            fallOverToHit = loadAnimation("FallOver_To_Hit");
            fallOverToStomp = loadAnimation("FallOver_To_Stomp");
            fallOverToMove = loadAnimation("FallOver_To_Move");
            startAnimation = move;

            StompBoxExtension = 8;
        }
        public override void UpdateForEnemy()
        {
            _bounce = false;

            groundMoveHandler(level);
            regionCollisionHandler(level);
            updateProtectionTime();
            updateFallOverTime();


            
            if (!die)
            {
                if (isFallOver())
                {
                    // While fallen it holds still, and stomps and hits use the fallen-over
                    // transition animations rather than the damaging onStompDamage/onHitDamage
                    // used when walking.
                    velocity = Vector2.Zero;
                    onStomp(level, fallOverToStomp);
                    onHit(level, fallOverToHit);

                    // Skipped on the first fallen frame (wasfallOver is still false), so the stomp
                    // that knocked it over cannot also zero _fallOverTime.
                    if (wasfallOver && isStompedInArea(level, STUNT_AREA) && animationTime > 0.2f)
                    {
                        _fallOverTime = 0;

                    }
                    // True only on the first fallen frame, because wasfallOver is set right after,
                    // so the landing particle fires once per fall.
                    if (!wasfallOver)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("enemyLand", world + collisionBox.center + new Vector3(0, -10, 0));

                    }
                    wasfallOver = true;
                }
                else
                {
                    // First walking frame after a fall: play the get-up animation once, then queue
                    // the walk animation.
                    if (wasfallOver)
                    {
                        wasfallOver = false;
                        animation = fallOverToMove;
                        nextAnimation = move;
                    }
                    velocity = new Vector2(MOVE_SPEED,0);
                    onStompDamage(level, stomp,move);
                    onHitDamage(level, hit,move);
                    collisionWithPlayerHandler(level);
                    if (animationTime > 0.2f) // checks if player was in stunt area
                    {
                        // The two animations are the fall-over transition and the fallen loop; the
                        // time is STUNT_TIME in seconds.
                        onStompInArea(level, moveToFallOver, fallOver, (float)(STUNT_TIME / 1000f), STUNT_AREA);
                    }

                }
            }     
        }
        /// <summary>
        /// Holds isFallOver() from the previous update.
        /// </summary>
        bool wasfallOver = false;

        

        public override void reset()
        {
            base.reset();
            wasfallOver = false;
        }

    }
}
