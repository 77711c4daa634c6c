using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Biohazard monster 05: walks and reacts like EnemyBiohazard03 and shows its landing effect
    /// and sound when it lands after a fall.
    /// </summary>
    public class EnemyBiohazard05 : EnemyBiohazard03
    {
        public EnemyBiohazard05(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void UpdateForEnemy()
        {
            // Gravity has built up only while airborne; a fifth of a second of falling counts.
            bool falling = forceGravity > FORCE_GRAVITY * 0.2f;
            base.UpdateForEnemy();
            if (falling && forceCollision.Y < 0)
            {
                TheGame.Get.ParticleManager.TriggerParticle("biohazardMonster05Land", WorldCenter);
                level.playSound("W3_BiohazardMonster_05_Land", world);
            }
        }
    }
}
