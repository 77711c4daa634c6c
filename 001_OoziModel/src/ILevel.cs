/*
 * Services a level gives to regions, triggers and enemies: lookup of triggers, switches and
 * markers by id, collision registration, camera control, help and tutorial display, enemy
 * creation, update-loop registration, star pooling and path fixing. Region classes keep the
 * instance passed to LoadContent and call back into it later.
 */
using Microsoft.Xna.Framework;
using Oozi;

namespace Oozi.Model
{
    public interface ILevel
    {
        ITrigger findTrigger(int id);
        Vector3 findMarker(int id);
        ISwitch findSwitch(int id);
        void addSwitch(ISwitch obj);

        void addCollision(IRegion region);
        void removeCollision(IRegion region);

        void moveCollision(IRegion region);
        void setCameraZoom(int zoom);
        void setCameraOffsetY(int offset);
        void makeCameraStopX();

        void showGameHelp(int helpIndex);
        void showTutorialMarker(int tutorialIndex, Vector3 position);
        IEnemy createEnemy(int objectId, Direction startDirection, Vector3 startPosition);
        IEnemy createEnemy(int objectId, Direction startDirection, Vector3 startPosition, Vector3[] collizion);
        void addEnemyToEnemyLayer(IEnemy enemy);

        void addObjectToLoopLayer(IUpdate obj);
        void removeObjectToLoopLayer(IUpdate obj);

        Vector3 PlayerPosition { get; }

        /// <summary>
        /// RegionSpawnObject creates stars here, asks isStarSpawned to find a free one, then places
        /// it with spawnStar.
        /// </summary>
        IUpdate generateStar();
        void spawnStar(Vector3 position, IUpdate star_);
        bool isStarSpawned(IUpdate star_);

        string FixPath(string path);
    }
}
