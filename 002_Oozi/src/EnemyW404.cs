/*
 * Runs an immortal flying enemy that uses the base sequence movement and flashes its hit animation
 * when a bullet strikes it, then returns to flying.
 */
using Oozi.Model;

namespace Oozi
{
    public class EnemyW404 : EnemyWasp02
    {
        public EnemyW404(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void UpdateForEnemy()
        {
            base.UpdateForEnemy();
        }

        public override void LoadContentForEnemy()
        {
            fly = loadAnimation("Fly");
            hit = loadAnimation("Hit");
            stomp = loadAnimation("Hit");

            // init comes after fly is loaded so the starting animation is Fly.
            init();

            isImmortal = true;
            flyParticleOffset = Microsoft.Xna.Framework.Vector3.Zero;
            flyParticle = "W4_Enemy_04_Fly";
            flySound = "Wasp_Fly";
        }

        public override void OnBulletHit()
        {
            base.OnBulletHit();

            // The hit animation plays once, and nextAnimation then returns the enemy to fly.
            animation = hit;
            nextAnimation = fly;
        }
    }
}
