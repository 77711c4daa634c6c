using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Rain of big stars for the falling-star bonus levels. The level keeps no reference to it, so
    /// the constructor does everything: it makes a pool of stars (Level.generateStar) and adds
    /// itself to the level's loop, which updates it every frame. Each second a free star falls
    /// from a random point along the top of the view (Level.spawnStar).
    /// </summary>
    public class MachineStarGenerator : Machine
    {
        private const float SPAWN_TIME = 1f;

        private IUpdate[] stars = new IUpdate[10];
        private float time;

        public MachineStarGenerator(ModelGameObject gameObject)
            : base(gameObject)
        {
            level = Level.Get;
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i] = level.generateStar();
            }
            level.addObjectToLoopLayer(this);
        }

        public override void Update(GameTime gameTime, float timeUnit)
        {
            time -= timeUnit;
            if (time > 0)
            {
                return;
            }
            time = SPAWN_TIME;
            foreach (IUpdate star in stars)
            {
                if (!level.isStarSpawned(star))
                {
                    Vector3 start = level.levelScreenCamera.getViewStart();
                    Vector3 end = level.levelScreenCamera.getViewEnd();
                    level.spawnStar(new Vector3(MathHelper.Lerp(start.X, end.X - 100, CommonTools.Random.randomFloat()), start.Y, 0), star);
                    return;
                }
            }
        }
    }
}
