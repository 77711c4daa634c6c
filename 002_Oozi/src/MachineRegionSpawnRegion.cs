/*
 * A spawner that keeps a pool of ten enemies of the script-given type. On a timed schedule it
 * revives the first dead one at the region's center or at a random point inside it. LoadContent
 * reads the script, builds the pool and registers every enemy with the level. Update moves through
 * timeSequence, and for EnemyFall pools it also passes that step's gravity from speedSequence. An
 * enemy is free whenever it is dead, so if all ten are alive a tick spawns nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    public class MachineRegionSpawnRegion : MachineRegion
    {
        private int spawnGameObjectId;
        private bool spawnAtRandomPosition;


        /// <summary>
        /// Changed only when SPAWN_POSITION's first value equals "RANDOM" ignoring case.
        /// </summary>
        private bool spawnOnCenter = true;

        private Direction startDiretion;
        private float[] timeSequence;
        private float[] speedSequence;
        private float _timeUnit;

        /// <summary>
        /// Empty until LoadContent, so a reset before loading loops over nothing.
        /// </summary>
        private Enemy[] enemies = new Enemy[0];

        Vector3[] collision = new Vector3[] { Vector3.Zero, new Vector3(50, 50, 0) };



        private int sequnceIndex;
        private float time;

        public MachineRegionSpawnRegion(Region region)
            : base(region)
        {
        }


        public override void LoadContent(ILevel level)
        {
            this.level = level as Level;

            // SPAWN_TYPE must be present; its first value is parsed as the game object id.
            spawnGameObjectId = int.Parse(Utils.findAction(region.script, ScriptCommands.SPAWN_TYPE)[0]);

            string[] spawnPosition = Utils.findAction(region.script, ScriptCommands.SPAWN_POSITION);
            if (spawnPosition != null)
                if ("RANDOM".CompareTo(spawnPosition[0].ToUpper()) == 0)
                    spawnOnCenter = false;

            startDiretion = loadStartDirection();
            timeSequence = loadTimeSequence();
            speedSequence = loadSpeedSequence();

            enemies = new Enemy[10];
            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i] = EnemyFactory.createEnemy(spawnGameObjectId, startDiretion,Vector3.Zero, collision);
                enemies[i].LoadContent(level);
                enemies[i].reset();
                // A dead pool member is a free slot, so the pool starts dead.
                enemies[i].dead = true;
                this.level.addEnemyToLoop(enemies[i]);
            }
            // Speeds are kept only when the pool's exact type is EnemyFall; other types spawn
            // through the overload without speed.
            if (enemies[0].GetType() != typeof(EnemyFall))
                speedSequence = null;// clear speed flags

        }
        public override void Update(GameTime gameTime, float timeUnit)
        {
            _timeUnit = timeUnit;
            time += _timeUnit;
            // TIME_SEQUENCE must be present. With {1, 0.5} the index moves to 1 after just over 1
            // s and spawns, then back to 0 after 0.5 s and spawns, repeating. The speed is read at
            // the new index, so speedSequence must be at least as long as timeSequence.
            if (time > timeSequence[sequnceIndex])
            {
                sequnceIndex++;
                sequnceIndex %= timeSequence.Length;
                time = 0;

                if (speedSequence == null)
                    createItem(level);
                else
                    createItem(level, speedSequence[sequnceIndex]);


            }

        }
        public override void reset()
        {
            if(enemies!=null)
                foreach (Enemy e in enemies)
                {
                    e.reset();
                    e.dead = true;
                }
        }
        private void createItem(Level level)
        {

            // Takes the first dead enemy in array order and revives only that one.
            foreach (Enemy e in enemies)
                if (e.dead)
                {

                    e.reset();
                    e.dead = false;
                    e.world = world + (spawnOnCenter ? collisionBox.center : Utils.getRandomVector3FromRegion(region));
                    e.direction = startDiretion;
                    return;
                }

        }
        private void createItem(Level level, float speed)
        {

            foreach (Enemy e in enemies)
                if (e.dead)
                {

                    e.reset();
                    
                    e.dead = false;
                    e.world = world + (spawnOnCenter ? collisionBox.center : Utils.getRandomVector3FromRegion(region));
                    // The speed from the sequence becomes this enemy's gravity force.
                    e.FORCE_GRAVITY = speed;
                    e.direction = startDiretion;
                    return;
                }

        }
    }
}
