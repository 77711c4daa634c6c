/*
 * Maps numeric definition ids to enemy classes and builds enemies either from a level's model
 * object or from an id, direction and position. The two convenience overloads wrap their arguments
 * in a fresh ModelGameObject and pass it to the object overload, which holds the single id switch.
 * Any id not listed falls back to a plain Enemy, so an unknown id still yields a working object
 * rather than failing.
 */
using Oozi.Model;
using IndieEngine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class EnemyFactory
    {
        /// <summary>
        /// Shared counter for ids of enemies created from raw parameters. Each call to the
        /// parameter overloads takes the current value and increments it, starting at 10000.
        /// </summary>
        public static int index = 10000;

        /// <summary>
        /// Uses a default collision size spanning (0,0,0) to (100,100,0).
        /// </summary>
        public static Enemy createEnemy(int id, Direction direction, Vector3 position)
        {
            return EnemyFactory.createEnemy(id, direction, position, new Vector3[]
            {
                Vector3.Zero,
                new Vector3(100f, 100f, 0f)
            });
        }

        /// <summary>
        /// collizion becomes the model object's size array. The first overload passes a two-element
        /// array of corner vectors.
        /// </summary>
        public static Enemy createEnemy(int id, Direction direction, Vector3 position, Vector3[] collizion)
        {
            return EnemyFactory.createEnemy(new ModelGameObject
            {
                id = EnemyFactory.index++,
                definitionId = id,
                direction = direction,
                type = RegionType.Object,
                world = position,
                size = collizion
            });
        }

        /// <summary>
        /// Only definitionId is read for the choice, and the whole gameObject is handed to the
        /// constructor. Several ids share a class; for example, 211, 212, 679, 680, 699, 709, 713
        /// and 719 all produce EnemyMoveHitStomp.
        /// </summary>
        public static Enemy createEnemy(ModelGameObject gameObject)
        {
            int definitionId = gameObject.definitionId;
            switch (definitionId)
            {
            case 211:
                return new EnemyMoveHitStomp(gameObject);
            case 212:
                return new EnemyMoveHitStomp(gameObject);
            // Ids 674–676 and 1156 share EnemyFish01 and differ only by the FishType value passed
            // in.
            case 674:
                return new EnemyFish01(gameObject, EnemyFish01.FishType.Fish01);
            case 675:
                return new EnemyFish01(gameObject, EnemyFish01.FishType.Fish02);
            case 676:
                return new EnemyFish01(gameObject, EnemyFish01.FishType.Fish03);
            case 677:
                return new EnemyMoveFallOver(gameObject);
            // EnemyRolling takes a string argument: "Rolling" for 678 and 683, "Move" for 1157.
            case 678:
                return new EnemyRolling(gameObject, "Rolling");
            case 679:
                return new EnemyMoveHitStomp(gameObject);
            case 680:
                return new EnemyMoveHitStomp(gameObject);
            case 681:
                return new EnemyMoveHitBounceStomp(gameObject);
            case 682:
                return new EnemySnail04(gameObject);
            case 683:
                return new EnemyRolling(gameObject, "Rolling");
            case 684:
                return new EnemySpider01(gameObject);
            case 685:
                return new EnemyWasp01(gameObject);
            case 686:
                return new EnemyWasp02(gameObject);
            case 687:
                return new EnemyBat01(gameObject);
            // Stacked labels make 688 and 689 produce the same class. 1321 also maps to
            // EnemyFireMonster further down.
            case 688:
            case 689:
                return new EnemyFireMonster(gameObject);
            // The boolean passed to EnemyScatterShoot is true for 690 and false for 696.
            case 690:
                return new EnemyScatterShoot(gameObject, true);
            case 691:
                return new EnemyShoot(gameObject);
            case 692:
                return new EnemyStunPunchSpike(gameObject);
            case 693:
                return new EnemyShoot(gameObject);
            case 694:
            case 695:
                return new EnemyStunPunch(gameObject);
            case 696:
                return new EnemyScatterShoot(gameObject, false);
            case 697:
                return new EnemyBoost(gameObject);
            case 698:
                return new EnemyExplode(gameObject);
            case 699:
                return new EnemyMoveHitStomp(gameObject);
            case 700:
                return new EnemyBiohazard03(gameObject);
            case 701:
                return new EnemyShootEnemy(gameObject);
            case 702:
                return new EnemyBiohazard05(gameObject);
            // 703, 704 and 706 share EnemyRadioactiveBasic. 705, in between, maps to EnemyShoot.
            case 703:
            case 704:
            case 706:
                return new EnemyRadioactiveBasic(gameObject);
            case 705:
                return new EnemyShoot(gameObject);
            case 707:
                return new EnemyStunPunch(gameObject);
            case 708:
                return new EnemyShootOnSight(gameObject);
            case 709:
                return new EnemyMoveHitStomp(gameObject);
            case 710:
                return new EnemyBoost(gameObject);
            case 711:
                return new EnemySplit(gameObject);
            case 712:
                return new EnemyShield(gameObject);
            case 713:
                return new EnemyMoveHitStomp(gameObject);
            case 714:
                return new EnemyW404(gameObject);
            case 715:
                return new EnemyWalkingPlatform(gameObject);
            case 716:
                return new EnemyJumping(gameObject);
            case 718:
                return new EnemySplitSmall(gameObject);
            case 719:
                return new EnemyMoveHitStomp(gameObject);
            case 721:
            case 722:
                return new EnemyHitStompBounce(gameObject);
            case 723:
                return new EnemyStunExploding(gameObject);
            case 724:
                return new EnemyKamikadze(gameObject);
            case 869:
                return new EnemyFall(gameObject);
            case 945:
                return new EnemyBat02(gameObject);
            case 988:
                return new EnemyRobot05(gameObject);
            case 989:
                return new EnemyRobot06Probe(gameObject);
            case 1003:
                return new EnemyBounce(gameObject);
            case 1007:
                return new EnemyWasp02(gameObject);
            case 1087:
                return new EnemyBoss01(gameObject);
            // 1088 creates the nested Bullet type of EnemyBoss01 rather than a top-level class.
            case 1088:
                return new EnemyBoss01.Bullet(gameObject);
            case 1124:
                return new EnemySpikeBall(gameObject);
            case 1156:
                return new EnemyFish01(gameObject, EnemyFish01.FishType.LavaBall);
            case 1157:
                return new EnemyRolling(gameObject, "Move");
            case 1158:
                return new EnemyFall(gameObject);
            case 1159:
                return new EnemyStoneBullet(gameObject);
            //boss
            case 1179:
                return new EnemyBoss02(gameObject);
            case 1207:
                return new EnemyRadioactiveBall(gameObject);
            case 1260:
                return new EnemyRobot09(gameObject);
            case 1274:
                return new EnemyBoss03(gameObject);
            case 1321:
                return new EnemyFireMonster(gameObject);
            case 1355:
                return new EnemyBoss04(gameObject);
            }
            // Fallback for every id without a case, including gaps such as 717 and 720.
            return new Enemy(gameObject);
        }
    }
}
