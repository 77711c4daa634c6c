/*
 * A teleport pair plus its control panel. An entry teleport (definitionId 1257) lazily looks up
 * its panel and exit teleport by the script IDs on its first Update. While idle, it offers the
 * action button to a living player who meets CollisionUtils.isUnder and faces left. Pressing the
 * button freezes the player, activates the panel, starts the teleport animation, and after more
 * than 2 s of active animation starts a screen fade with TeleportPlayerIn as callback.
 * TeleportPlayerIn moves the player to the exit, sets the camera's map bounds and activates the
 * exit, then hides the fade with TeleportPlayerOut. An exit teleport plays its out effect after
 * 1.5 s and returns to idle after 3 s.
 */
using Oozi.Model;
using IndieEngine;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace Oozi
{
    public class MachineTeleport : Machine
    {
        public AnimationDefinition idle;
        public AnimationDefinition idleToActive;
        public AnimationDefinition active;
        public AnimationDefinition activeToIdle;

        /// <summary>
        /// Only entries load idleToActive and read the NEW_AREA values.
        /// </summary>
        bool isEntry = false;

        /// <summary>
        /// Script IDs of the panel and exit in level.machineLayer.map; both default to 0.
        /// </summary>
        int panelID;
        int teleportOutID;

        MachineTeleportPanel panel;
        MachineTeleport teleportOut;

        /// <summary>
        /// Map bounds read from the script; they are multiplied by 100 when applied, so 12.5
        /// becomes 1250.
        /// </summary>
        Vector3 mapStart;
        Vector3 mapEnd;

        /// <summary>
        /// Respawn camera settings from the script, with defaults 900 and 0; they are truncated to
        /// int when applied.
        /// </summary>
        float zoom;
        float offsetY;

        public override void LoadContentForMachine()
        {
            this.isEntry = this.gameObject.definitionId == 1257;

            this.idle = loadAnimation("idle");
            if (isEntry)
            {
                this.idleToActive = loadAnimation("Idle_To_Active");
                idleToActive.isLooped = true;
            }
            this.active = loadAnimation("Active");
            this.activeToIdle = loadAnimation("Active_To_Idle");
            this.activeToIdle.isLooped = false;

            this.animation = idle;

            this.panelID = (int)Utils.findFloatValue(script, "PANEL", 0);
            this.teleportOutID = (int)Utils.findFloatValue(script, "TELEPORT_OUT", 0);

            if (isEntry)
            {
                string[] newArea = Utils.findAction(this.script, "NEW_AREA");

                // Invariant culture makes '.' the decimal separator in any locale. NEW_AREA must
                // supply four values in the order start X, start Y, end X, end Y.
                mapStart.X = float.Parse(newArea[0], CultureInfo.InvariantCulture);
                mapStart.Y = float.Parse(newArea[1], CultureInfo.InvariantCulture);
                mapEnd.X = float.Parse(newArea[2], CultureInfo.InvariantCulture);
                mapEnd.Y = float.Parse(newArea[3], CultureInfo.InvariantCulture);
            }

            zoom = Utils.findFloatValue(this.script, "ZOOM", 900);
            offsetY = Utils.findFloatValue(this.script, "OFFSETY", 0);

            // Ends in the idle animation; on arcade levels this also sets the camera bounds.
            this.reset();
        }

        public MachineTeleport(ModelGameObject gameObject)
            : base(gameObject)
        {

        }

        /// <summary>
        /// showFadeOut makes each activation start the fade only once. The two particle flags make
        /// the in and out effects play once per activation. The entry clears its exit's flag
        /// directly, which is possible because both are the same class.
        /// </summary>
        private bool showFadeOut = false;
        private bool wasInParticlePlayed = false;
        private bool wasOutParticlePlayed = false;
        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            if (isEntry)
            {
                // The casts assume the IDs point at a panel and a teleport.
                if(panel == null)
                    panel = (MachineTeleportPanel)level.machineLayer.map[panelID];

                if (teleportOut == null)
                    teleportOut = (MachineTeleport)level.machineLayer.map[teleportOutID];

                if (animation == idle && !level.player.die && !level.player.dead && CollisionUtils.isUnder(world + collisionBox.center, level.player.world + level.player.collisionBox.center, 100, 200) && level.player.direction == Direction.Left)
                {
                    level.actionButtonMarker.markerActive = true;
                    level.actionButtonMarker.show(this.WorldCenter + new Vector3(-96, -115, 0));

                    if (InputModule.Get.MainController.getBool(TheGame.ActionSpecial, true))
                    {
                        level.player.DisableMovement = true;
                        level.player.velocity = Vector2.Zero;
                        animation = idleToActive;
                        nextAnimation = active;

                        panel.Activate();

                        // Walk target for the teleport animation: the teleport centre, minus the
                        // player's collision-centre offset, minus 50.
                        level.player.playerTeleport.targetX = this.WorldCenter.X - level.player.collisionBox.center.X - 50;
                        level.player.playerTeleport.execute(level.player.getPlayerState());


                        showFadeOut = true;
                        teleportOut.wasOutParticlePlayed = false;
                        wasInParticlePlayed = false;
                    }
                }
                if (animation == active && !wasInParticlePlayed)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("teleportIn", this.world + new Vector3(44, 122, 0));
                    level.playSound("Teleport_In", this.WorldCenter);
                    wasInParticlePlayed = true;
                }
                // Only once the active animation has run more than 2 s; showFadeOut then blocks a
                // second fade.
                if (animation == active && this.animationTime > 2 && showFadeOut)
                {
                    showFadeOut = false;
                    TheGame.Get.gameScreenFadeInOut.Enabled = true;
                    TheGame.Get.gameScreenFadeInOut.show(TeleportPlayerIn);
                }
            }
            else
            {
                // Exit side: the out particle plays after 1.5 s and the return to idle begins
                // after 3 s of the active animation.
                if (animation == active && this.animationTime > 3)
                {
                    animation = activeToIdle;
                    nextAnimation = idle;
                }

                if(animation == active && this.animationTime > 1.5f && !wasOutParticlePlayed)
                {
                    wasOutParticlePlayed = true;
                    TheGame.Get.ParticleManager.TriggerParticle("teleportOut", this.world + new Vector3(44, 122, 0));
                    level.playSound("Teleport_Out", this.WorldCenter);
                }
            }
        }

        public void TeleportPlayerIn()
        {
            // The player appears at the exit's centre, offset by (-50, 80).
            level.player.world = this.teleportOut.WorldCenter + new Vector3(-50, 80, 0);

            level.levelScreenCamera.setPlayerRespawnCamera((int)zoom, (int)offsetY);
            level.levelScreenCamera.mapStart = mapStart * 100;
            level.levelScreenCamera.mapEnd = mapEnd * 100;

            // Starting the exit's active animation drives its own out effect and its later return
            // to idle.
            teleportOut.Activate();

            TheGame.Get.gameScreenFadeInOut.hide(TeleportPlayerOut);
        }

        public void TeleportPlayerOut()
        {
            level.player.playerTeleport.TeleportOut();
        }

        public void Activate()
        {
            animation = active;
        }

        public override void reset()
        {
            base.reset();
            animation = idle;
            showFadeOut = false;

            // On arcade levels, the camera bounds go back to the level definition's first two
            // mapArea entries, with Z set to 0.
            if(level.isArcadeLevel())
            {
                Level.Get.levelScreenCamera.mapStart = new Vector3(level.getLevelDefinition().mapArea[0], 0);
                Level.Get.levelScreenCamera.mapEnd = new Vector3(level.getLevelDefinition().mapArea[1], 0);
            }
        }

        /// <summary>
        /// The panel shown next to an entry teleport: it idles until Activate, then plays
        /// idleToActive followed by active, and reset returns it to idle.
        /// </summary>
        public class MachineTeleportPanel : Machine
        {
            private AnimationDefinition idle;
            private AnimationDefinition idleToActive;
            private AnimationDefinition active;

            public MachineTeleportPanel(ModelGameObject gameObject)
                : base(gameObject)
            {
            }

            public override void LoadContentForMachine()
            {
                base.LoadContentForMachine();

                this.idle = loadAnimation("Idle");
                this.idleToActive = loadAnimation("Idle_To_Active");
                this.active = loadAnimation("Active");

                this.animation = idle;
            }

            public void Activate()
            {
                animation = idleToActive;
                nextAnimation = active;
            }

            public override void reset()
            {
                base.reset();
                animation = idle;
            }
        }
    }
}
