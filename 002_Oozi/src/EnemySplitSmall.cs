/*
 * A small enemy that walks and switches to its hit or stomp animation when struck, with a crash
 * animation handed to the base class; after each reset it gets protection time, and while that
 * lasts its velocity is tied to it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;

namespace Oozi
{
    public class EnemySplitSmall : Enemy
    {
        AnimationDefinition move;
        AnimationDefinition hit;
        AnimationDefinition stomp;
        AnimationDefinition crash;

        public EnemySplitSmall(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            stomp = loadAnimation("Stomp");
            crashAnimation = crash = loadAnimation("Crash");

            startAnimation = move;
        }

        public override void UpdateForEnemy()
        {
            groundMoveHandler(level);
            regionCollisionHandler(level);

            updateProtectionTime();

            onHit(level, hit);
            onStomp(level, stomp);

            // Velocity on both axes is 100 + 400 × protection time, e.g. 340 right after reset
            // (0.6) and 140 at 0.1.
            if (_protectionTime > 0)
                velocity = new Vector2(100 + _protectionTime * 400);
        }

        public override void reset()
        {
            base.reset();
            // Set after base.reset() so this 0.6 is the value that holds.
            _protectionTime = 0.6f;
        }

    }
}
