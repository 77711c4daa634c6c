/*
 * Provides the base class for scripted level machines and a checkpoint machine built on it.
 * Machine reads UPDATE_ALWAYS and then calls the virtual LoadContentForMachine, and it forwards
 * each update to the virtual UpdateForMachine, so subclasses override those hooks.
 * MachineCheckPoint registers itself with the level on construction. When the player touches it,
 * it deactivates the level's active checkpoint, records per-checkpoint statistics, activates
 * itself and stores the checkpoint state. The level-complete variant also freezes the player and
 * shows the level-complete screen once its active animation is running.
 */
namespace Oozi
{
    using System.Collections.Generic;
    using IndieEngine;
    using IndieEngine.Components;
    using Microsoft.Xna.Framework;

    #region MachineClasses

    public class Machine : SimpleObject, ITrigger, Oozi.Model.IReset, Oozi.Model.IRegion, Oozi.Model.IBox
    {
        public bool UpdateAlways { get; set; }
        public bool IsTurnable { get; set; }
        /// <summary>
        /// Other machines named by this machine's GROUP_MACHINE script action; filled by loadGroup.
        /// </summary>
        public List<Machine> _group = new List<Machine>();

        // utility
        public bool earlyDraw;
        public bool lateDraw;
        public bool latestDraw;

        /// <summary>
        /// Read from UPDATE_DISTANCE, 0 when absent; this class only stores it.
        /// </summary>
        public float distanceBasedActivation;

        public Machine(Oozi.Model.ModelGameObject gameObject) : base(gameObject)
        {
            IsTurnable = false;
        }

        public override void LoadContentForGameObject()
        {
            UpdateAlways = Oozi.Model.Utils.findBoolValue(script, "UPDATE_ALWAYS", false);

            LoadContentForMachine();
        }

        public virtual void LoadContentForMachine()
        {
            try
            {
                // it will cause errors only if level is created and saved in the newer version of level editor than the game,
                // so we don't lose time trying to find bug for such situation (but we can check if this is what is really happening)
                animation = level.loadAnimation(gameObject, "Idle");
            }
            catch (Microsoft.Xna.Framework.Content.ContentLoadException)
            {
                // If this object's Idle animation cannot be loaded, a default debug object's idle
                // animation is used instead.
                animation = level.loadAnimation("skel/Debug/DefaultObject_01/DefaultObject_01_Idle");
            }

            distanceBasedActivation = Oozi.Model.Utils.findFloatValue(script, "UPDATE_DISTANCE", 0);
        }

        public override void UpdateForGameObject()
        {
            UpdateForMachine();
        }

        public virtual void UpdateForMachine()
        {
        }

        public void loadGroup(LevelLayerMachine layer)
        {
            // Each GROUP_MACHINE entry is parsed as an integer id, and int.Parse throws on
            // non-numeric text. This machine's own id is skipped, every layer machine with a
            // matching id is added, and a repeated id adds the same machine again.
            string[] actions = Oozi.Model.Utils.findAction(script, "GROUP_MACHINE");
            if (actions != null)
            {
                foreach (string action in actions)
                {
                    int id = int.Parse(action);
                    if (!this.id.Equals(id))
                    {
                        foreach (Machine machine in layer.machines)
                        {
                            if (machine.id == id)
                            {
                                _group.Add(machine);
                            }
                        }
                    }
                }
            }
        }

        public virtual void Draw(Matrix viewMatrix, Matrix projectionMatrix)
        {
        }

        public bool isAnimationEnd()
        {
            // True once the playback time has passed the animation's total length.
            return animation.totalAnimationTime < animationTime;
        }

        #region trigger and region

        public virtual void handleRegionTrigger(Oozi.Model.IRegion region)
        {
        }

        public virtual void execute(Oozi.Model.IRegion source, Oozi.Model.IRegion executedBy)
        {
        }

        #endregion trigger and region

        public virtual void EnterWater()
        {
        }

        public bool isCollisionWithPlayer()
        {
            // The player's box is shifted by the offset between the two world positions and then
            // tested against this machine's box. The comparison holds when both collision boxes
            // are relative to their owner's position.
            Vector3 offset = level.player.world - this.world;
            BoundingBox box_machine = gameObject.collisionBox.boundingBox;
            return Oozi.Model.Utils.moveBoundingBox(level.player.collisionBox.boundingBox, offset).Intersects(box_machine);
        }
    }
    #endregion

    #region MachineCheckPoint

    public class MachineCheckPoint : Machine
    {
        // animation definition
        protected Oozi.Model.AnimationDefinition active;
        protected Oozi.Model.AnimationDefinition idle;
        protected Oozi.Model.AnimationDefinition idleToActive;

        // marker
        private Oozi.Model.Direction playerDirection;
        private Vector3 playerSpawnPoint;

        public int cameraZoom;
        public int offsetY;
        public bool levelComplete;
        protected NextAction nextAction;
        /// <summary>
        /// Seconds read from the TIME script value, 60 by default.
        /// </summary>
        public float extraTime;

        /// <summary>
        /// Ensures level.CheckpointReached fires only once for this checkpoint until reset clears
        /// it.
        /// </summary>
        private bool wasActivated;

        public MachineCheckPoint(Oozi.Model.ModelGameObject gameObject) : base(gameObject)
        {
            // Registration happens in the constructor, before any content is loaded.
            Level.Get.RegisterCheckpoint(this);
        }

        public override void LoadContentForMachine()
        {
            if (ScriptCommands.containLevelComplete(script))
            {
                levelComplete = true;
            }

            if (ScriptCommands.containZoom(script))
            {
                cameraZoom = ScriptCommands.findZoom(script);
            }
            else
            {
                cameraZoom = (int)LevelScreenCamera.DEFAULT_ZOOM;
            }

            if (ScriptCommands.containOffsetY(script))
            {
                offsetY = ScriptCommands.findOffsetY(script);
            }
            else
            {
                offsetY = (int)LevelScreenCamera.DEFAULT_OFFSETY;
            }

            extraTime = Oozi.Model.Utils.findFloatValue(script, "TIME", 60f);
            // loadMarker must run before the animations load, because the direction it sets is
            // appended to the Active animation names.
            loadMarker(level);

            idle = level.loadAnimation(gameObject, "Idle");
            try
            {
                // Level-complete checkpoints use the plain animation names, and the others use
                // direction-suffixed variants; any load failure falls back to the plain names.
                if (levelComplete)
                {
                    active = level.loadAnimation(gameObject, "Active");
                    idleToActive = level.loadAnimation(gameObject, "Idle_to_Active");
                }
                else
                {
                    active = level.loadAnimation(gameObject, "Active" + direction.ToString());
                    idleToActive = level.loadAnimation(gameObject, "Idle_to_Active" + direction.ToString());
                }
            }
            catch (System.Exception)
            {
                active = level.loadAnimation(gameObject, "Active");
                idleToActive = level.loadAnimation(gameObject, "Idle_to_Active");
            }

            animation = idle;
        }

        public override void UpdateForMachine()
        {
            // For a level-complete checkpoint, the queued action runs once the idle-to-active
            // transition has given way to the active animation, and clearing it makes it run only
            // once.
            if (levelComplete && animation == active && nextAction != null)
            {
                nextAction();
                nextAction = null;
            }
        }

        public override void handleRegionTrigger(Oozi.Model.IRegion region)
        {
            // Nothing activates after the level has failed.
            if (TheGame.Get.level.levelFailed)
                return;

            // Switching checkpoints deactivates the old one, activates this one and refreshes the
            // health unit; touching the already active checkpoint does nothing.
            if (level.activedCheckPoint != null)
            {
                if (level.activedCheckPoint != this)
                {
                    level.activedCheckPoint.Deactivate();
                    Activate();
                    level.activedCheckPoint = this;

                    level.refreshHealthUnit();
                }
            }
            else
            {
                Activate();
                level.activedCheckPoint = this;
                level.refreshHealthUnit();
            }
        }

        public override void execute(Oozi.Model.IRegion source, Oozi.Model.IRegion executedBy)
        {
            if (TheGame.Get.level.levelFailed)
                return;


            // Only the player can activate a checkpoint through execute.
            if (!(executedBy is Player))
                return;

            if (level.activedCheckPoint != null && level.activedCheckPoint == this) // Skip already activated checkpoint
                return;


            if (level.activedCheckPoint != this)
            {
                level.activedCheckPoint.Deactivate();
                // Starts a new per-checkpoint entry: a zero death count, plus the elapsed time and
                // score at this moment.
                level.checkpointDeaths.Add(0);

                level.checkpointTimes.Add(level.playingTime);
                level.checkpointScores.Add(level.player.score);
                if (TheGame.Get.ReportingEnabled && Level.Get.isStoryLevel())
                {
                    // The report reads the entry before the newly added zero, which is the death
                    // count of the checkpoint just left. Example: with one entry beforehand the
                    // list holds two, so it reports checkpoint 1 with deaths from index 0.
                    Reporting.Report(Level.Get.originalLevelName + " checkpoint " + (level.checkpointDeaths.Count - 1) + " deaths:" + level.checkpointDeaths[level.checkpointDeaths.Count - 2] + " time:" + ((int)level.playingTime).ToString());
                }
            }
            Activate();
            level.activedCheckPoint = this;
            // The level's checkpoint state is stored after activation, so it reflects this
            // checkpoint.
            level.storeCheckpointState();

            if (!levelComplete)
            {
                level.refreshHealthUnit();
            }
        }

        /*
         * problem: level complete checkpoint is last checkpoint what is activated
         * when player reload level by touching checkpoint.
         * 
         * solution: add new method in checkpoint (zoom()), call that method by level
         * when loading level and then camera will lock on desired position
         */
        public void Zoom()
        {
            level.levelScreenCamera.setPlayerRespawnCamera(cameraZoom, offsetY);
        }

        public void Activate()
        {
            // Activation proceeds only from idle, so a checkpoint that is already active or in its
            // transition is left alone.
            if (animation == idle)
            {
                if (this != level.GetInitialCheckpoint() && levelComplete == false)
                {
                    level.playSound("Checkpoint_Start2", world);
                }

                animation = idleToActive;
                nextAnimation = active;

                if (!wasActivated)
                {
                    wasActivated = true;
                    level.CheckpointReached(this);
                }
                // The level-complete checkpoint stops the player: movement is disabled, horizontal
                // velocity is zeroed, a running player is forced to idle, and input is disabled.
                if (levelComplete)
                {
                    level.player.DisableMovement = true;
                    level.player.velocity = level.player.velocity.SetX(0);
                    if (level.player.currentState is PlayerRun)
                    {
                        level.player.idleState.execute(level.player.currentState.state);
                    }
                    level.player.DisableInput = true;
                }
                // Queued for every checkpoint, but UpdateForMachine invokes it only for
                // level-complete ones.
                nextAction = new NextAction(level.showLevelComplete);

                if (this != level.GetInitialCheckpoint())
                {
                    TheGame.Get.ParticleManager.TriggerParticle(
                        level.isArcadeLevel() && !levelComplete ? "arcadeCheckpointStart" : "checkpointStart",
                        world + collisionBox.center + new Vector3(0, -40, 0));
                }
            }
        }

        public void Deactivate()
        {
            // Clearing nextAnimation prevents a queued active loop from replacing idle.
            nextAnimation = null;
            animation = idle;
        }

        public Oozi.Model.Direction direction
        {
            get { return playerDirection; }
        }

        public Vector3 spawnPoint
        {
            get { return playerSpawnPoint; }
        }

        public void loadMarker(Level level)
        {
            string[] actions = Oozi.Model.Utils.findAction(script, ScriptCommands.MARKER);
            if (actions != null)
            {
                playerSpawnPoint = level.getMarkerPosition(actions[0]);
                // The marker action holds the marker name first and the direction second, and the
                // direction is parsed case-insensitively.
                playerDirection = (Oozi.Model.Direction)System.Enum.Parse(typeof(Oozi.Model.Direction), actions[1], true);
            }
        }

        public override void reset()
        {
            base.reset();

            // Only arcade and challenge levels return the checkpoint to idle, but wasActivated is
            // cleared on every reset so CheckpointReached can fire again.
            if(level.isArcadeLevel() || level.isChallengeLevel())
            {
                animation = idle;
            }
            wasActivated = false;
        }
    }
    #endregion
}
