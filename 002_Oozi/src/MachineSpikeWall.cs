using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Spike wall, drawn in front of everything (Level.Draw). Touching it hurts the player, and
    /// every real, mortal enemy it touches dies; killCount counts those kills (the Ep02_BONUS_03 goal compares
    /// it with all dead enemies).
    /// </summary>
    public class MachineSpikeWall : Machine
    {
        public int killCount;

        public MachineSpikeWall(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void UpdateForMachine()
        {
            if (isCollisionWithPlayer())
            {
                level.player.makeDamage(this);
            }
            foreach (Enemy e in level.enemyLayer.objectsToDisplay)
            {
                if (!e.IsEliminated() && !e.isImmortal && e.isReallyEnemy && isCollisionWithObject(e))
                {
                    e.kill(level, e.deathAnimation);
                    killCount++;
                }
            }
        }

        public override void reset()
        {
            base.reset();
            killCount = 0;
        }
    }
}
