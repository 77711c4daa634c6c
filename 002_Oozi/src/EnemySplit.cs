/*
 * A large ground enemy that splits into two small enemies when stomped. At load it creates two
 * EnemySplitSmall objects through level.createEnemy and keeps them for reuse. Reset keeps both of
 * them dead. When a stomp lands, both are reset, placed at this enemy's position facing left and
 * right, and added to the enemy layer. Hits make the enemy bounce and play a sound once on
 * entering the hit animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using IndieEngine;
using IndieEngine.Components;
using Oozi.Model;

namespace Oozi
{
    public class EnemySplit : Enemy
    {
        AnimationDefinition move;
        AnimationDefinition hit;
        AnimationDefinition stomp;
        /// <summary>
        /// Assigned to crashAnimation in LoadContentForEnemy.
        /// </summary>
        AnimationDefinition crash; //do not process after this animation

        List<EnemySplitSmall> smallEnemies = new List<EnemySplitSmall>();

        public EnemySplit(ModelGameObject gameObject)
            : base(gameObject)
        {}

        public override void LoadContentForEnemy()
        {
            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            stomp = loadAnimation("Stomp");
            crash = loadAnimation("Crash");
            crashAnimation = crash;

            // The pair is created once here. Each stomp reuses the same two objects instead of
            // creating new ones.
            for (int i = 0; i < 2; i++)
            {
                EnemySplitSmall smallEnemy = (EnemySplitSmall)level.createEnemy(718 /*EnemySplitSmall*/, Oozi.Model.Direction.Left, Vector3.Zero, new Vector3[] { new Vector3(20, 45, 0), new Vector3(80, 100, 0) });
                smallEnemy.LoadContent(level);
                smallEnemy.reset();
                smallEnemies.Add(smallEnemy);
                smallEnemy.world = world;
            }

            startAnimation = move;
            // reset is called only after the list holds both entries, because reset indexes
            // smallEnemies[0] and [1]. Calling it earlier would throw an
            // ArgumentOutOfRangeException.
            reset();
        }

        public override void UpdateForEnemy()
        {
            groundMoveHandler(level);
            regionCollisionHandler(level); /* Used to change direction of movement on CollisionUp or Down */
            updateProtectionTime();

            // The animation is saved before onHitBounce so that the sound plays only on the change
            // into hit, not on every frame while hit lasts.
            AnimationDefinition previouseAnimation = animation;
            onHitBounce(level, hit, move);
            if (previouseAnimation != hit && animation == hit)
                Level.Get.playSound("RockMonster_noHit", WorldCenter);

            // Once the animation is stomp this block is skipped, so the small enemies are spawned
            // only once per stomp.
            if (animation != stomp)
            {
                onStomp(level, stomp);

                // Handle reseting of small enemies after this enemy is dead
                if (animation == stomp)
                {
                    smallEnemies[0].reset();
                    smallEnemies[0].world = world;
                    smallEnemies[0].direction = Oozi.Model.Direction.Left;

                    smallEnemies[1].reset();
                    smallEnemies[1].world = world;
                    smallEnemies[1].direction = Oozi.Model.Direction.Right;

                    level.addEnemyToEnemyLayer(smallEnemies[0]);
                    level.addEnemyToEnemyLayer(smallEnemies[1]);

                    TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_01_Big_Remove",WorldCenter);
                }
            }
        }

        public override void reset()
        {
            // The base reset runs first, and then both small enemies are hidden again.
            base.reset();
            smallEnemies[0].dead = true;
            smallEnemies[1].dead = true;
        }
    }
}
