/*
 * An enemy flagged immortal but not bullet-immune: it starts on its walk animation, and each
 * update moves it along the ground, handles region collisions and protection time, then applies
 * hit and stomp damage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;

namespace Oozi
{
    public class EnemyBiohazard03 : Enemy
    {

        AnimationDefinition move;
        AnimationDefinition hit;
        AnimationDefinition hitStomp;

        public EnemyBiohazard03(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            move = loadAnimation("Move");
            hitStomp = loadAnimation("Stomp");

            startAnimation = move;

            isImmortal = true;
            isImmuneToBullets = false;
        }

        public override void UpdateForEnemy()
        {
            groundMoveHandler(level);
            regionCollisionHandler(level);

            updateProtectionTime();

            // Both animation arguments get the current animation, so no other animation is swapped
            // in when damage lands.
            onHitDamage(level, animation, animation);
            onStompDamage(level, animation, animation);
        }

    }
}
