/*
 * Spawns enemies or stars from a region on a repeating timer while the player is near. LoadContent
 * reads the script and fills a fixed pool of ten enemies or ten stars. Initalize registers the
 * region with the level as a switch and a loop object. FindNeighbors must be called before Update
 * can become active, because activity depends only on the player's distance to neighbors. Update
 * steps through the time sequence and calls one of the two spawnEnemy overloads, each of which
 * reuses a dead pool slot or a star that is not yet spawned.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Oozi.Model
{
    public class RegionSpawnObject : Region, ILoadContent, IUpdate, ISwitch, IReset, IInitialize
    {
        private ILevel level;
        private bool spawnOnCenter = true;
        private int spawnGameObjectId;
        /// <summary>
        /// Fixed pool: a dead member counts as a free slot, so at most ten enemies from this region
        /// are alive at once.
        /// </summary>
        private IEnemy[] enemies = new IEnemy[10];
        private Direction startDiretion;
        /// <summary>
        /// Spawn regions within 2500 units, filled by FindNeighbors; it can include this region
        /// itself.
        /// </summary>
        private List<RegionSpawnObject> neighbors = new List<RegionSpawnObject>();

        /// <summary>
        /// Delays between spawns, cycled by sequnceIndex; it needs at least one value because
        /// Update indexes it unchecked.
        /// </summary>
        private float[] timeSequence;
        /// <summary>
        /// When null, spawns leave FORCE_GRAVITY untouched; otherwise the entry at the new index
        /// becomes the enemy's FORCE_GRAVITY.
        /// </summary>
        private float[] speedSequence;
        private int sequnceIndex;

        private float time;

        private bool spawnsStars;
        /// <summary>
        /// Stays empty unless LoadContent picks star mode.
        /// </summary>
        private IUpdate[] stars = new IUpdate[0];
        public bool IsDisabled { get; set; }
        public bool IsActive { get; private set; }

        /// <summary>
        /// Registering as a switch lets trigger regions bind on and off, which change nothing here.
        /// </summary>
        public void Initalize(ILevel level)
        {
            level.addSwitch(this);
            level.addObjectToLoopLayer(this);
        }

        public void LoadContent(ILevel level)
        {
            this.level = level;
            // The first SPAWN_TYPE value is the object id that every pool member is created from.
            this.spawnGameObjectId = int.Parse(Utils.findAction(this.script, ScriptCommands.SPAWN_TYPE)[0]);

            String[] position = Utils.findAction(this.script, ScriptCommands.SPAWN_POSITION);
            // The value is upper-cased before the comparison, so "random" also selects random
            // placement; a missing entry keeps center spawning.
            if (position != null && "RANDOM".CompareTo(position[0].ToUpper()) == 0)
            {
                this.spawnOnCenter = false;
            }

            String[] spawStars = Utils.findAction(this.script, "SPAWN_STARS");
            if (spawStars != null && spawStars[0].Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                this.spawnsStars = true;
            }

            this.startDiretion = ScriptCommands.loadStartDirection(this.script);
            this.timeSequence = ScriptCommands.loadTimeSequence(this.script);
            this.speedSequence = ScriptCommands.loadSpeedSequence(this.script);
            if (!this.spawnsStars)
            {
                //Pool for enemies
                for (int i = 0; i < this.enemies.Length; i++)
                {
                    // Each member is created at the origin with two collision points, the origin
                    // and (50, 50, 0), and is moved when spawned.
                    this.enemies[i] = level.createEnemy(spawnGameObjectId, this.startDiretion, Vector3.Zero, new Vector3[] { Vector3.Zero, new Vector3(50, 50, 0) });
                    this.enemies[i].LoadContent(this.level);
                    this.enemies[i].reset();
                    // A dead pool member is a free slot, so the pool starts dead.
                    this.enemies[i].dead = true;
                }
                // Only enemy mode marks the region itself dead; star mode leaves its dead flag as
                // it is.
                this.dead = true;
            }
            else
            {
                this.stars = new IUpdate[10];
                for (int i = 0; i < this.stars.Length; i++)
                {
                    this.stars[i] = level.generateStar();
                }
            }
        }

        public void FindNeighbors(List<RegionSpawnObject> potentialNeighbors)
        {
            foreach (RegionSpawnObject neighbor in potentialNeighbors)
            {
                // Uses true distance, so a candidate counts when it is closer than 2500 units;
                // this region joins its own list at distance zero if passed in.
                if ((neighbor.world - this.world).Length() < 2500.0f)
                {
                    this.neighbors.Add(neighbor);
                }
            }
        }

        public void Update(GameTime gameTime, float timeUnit)
        {
            if (IsDisabled)
            {
                return;
            }

            this.IsActive = false;

            foreach (RegionSpawnObject neighbor in this.neighbors)
            {
                // The bound 250*250*4*100 equals 25,000,000, the square of 5000, so the spawner
                // runs while the player is within 5000 units of any neighbor.
                if ((this.level.PlayerPosition - neighbor.world).LengthSquared() < 250.0f * 250.0f * 4.0f * 100.0f)
                {
                    this.IsActive = true;
                }
            }

            if (this.IsActive)
            {
                this.IsActive = true;
                // Time accumulates only while active, so an inactive spawner resumes partway
                // through its interval.
                this.time += timeUnit;

                // Example: with timeSequence {2, 3}, the first spawn comes once time exceeds 2,
                // the index moves to 1, and the next spawn waits for more than 3; after that the
                // index wraps back to 0.
                if (this.time > this.timeSequence[this.sequnceIndex])
                {
                    this.sequnceIndex++;
                    this.sequnceIndex %= this.timeSequence.Length;
                    this.time = 0;

                    // The speed is read at the index after the increment, not at the one whose
                    // delay just ran out.
                    if (this.speedSequence == null || this.spawnsStars)
                    {
                        this.spawnEnemy(this.level);
                    }
                    else
                    {
                        this.spawnEnemy(this.level, this.speedSequence[this.sequnceIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Frees every pool slot but keeps the timer, the sequence index and the stars as they are.
        /// </summary>
        public override void reset()
        {
            for (int i = 0; i < this.enemies.Length; i++)
            {
                if (this.enemies[i] != null)
                {
                    this.enemies[i].dead = true;
                }
            }
        }

        private void spawnEnemy(ILevel level)
        {
            if (!this.spawnsStars)
            {
                for (int i = 0; i < this.enemies.Length; i++)
                {
                    if (this.enemies[i].dead)
                    {
                        this.enemies[i].reset();
                        this.enemies[i].dead = false;
                        // Position is relative to the region's world, at its box center or at a
                        // random point from Utils.
                        this.enemies[i].world = this.world + (this.spawnOnCenter ? this.collisionBox.center : Utils.getRandomVector3FromRegion(this));
                        this.enemies[i].direction = this.startDiretion;
                        this.level.addEnemyToEnemyLayer(this.enemies[i]);
                        break;
                    }
                }
            }
            else
            {
                // Takes the first star the level does not report as spawned; if all ten are out,
                // nothing spawns.
                for (int i = 0; i < this.stars.Length; i++)
                {
                    if (!this.level.isStarSpawned(this.stars[i]))
                    {
                        this.level.spawnStar(this.world + Utils.getRandomVector3FromRegion(this), this.stars[i]);
                        // Swapping the spawned star with a random slot changes which star is tried
                        // first next time; when nRand equals i, the array stays the same.
                        IUpdate temp = this.stars[i];
                        int nRand = Utils.getRandomInt(this.stars.Length); ;
                        this.stars[i] = this.stars[nRand];
                        this.stars[nRand] = temp;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same slot search as the enemy branch above, but it also sets FORCE_GRAVITY. Update calls
        /// it only in enemy mode, so the pool is filled; if all ten slots are alive, nothing
        /// spawns.
        /// </summary>
        private void spawnEnemy(ILevel level, float speed)
        {
            for (int i = 0; i < this.enemies.Length; i++)
            {
                if (this.enemies[i].dead)
                {
                    this.enemies[i].reset();
                    this.enemies[i].dead = false;
                    this.enemies[i].world = this.world + (this.spawnOnCenter ? this.collisionBox.center : Utils.getRandomVector3FromRegion(this));
                    this.enemies[i].FORCE_GRAVITY = speed;
                    this.enemies[i].direction = this.startDiretion;
                    this.level.addEnemyToEnemyLayer(this.enemies[i]);
                    break;
                }
            }
        }

        public void on(IRegion source, IRegion executedBy)
        {
        }

        public void off(IRegion source, IRegion executedBy)
        {
        }
    }
}
