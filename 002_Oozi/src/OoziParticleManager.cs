/*
 * Loads a fixed catalogue of particle effects from the content pipeline, registers each one under
 * a string key and a single draw layer, and runs them through a trigger, update and render cycle.
 * Game code only queues triggers by name and position. PrepareParticlesForDrawing fires the queued
 * triggers and then runs UpdateParticles, either inline or on a worker thread that it wakes
 * through syncEvent. The preparingParticlesForDrawing flag is shared by those paths and Draw: it
 * is set before the update pass and cleared at its end, and Draw waits until it is false before
 * rendering a layer. A configuration switch turns on a development mode that scans the effect
 * folder and lets an effect be browsed and fired with the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectMercury;
using ProjectMercury.Renderers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;
using System.Threading;
using System.IO;
using Microsoft.Xna.Framework.Input;

namespace Oozi
{
    /// <summary>
    /// Extends the library's ParticleEffectManager. Its own collection, reached through Add,
    /// Contains, this[i], Count and foreach, holds every registered effect, while the fields below
    /// index the same effects by name and by layer.
    /// </summary>
    public class OoziParticleManager : ParticleEffectManager
    {
        /// <summary>
        /// Starts unsignalled. PrepareParticlesForDrawing sets it to wake the worker thread, and
        /// the worker resets it itself, because a ManualResetEvent stays signalled until Reset is
        /// called.
        /// </summary>
        public ManualResetEvent syncEvent = new ManualResetEvent(false);
        /// <summary>
        /// Name-to-effect lookup used when queued triggers are fired. Dictionary.Add throws on a
        /// repeated key, so every name passed to CreateParticleEffect must be unique.
        /// </summary>
        private Dictionary<string, ParticleEffect> particleEffects = new Dictionary<string, ParticleEffect>();
        /// <summary>
        /// Pending trigger names, kept in step with queueWorld: entry i of one list belongs to
        /// entry i of the other, and both lists are cleared together once fired. The 100 is only an
        /// initial capacity, and the lists grow past it.
        /// </summary>
        private List<string> queue = new List<string>(100);
        /// <summary>
        /// Trigger positions matching queue by index, stored exactly as the callers pass them.
        /// </summary>
        private List<Vector2> queueWorld = new List<Vector2>(100);

        /// <summary>
        /// Layer values run from 0 for AfterBackgrounds to 8 for Distortion, so NumLayers is 9 and
        /// serves as the layer count. A member's int value is both the index into
        /// particleEffectsByLayer and the value stamped on each emitter.
        /// </summary>
        public enum DrawLayer { AfterBackgrounds, AfterBoss, AfterNeutrals, BeforeFruit, BeforePlayer, AfterPlayer, AfterLevel, AfterMenu, Distortion, NumLayers };

        /// <summary>
        /// One list per DrawLayer value, indexed by the layer's int. Update and Draw walk only the
        /// list for the layer they are given.
        /// </summary>
        protected List<List<ParticleEffect>> particleEffectsByLayer = new List<List<ParticleEffect>>();

        /// <summary>
        /// Every effect is loaded here at construction, so the content must be loadable by the time
        /// the manager is created. The BillboardRenderer passed to the base is later cast back from
        /// Renderer to set its draw layer and to advance frames.
        /// </summary>
        public OoziParticleManager()
            : base(new BillboardRenderer())
        {
            // Creates the nine per-layer lists before any effect is registered.
            // CreateParticleEffect indexes particleEffectsByLayer by layer and would throw on an
            // empty outer list.
            for (int i = 0; i < (int)DrawLayer.NumLayers; i++)
            {
                particleEffectsByLayer.Add(new List<ParticleEffect>());
            }

            // The two-argument calls take an explicit asset path and fall back to the BeforePlayer
            // layer. The key on the left is the string TriggerParticle callers must pass, and it
            // can differ from the file name, as "arcade10" does here.
            CreateParticleEffect("arcade10", "Particles/EffectLibrary/ARCADE_Pkt_10");
            CreateParticleEffect("arcade50", "Particles/EffectLibrary/ARCADE_Pkt_50");
            CreateParticleEffect("arcade100", "Particles/EffectLibrary/ARCADE_Pkt_100");

            // The star collect keys drop the leading underscore of their file names and keep the
            // default layer.
            CreateParticleEffect("starCollectYellow", "Particles/EffectLibrary/_Star_Collect_Yellow");
            CreateParticleEffect("starCollectRed", "Particles/EffectLibrary/_Star_Collect_Red");
            CreateParticleEffect("starCollectBlue", "Particles/EffectLibrary/_Star_Collect_Blue");
            CreateParticleEffect("starCollectGreen", "Particles/EffectLibrary/_Star_Collect_Green");

            // The collect, land and fall sets come in four colours each; only the fall set below
            // overrides the layer.
            CreateParticleEffect("fallingStarCollectYellow", "Particles/EffectLibrary/FallingStar_Collect_Yellow");
            CreateParticleEffect("fallingStarCollectBlue", "Particles/EffectLibrary/FallingStar_Collect_Blue");
            CreateParticleEffect("fallingStarCollectRed", "Particles/EffectLibrary/FallingStar_Collect_Red");
            CreateParticleEffect("fallingStarCollectGreen", "Particles/EffectLibrary/FallingStar_Collect_Green");

            CreateParticleEffect("fallingStarLandYellow", "Particles/EffectLibrary/FallingStar_Land_Yellow");
            CreateParticleEffect("fallingStarLandBlue", "Particles/EffectLibrary/FallingStar_Land_Blue");
            CreateParticleEffect("fallingStarLandRed", "Particles/EffectLibrary/FallingStar_Land_Red");
            CreateParticleEffect("fallingStarLandGreen", "Particles/EffectLibrary/FallingStar_Land_Green");

            // These four pass AfterNeutrals, so they are updated and rendered in that layer's pass
            // instead of the BeforePlayer default used by the neighbouring groups.
            CreateParticleEffect("fallingStarFallYellow", "Particles/EffectLibrary/FallingStar_Fall_Yellow", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("fallingStarFallBlue", "Particles/EffectLibrary/FallingStar_Fall_Blue", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("fallingStarFallRed", "Particles/EffectLibrary/FallingStar_Fall_Red", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("fallingStarFallGreen", "Particles/EffectLibrary/FallingStar_Fall_Green", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("starSecretCollect", "Particles/EffectLibrary/Star_Secret_Collect");

            // The keys spell "environmental" while the asset paths keep the files' own spelling;
            // lookups use the key only.
            CreateParticleEffect("environmental01", "Particles/EffectLibrary/_enviromental_01");
            CreateParticleEffect("environmental02", "Particles/EffectLibrary/_enviromental_02");
            CreateParticleEffect("environmental03", "Particles/EffectLibrary/_enviromental_03");
            CreateParticleEffect("environmental04", "Particles/EffectLibrary/_enviromental_04");
            CreateParticleEffect("environmental05", "Particles/EffectLibrary/_enviromental_05");
           
            // Player effects mix the default layer with an explicit BeforePlayer. Passing
            // BeforePlayer explicitly gives the same result as the two-argument overload.
            CreateParticleEffect("playerHit", "Particles/EffectLibrary/_Player_Hit");
            CreateParticleEffect("playerHitGroundUp", "Particles/EffectLibrary/_Player_HitGround_Up");
            CreateParticleEffect("playerLand", "Particles/EffectLibrary/_Player_Land");
            CreateParticleEffect("playerRun", "Particles/EffectLibrary/_Player_Move");
            CreateParticleEffect("playerDoubleJump", "Particles/EffectLibrary/_Player_DoubleJump", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerDoubleJumpJump", "Particles/EffectLibrary/_Player_DoubleJump_Jump", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerLianaCatch", "Particles/EffectLibrary/_Player_LianaCatch", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerLianaDown", "Particles/EffectLibrary/_Player_LianaDown", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerLianaUp", "Particles/EffectLibrary/_Player_LianaUp", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerRemove", "Particles/EffectLibrary/_Player_Remove");
            CreateParticleEffect("playerRespawn", "Particles/EffectLibrary/_Player_Respawn");
            CreateParticleEffect("playerSlide", "Particles/EffectLibrary/_Player_Slide");

            // The stomp fall and stomp start effects go to AfterPlayer, while the stomp land
            // effect stays on the default BeforePlayer layer.
            CreateParticleEffect("playerStompFall", "Particles/EffectLibrary/_Player_Stomp_Fall", (int)DrawLayer.AfterPlayer);
            CreateParticleEffect("playerStompStart", "Particles/EffectLibrary/_Player_Stomp_Start", (int)DrawLayer.AfterPlayer);
            CreateParticleEffect("playerStompLand", "Particles/EffectLibrary/_Player_Stomp_Land");
            CreateParticleEffect("playerExtraHealth", "Particles/EffectLibrary/_Player_ExtraHealth");

            CreateParticleEffect("playerImmortal", "Particles/EffectLibrary/_Player_Immortal", (int)DrawLayer.BeforePlayer);

            // The water in, out and bubble effects keep the BeforePlayer default.
            CreateParticleEffect("waterIn", "Particles/EffectLibrary/Water_In");
            CreateParticleEffect("waterOut", "Particles/EffectLibrary/Water_Out");
            CreateParticleEffect("waterBubbleHide", "Particles/EffectLibrary/WaterBobble_Hide");
            CreateParticleEffect("waterBubbleShow", "Particles/EffectLibrary/WaterBobble_Show");

            CreateParticleEffect("waspFly", "Particles/EffectLibrary/Wasp_Fly", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("acornFall", "Particles/EffectLibrary/Acorn_Fall");
            CreateParticleEffect("acornRemove", "Particles/EffectLibrary/Acorn_Remove");
            CreateParticleEffect("acornStart", "Particles/EffectLibrary/Acorn_Start");

            CreateParticleEffect("snail04Start", "Particles/EffectLibrary/Snail_04_Start");
            CreateParticleEffect("snail04Move", "Particles/EffectLibrary/Snail_04_Move");
            CreateParticleEffect("snail04Wonder", "Particles/EffectLibrary/Snail_04_Wonder");

            CreateParticleEffect("hedgehogRemove", "Particles/EffectLibrary/Hedgehog_Remove");

            CreateParticleEffect("enemySpawnLeft", "Particles/EffectLibrary/Enemy_Spawn_Left");
            CreateParticleEffect("enemySpawnRight", "Particles/EffectLibrary/Enemy_Spawn_Right");
            CreateParticleEffect("waspRemove", "Particles/EffectLibrary/Wasp_Remove");
            CreateParticleEffect("enemyLand", "Particles/EffectLibrary/Enemy_Land");
            CreateParticleEffect("spiderHang", "Particles/EffectLibrary/Spider_Hang");
            // Explicit layers within one enemy group range over BeforePlayer and AfterNeutrals.
            // Each effect's layer decides which Update and Draw pass touches it.
            CreateParticleEffect("metalSnailDead", "Particles/EffectLibrary/MetalSnail_Dead", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("fishJump", "Particles/EffectLibrary/Fish_Jump", (int)DrawLayer.AfterNeutrals);

            // Warning effects come as separate left and right keys. In this boss group only the
            // ammo fall and immortal effects get AfterNeutrals.
            CreateParticleEffect("w1BossFlyWarningLeft", "Particles/EffectLibrary/W1_Boss_Fly_Warning_Left");
            CreateParticleEffect("w1BossFlyWarningRight", "Particles/EffectLibrary/W1_Boss_Fly_Warning_Right");
            CreateParticleEffect("w1BossLand", "Particles/EffectLibrary/W1_Boss_Land");
            CreateParticleEffect("w1BossShieldIn", "Particles/EffectLibrary/W1_Boss_Shield_In");
            CreateParticleEffect("w1BossShieldOut", "Particles/EffectLibrary/W1_Boss_Shield_Out");
            CreateParticleEffect("w1BossHit", "Particles/EffectLibrary/W1_Boss_Hit");
            CreateParticleEffect("w1BossStomp", "Particles/EffectLibrary/W1_Boss_Stomp");
            CreateParticleEffect("w1BossAmmoFall", "Particles/EffectLibrary/W1_BossAmmo_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w1BossAmmoRemove", "Particles/EffectLibrary/W1_BossAmmo_Remove");
            CreateParticleEffect("w1BossAmmoShow", "Particles/EffectLibrary/W1_BossAmmo_Show");
            CreateParticleEffect("w1BossImmortal", "Particles/EffectLibrary/W1_Boss_Immortal", (int)DrawLayer.AfterNeutrals);

            // Keys in this file mix camelCase and underscored file-style names. TriggerParticle
            // needs the exact string, case included, because the dictionary uses the default
            // case-sensitive string comparer.
            CreateParticleEffect("Box_toWater", "Particles/EffectLibrary/Box_toWater");
            CreateParticleEffect("Box_WaterMove", "Particles/EffectLibrary/Box_WaterMove");

            CreateParticleEffect("markerShow", "Particles/EffectLibrary/Marker_Show");

            // Both checkpoint start effects pass BeforePlayer explicitly, which matches the
            // default anyway.
            CreateParticleEffect("checkpointStart", "Particles/EffectLibrary/Checkpoint_Start", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("arcadeCheckpointStart", "Particles/EffectLibrary/ARCADE_Checkpoint_Start", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("groundBreak", "Particles/EffectLibrary/Ground_Break_01");

            // AfterLevel effects are updated in UpdateParticles after the player layers, and drawn
            // whenever Draw is called with that layer.
            CreateParticleEffect("boxLand", "Particles/EffectLibrary/Box_Land", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("boxStart", "Particles/EffectLibrary/Box_Start", (int)DrawLayer.AfterLevel);

            CreateParticleEffect("platformMove", "Particles/EffectLibrary/PlatformMove_W01", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("platformJump", "Particles/EffectLibrary/PlatformJump_W01_Start", (int)DrawLayer.AfterLevel);

            CreateParticleEffect("boxWaterIdle", "Particles/EffectLibrary/Box_Water_Idle", (int)DrawLayer.AfterLevel);


            // For Distortion-layer effects, Update raises GraphicsModule's DistortionUsed flag
            // while any of them has live particles, and ParticleDistorter draws this layer.
            CreateParticleEffect("stompDistortion", "Particles/EffectLibrary/tmp_shockWave", (int)DrawLayer.Distortion);
            CreateParticleEffect("shockWaveSmall", "Particles/EffectLibrary/tmp_shockWaveSmall", (int)DrawLayer.Distortion);
            CreateParticleEffect("shockWaveVerySmall", "Particles/EffectLibrary/tmp_shockWaveVerySmall", (int)DrawLayer.Distortion);

            CreateParticleEffect("teleport", "Particles/EffectLibrary/_Teleport");

            // AfterMenu is the only layer updated while the game is paused, because
            // UpdateParticles updates it outside the pause check.
            CreateParticleEffect("menu_A", "Particles/EffectLibrary/Gui_Button_A", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_B", "Particles/EffectLibrary/Gui_Button_B", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_HealthRemove", "Particles/EffectLibrary/Gui_Health_Remove", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_Checkbox", "Particles/EffectLibrary/Gui_Checkbox", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_BarAdd", "Particles/EffectLibrary/Gui_ProgressBar_Add", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_BarRemove", "Particles/EffectLibrary/Gui_ProgressBar_Remove", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_ExtraHealth", "Particles/EffectLibrary/Gui_ExtraHealth", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_TimeAdd", "Particles/EffectLibrary/Gui_Time_Add", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_Star", "Particles/EffectLibrary/menu_Star_Collect_Yellow", (int)DrawLayer.AfterMenu);
            CreateParticleEffect("menu_StarSmallAdd", "Particles/EffectLibrary/Gui_StarSmall_Add", (int)DrawLayer.AfterMenu);

            // Enemy hit and remove effects take the default layer.
            CreateParticleEffect("enemyHit", "Particles/EffectLibrary/_Enemy_Hit");
            CreateParticleEffect("enemyRemove", "Particles/EffectLibrary/_Enemy_Remove");
            CreateParticleEffect("enemyRemoveStomp", "Particles/EffectLibrary/Enemy_Remove_STOMP");
            CreateParticleEffect("hookCatch", "Particles/EffectLibrary/Hook_Catch");
            CreateParticleEffect("hookRelease", "Particles/EffectLibrary/Hook_Release");

            // W02
            CreateParticleEffect("rockMonsterFly", "Particles/EffectLibrary/W2_RockMonster_Fly", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rockMonsterHit", "Particles/EffectLibrary/W2_RockMonster_Hit", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rockMonsterPunch", "Particles/EffectLibrary/W2_RockMonster_Punch", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rockMonsterCrash", "Particles/EffectLibrary/W2_RockMonster_Crash", (int)DrawLayer.BeforePlayer);
            // "playerGroundWater" is also chosen by TriggerPlayerRunParticle in place of
            // "playerRun" on slippery ground in world 3.
            CreateParticleEffect("playerGroundWater", "Particles/EffectLibrary/_Player_GroundWater");
            CreateParticleEffect("rockMonster05Remove", "Particles/EffectLibrary/W2_RockMonster_05_Remove");
            CreateParticleEffect("rockMonster05Run", "Particles/EffectLibrary/W2_RockMonster_05_Run", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("rockMonster05See", "Particles/EffectLibrary/W2_RockMonster_05_See");
            CreateParticleEffect("W02environmental01", "Particles/EffectLibrary/W02_Environmental_01");
            // The background variants use AfterBackgrounds, the first layer updated in
            // UpdateParticles. The front variants below take the default.
            CreateParticleEffect("environmentalW02Bgr01", "Particles/EffectLibrary/W02_Bgr_Environmental_01", (int)DrawLayer.AfterBackgrounds);
            CreateParticleEffect("W2_Enviro_Front_01", "Particles/EffectLibrary/W2_Enviro_Front_01");
            CreateParticleEffect("W2_Enviro_Front_02", "Particles/EffectLibrary/W2_Enviro_Front_02");
            CreateParticleEffect("W2_Enviro_Front_03", "Particles/EffectLibrary/W2_Enviro_Front_03");
            CreateParticleEffect("W2_Enviro_Front_04", "Particles/EffectLibrary/W2_Enviro_Front_04");
            CreateParticleEffect("W2_Enviro_Front_05", "Particles/EffectLibrary/W2_Enviro_Front_05");
            CreateParticleEffect("W2_Enviro_Back_01", "Particles/EffectLibrary/W2_Enviro_Back_01", (int)DrawLayer.AfterBackgrounds);
            CreateParticleEffect("W2_Enviro_Back_02", "Particles/EffectLibrary/W2_Enviro_Back_02", (int)DrawLayer.AfterBackgrounds);

            // Wall-jump effects come as separate left and right keys. The direction is chosen by
            // which key a caller queues, not by any parameter here.
            CreateParticleEffect("playerWallIdleLeft", "Particles/EffectLibrary/_Player_WallJump_Idle_Left", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerWallIdleRight", "Particles/EffectLibrary/_Player_WallJump_Idle_Right", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerWallStart", "Particles/EffectLibrary/_Player_WallJump_Start", (int)DrawLayer.BeforePlayer);
            // "playerIce" is also chosen by TriggerPlayerRunParticle in place of "playerRun" on
            // slippery ground in world 2.
            CreateParticleEffect("playerIce", "Particles/EffectLibrary/_Player_Ice_02", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerWallJumpLeft", "Particles/EffectLibrary/_Player_WallJump_Left", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerWallJumpRight", "Particles/EffectLibrary/_Player_WallJump_Right", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerPlatformJumpW02", "Particles/EffectLibrary/_Player_PlatformJump_W02", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("playerHitGroundUpW02", "Particles/EffectLibrary/_Player_HitGround_Up_W02");
            CreateParticleEffect("playerSlideW02", "Particles/EffectLibrary/_Player_Slide_W02");
            CreateParticleEffect("playerLavaDead", "Particles/EffectLibrary/_Player_LavaDead");
            CreateParticleEffect("playerLavaSmoke", "Particles/EffectLibrary/_Player_LavaSmoke");

            // The key "bombTrail" loads the asset "W2_BombTrial"; lookups use the key only.
            CreateParticleEffect("bombWallRemove", "Particles/EffectLibrary/W2_BombWall_Remove");
            CreateParticleEffect("bombRemove", "Particles/EffectLibrary/W2_Bomb_Remove");
            CreateParticleEffect("bombTrail", "Particles/EffectLibrary/W2_BombTrial");

            CreateParticleEffect("batFly", "Particles/EffectLibrary/W2_Bat_Fly", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("batRemove", "Particles/EffectLibrary/W2_Bat_Remove", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("iceBreak01", "Particles/EffectLibrary/Ice_Break_01");
            CreateParticleEffect("w2spikeballMove", "Particles/EffectLibrary/W2_SpikeBall_Move", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w2platformJumpIdle", "Particles/EffectLibrary/W2_PlatformJump_Idle", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("w2platformJumpStart", "Particles/EffectLibrary/W2_PlatformJump_Start", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("w2platformJumpStomp", "Particles/EffectLibrary/W2_PlatformJump_Stomp", (int)DrawLayer.AfterLevel);

            CreateParticleEffect("icicleFall", "Particles/EffectLibrary/W2_Icicle_Fall");
            CreateParticleEffect("icicleRemove", "Particles/EffectLibrary/W2_Icicle_Remove");
            CreateParticleEffect("icicleStart", "Particles/EffectLibrary/W2_Icicle_Start");

            CreateParticleEffect("geyserActive", "Particles/EffectLibrary/W2_Geyser_Active");
            CreateParticleEffect("geyserWarning", "Particles/EffectLibrary/W2_Geyser_Warning");

            // The whole ice ammo set sits on BeforePlayer.
            CreateParticleEffect("iceAmmoIdle", "Particles/EffectLibrary/W2_iceAmmo_Idle", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("iceAmmoRemove", "Particles/EffectLibrary/W2_iceAmmo_Remove", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("iceAmmoStart", "Particles/EffectLibrary/W2_iceAmmo_Start", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("iceMonsterFly", "Particles/EffectLibrary/W2_IceMonster_Fly", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("iceMonsterHit", "Particles/EffectLibrary/W2_IceMonster_Hit", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("iceMonsterPunch", "Particles/EffectLibrary/W2_IceMonster_Punch", (int)DrawLayer.BeforePlayer);

            // Effects of one object can spread over layers: the rolling stone idle effect uses
            // AfterNeutrals, while its remove and spawn effects use BeforePlayer.
            CreateParticleEffect("rollingStoneIdle", "Particles/EffectLibrary/W2_RollingStone_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("rollingStoneRemove", "Particles/EffectLibrary/W2_RollingStone_Remove", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rollingStoneSpawnLeft", "Particles/EffectLibrary/W2_RollingStone_Spawn_Left", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rollingStoneSpawnRight", "Particles/EffectLibrary/W2_RollingStone_Spawn_Right", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("fallingStoneFall", "Particles/EffectLibrary/W2_FallingStone_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("fallingStoneRemove", "Particles/EffectLibrary/W2_FallingStone_Remove", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("greenAmmoRemove", "Particles/EffectLibrary/W2_GreenAmmo_Remove", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("greenAmmoFall", "Particles/EffectLibrary/W2_GreenAmmo_Fall", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("fireAmmoRemove", "Particles/EffectLibrary/W2_fireAmmo_Remove", (int)DrawLayer.BeforePlayer);
            // The key says Fall while the asset path ends in Idle; callers use the key.
            CreateParticleEffect("fireAmmoFall", "Particles/EffectLibrary/W2_fireAmmo_Idle", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("rockAmmoRemove", "Particles/EffectLibrary/W2_RockAmmo_Remove", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rockAmmoFall", "Particles/EffectLibrary/W2_RockAmmo_Fall", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rockAmmoStart", "Particles/EffectLibrary/W2_RockAmmo_Start", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("lavaBallJump", "Particles/EffectLibrary/W2_LavaBall_Jump", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("lavaIn", "Particles/EffectLibrary/W2_Lava_In");
            CreateParticleEffect("lavaOut", "Particles/EffectLibrary/W2_Lava_Out");

            // The land effect uses BeforePlayer, while fall, fly and remove use AfterNeutrals.
            CreateParticleEffect("rockUpFall", "Particles/EffectLibrary/W2_RockUp_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("rockUpFly", "Particles/EffectLibrary/W2_RockUp_Fly", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("rockUpLand", "Particles/EffectLibrary/W2_RockUp_Land", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("rockUpRemove", "Particles/EffectLibrary/W2_RockUp_Remove", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("movingGroundImpact", "Particles/EffectLibrary/W2_MovingGround_Impact", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("movingGroundImpact2", "Particles/EffectLibrary/W2_MovingGround_Impact_02", (int)DrawLayer.AfterLevel);

            CreateParticleEffect("platformJumpIceRemove", "Particles/EffectLibrary/W2_PlatformJump_02_IceRemove", (int)DrawLayer.AfterLevel);

            CreateParticleEffect("bombLand", "Particles/EffectLibrary/W2_Bomb_Land");
            CreateParticleEffect("bombFall", "Particles/EffectLibrary/W2_Bomb_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("bombThrow", "Particles/EffectLibrary/W2_Bomb_Throw", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("platformMoveMove", "Particles/EffectLibrary/W2_PlatformMove_Move", (int)DrawLayer.AfterNeutrals);

            // AfterBoss is used only by the attack, land and punch-ground effects in this block,
            // so its list holds just these three.
            CreateParticleEffect("bossAttack01", "Particles/EffectLibrary/W2_Boss_Attack_01", (int)DrawLayer.AfterBoss);

            CreateParticleEffect("bossHit", "Particles/EffectLibrary/W2_Boss_Hit", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("bossImpactFall", "Particles/EffectLibrary/W2_Boss_ImpactFall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("bossImpactLand", "Particles/EffectLibrary/W2_Boss_ImpactLand", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("bossLand", "Particles/EffectLibrary/W2_Boss_Land", (int)DrawLayer.AfterBoss);
            CreateParticleEffect("bossPunchGround", "Particles/EffectLibrary/W2_Boss_PunchGround", (int)DrawLayer.AfterBoss);

            CreateParticleEffect("bossArenaGroundWarning", "Particles/EffectLibrary/W2_BossArena_GroundWarning_01", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("bossArenaGroundWarning2", "Particles/EffectLibrary/W2_BossArena_GroundWarning_02", (int)DrawLayer.AfterLevel);

            // Uses the name-plus-layer overload, so the asset path becomes
            // "Particles/EffectLibrary/_Player_SlideLow".
            CreateParticleEffect("_Player_SlideLow", (int)DrawLayer.AfterPlayer);


            // "debug" loads like any other effect and sits in the AfterLevel list.
            CreateParticleEffect("debug", "Particles/EffectLibrary/Debug", (int)DrawLayer.AfterLevel);

            // W03
            CreateParticleEffect("playerWallIdleLeftW03", "Particles/EffectLibrary/_Player_WallJump_Idle_Left_W03", (int)DrawLayer.BeforePlayer);
            // The W03 suffix keeps these keys distinct from the earlier wall-jump keys; a repeated
            // key would make Dictionary.Add throw.
            CreateParticleEffect("playerWallIdleRightW03", "Particles/EffectLibrary/_Player_WallJump_Idle_Right_W03", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerWallStartW03", "Particles/EffectLibrary/_Player_WallJump_Start_W03", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerWallJumpLeftW03", "Particles/EffectLibrary/_Player_WallJump_Left_W03", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerWallJumpRightW03", "Particles/EffectLibrary/_Player_WallJump_Right_W03", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("playerHitGroundUpW03", "Particles/EffectLibrary/_Player_HitGround_Up_W03");
            CreateParticleEffect("playerAcidDead", "Particles/EffectLibrary/_Player_AcidDead");
            CreateParticleEffect("radioactiveMonsterRemove", "Particles/EffectLibrary/W3_RadioactiveMonster_Remove");
            CreateParticleEffect("acidIn", "Particles/EffectLibrary/W3_Acid_In");
            CreateParticleEffect("acidOut", "Particles/EffectLibrary/W3_Acid_Out");

            CreateParticleEffect("radioactiveBallStart", "Particles/EffectLibrary/W3_RadioactiveBall_Start", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("radioactiveBallFall", "Particles/EffectLibrary/W3_RadioactiveBall_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("radioactiveBallRemove", "Particles/EffectLibrary/W3_RadioactiveBall_Remove", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("radioactiveBallLand", "Particles/EffectLibrary/W3_RadioactiveBall_Land", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("radioactiveBallMove", "Particles/EffectLibrary/W3_RadioactiveBall_Move", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("radioactiveBall02Remove", "Particles/EffectLibrary/W3_RadioactiveBall_02_Remove", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("radioactiveBall02Idle", "Particles/EffectLibrary/W3_RadioactiveBall_02_Idle", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("radioactiveBubbleRemove", "Particles/EffectLibrary/W3_RadioactiveBubble_01_Remove", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("radioactiveBubbleShow", "Particles/EffectLibrary/W3_RadioactiveBubble_01_Show", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("radioactiveBubble02Remove", "Particles/EffectLibrary/W3_RadioactiveBubble_02_Remove", (int)DrawLayer.BeforePlayer);
            CreateParticleEffect("radioactiveBubble02Jump", "Particles/EffectLibrary/W3_RadioactiveBubble_02_Jump", (int)DrawLayer.BeforePlayer);

            CreateParticleEffect("boxAcidIdle", "Particles/EffectLibrary/W3_Box_Water_Idle", (int)DrawLayer.AfterNeutrals);

            // Gas effects exist per direction and variant, all on the default layer.
            CreateParticleEffect("W3_Gas_Down_01", "Particles/EffectLibrary/W3_Gas_Down_01");
            CreateParticleEffect("W3_Gas_Down_02", "Particles/EffectLibrary/W3_Gas_Down_02");
            CreateParticleEffect("W3_Gas_Left_01", "Particles/EffectLibrary/W3_Gas_Left_01");
            CreateParticleEffect("W3_Gas_Left_02", "Particles/EffectLibrary/W3_Gas_Left_02");
            CreateParticleEffect("W3_Gas_Right_01", "Particles/EffectLibrary/W3_Gas_Right_01");
            CreateParticleEffect("W3_Gas_Right_02", "Particles/EffectLibrary/W3_Gas_Right_02");

            CreateParticleEffect("energyBallIdle", "Particles/EffectLibrary/W3_EnergyBall_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("energyBallStart", "Particles/EffectLibrary/W3_EnergyBall_Start");
            CreateParticleEffect("energyBallRemove", "Particles/EffectLibrary/W3_EnergyBall_Remove", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("energyBall02Idle", "Particles/EffectLibrary/W3_EnergyBall_02_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("energyBall02Start", "Particles/EffectLibrary/W3_EnergyBall_02_Start");
            CreateParticleEffect("energyBall02Remove", "Particles/EffectLibrary/W3_EnergyBall_02_Remove", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("bioAmmoIdle", "Particles/EffectLibrary/W3_BioAmmo_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("bioAmmoRemove", "Particles/EffectLibrary/W3_BioAmmo_Remove", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("biohazardMonster05Hang", "Particles/EffectLibrary/W3_BiohazardMonster_05_Hang", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("biohazardMonster05Jump", "Particles/EffectLibrary/W3_BiohazardMonster_05_Jump", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("biohazardMonster05Land", "Particles/EffectLibrary/W3_BiohazardMonster_05_Land", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("biohazardMonsterExplode", "Particles/EffectLibrary/W3_BiohazardMonster_Explode", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("jumpEnemyJump", "Particles/EffectLibrary/W3_JumpEnemy_Jump");
            CreateParticleEffect("jumpEnemyStomp", "Particles/EffectLibrary/W3_JumpEnemy_Stomp");

            CreateParticleEffect("playerPlatformJumpW03", "Particles/EffectLibrary/_Player_PlatformJump_W03");

            CreateParticleEffect("playerHideIn", "Particles/EffectLibrary/_Player_HideIn");
            CreateParticleEffect("playerHideOut", "Particles/EffectLibrary/_Player_HideOut");

            CreateParticleEffect("playerElectroDead", "Particles/EffectLibrary/_Player_ElectroDead");

            CreateParticleEffect("alertLightStart", "Particles/EffectLibrary/W3_AlertLight_Start");
            CreateParticleEffect("button01Pressed", "Particles/EffectLibrary/W3_Button_01_Pressed");
            CreateParticleEffect("button02Pressed", "Particles/EffectLibrary/W3_Button_02_Pressed");
            CreateParticleEffect("button03Pressed", "Particles/EffectLibrary/W3_Button_03_Pressed");
            CreateParticleEffect("cameraStart", "Particles/EffectLibrary/W3_Camera_Start");
            CreateParticleEffect("doorClose", "Particles/EffectLibrary/W3_Door_Close", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("doorOpen", "Particles/EffectLibrary/W3_Door_Open", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("restrictedAreaReset", "Particles/EffectLibrary/W3_RestrictedArea_Reset");
            CreateParticleEffect("robot04Run", "Particles/EffectLibrary/W3_Robot_04_Run", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("robot05Fall", "Particles/EffectLibrary/W3_Robot_05_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("robot05Idle", "Particles/EffectLibrary/W3_Robot_05_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("robot06Idle", "Particles/EffectLibrary/W3_Robot_06_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("spikeGroundShow", "Particles/EffectLibrary/W3_SpikeGround_Show");
            CreateParticleEffect("spikeWallLeftShow", "Particles/EffectLibrary/W3_SpikeWall_Left_Show");
            CreateParticleEffect("spikeWallRightShow", "Particles/EffectLibrary/W3_SpikeWall_Right_Show");
            CreateParticleEffect("teleportIn", "Particles/EffectLibrary/W3_Teleport_In");
            CreateParticleEffect("teleportOut", "Particles/EffectLibrary/W3_Teleport_Out");

            CreateParticleEffect("voltageGround", "Particles/EffectLibrary/W3_Voltage_Ground");
            CreateParticleEffect("voltageWarning", "Particles/EffectLibrary/W3_Voltage_Warning");

            CreateParticleEffect("voltageBallActive", "Particles/EffectLibrary/W3_VoltageBall_Active", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("voltageBallIdle", "Particles/EffectLibrary/W3_VoltageBall_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("voltageEnemyIdle", "Particles/EffectLibrary/W3_VoltageEnemy_Idle", (int)DrawLayer.AfterNeutrals);

            // The keys spell "radioactive" while the file names keep their own spelling.
            CreateParticleEffect("radioactivePoolIdle", "Particles/EffectLibrary/W3_RadioativePool_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("radioactivePool02Idle", "Particles/EffectLibrary/W3_RadioativePool_02_Idle", (int)DrawLayer.AfterNeutrals);

            // W3 Boss
            CreateParticleEffect("w3BossAmmoIdle", "Particles/EffectLibrary/W3_BossAmmo_Idle", (int)DrawLayer.AfterPlayer);
            // The W3 boss ammo effects use AfterPlayer, the same layer as the stomp fall and stomp
            // start effects.
            CreateParticleEffect("w3BossAmmoCollision", "Particles/EffectLibrary/W3_BossAmmo_Collision", (int)DrawLayer.AfterPlayer);
            CreateParticleEffect("w3BossAmmoRemove", "Particles/EffectLibrary/W3_BossAmmo_Remove", (int)DrawLayer.AfterPlayer);
            CreateParticleEffect("w3BossBounce", "Particles/EffectLibrary/W3_Boss_Bounce", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossCharge", "Particles/EffectLibrary/W3_Boss_Charge");
            CreateParticleEffect("w3BossFall", "Particles/EffectLibrary/W3_Boss_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossHit", "Particles/EffectLibrary/W3_Boss_Hit", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossJump", "Particles/EffectLibrary/W3_Boss_Jump", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossLand", "Particles/EffectLibrary/W3_Boss_Land");
            CreateParticleEffect("w3BossRolling", "Particles/EffectLibrary/W3_Boss_Rolling", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossShield", "Particles/EffectLibrary/W3_Boss_Shield", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossShieldIn", "Particles/EffectLibrary/W3_Boss_Shield_In", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossShieldOut", "Particles/EffectLibrary/W3_Boss_Shield_Out", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossShow", "Particles/EffectLibrary/W3_Boss_Show", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("w3BossStompJump", "Particles/EffectLibrary/W3_Boss_StompJump", (int)DrawLayer.AfterNeutrals);

            // The W3 environment effects take the default layer, unlike the W2 back variants on
            // AfterBackgrounds.
            CreateParticleEffect("W3_Enviro_01", "Particles/EffectLibrary/W3_Enviro_01");
            CreateParticleEffect("W3_Enviro_02", "Particles/EffectLibrary/W3_Enviro_02");
            CreateParticleEffect("W3_Enviro_03", "Particles/EffectLibrary/W3_Enviro_03");
            CreateParticleEffect("W3_Enviro_04", "Particles/EffectLibrary/W3_Enviro_04");
            CreateParticleEffect("W3_Enviro_05", "Particles/EffectLibrary/W3_Enviro_05");

            CreateParticleEffect("w3CrosshairShoot", "Particles/EffectLibrary/W3_Croshair_Shoot");

            CreateParticleEffect("Box_AcidMove", "Particles/EffectLibrary/Box_AcidMove");

            CreateParticleEffect("W3_RadioactiveEnemy_Hit", "Particles/EffectLibrary/W3_RadioactiveEnemy_Hit");
            CreateParticleEffect("W3_PlatformJump_Warning", "Particles/EffectLibrary/W3_PlatformJump_Warning");

            // W04
            CreateParticleEffect("_Player_Gas", "Particles/EffectLibrary/_Player_Gas");

            // W04 effects that pass no layer also land on BeforePlayer, through the default in the
            // two-argument overload.
            CreateParticleEffect("playerWallJumpIdleLeftW04", "Particles/EffectLibrary/_Player_WallJump_Idle_Left_W04");
            CreateParticleEffect("playerWallJumpIdleRightW04", "Particles/EffectLibrary/_Player_WallJump_Idle_Right_W04");
            CreateParticleEffect("playerWallJumpLeftW04", "Particles/EffectLibrary/_Player_WallJump_Left_W04");
            CreateParticleEffect("playerWallJumpRightW04", "Particles/EffectLibrary/_Player_WallJump_Right_W04");
            CreateParticleEffect("playerWallJumpStartW04", "Particles/EffectLibrary/_Player_WallJump_Start_W04");
            CreateParticleEffect("playerLianaCatch02", "Particles/EffectLibrary/_Player_LianaCatch_02");
            CreateParticleEffect("playerLianaUp02", "Particles/EffectLibrary/_Player_LianaUp_02");
            CreateParticleEffect("playerLianaDown02", "Particles/EffectLibrary/_Player_LianaDown_02");
            CreateParticleEffect("playerSlideW04", "Particles/EffectLibrary/_Player_Slide_W04");
            CreateParticleEffect("playerHitGroundUpW04", "Particles/EffectLibrary/_Player_HitGround_Up_W04");

            CreateParticleEffect("explodingEnemyExplode", "Particles/EffectLibrary/W4_ExplodingEnemy_01_Explode");
            CreateParticleEffect("explodingEnemyFly", "Particles/EffectLibrary/W4_ExplodingEnemy_01_Fly");

            CreateParticleEffect("enemyShieldRemove", "Particles/EffectLibrary/W4_Enemy_02_ShieldRemove");
            CreateParticleEffect("lianaTrapWarning", "Particles/EffectLibrary/W4_LianaTrap_Warning");

            CreateParticleEffect("groundBreakW4", "Particles/EffectLibrary/W4_Ground_Break_01");

            // From here on the calls pass only the key, so the key must equal the asset file name
            // under Particles/EffectLibrary. For example, "W4_Enviro_01" loads
            // "Particles/EffectLibrary/W4_Enviro_01".
            CreateParticleEffect("W4_BubbleAir_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_BubbleAir_Move", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_BubblePlant_01_Active");
            CreateParticleEffect("W4_BubblePlant_02_Active");
            CreateParticleEffect("W4_BubblePlant_03_Active");
            CreateParticleEffect("W4_BubblePlatform_Hide");
            CreateParticleEffect("W4_BubblePlatform_Land");
            CreateParticleEffect("W4_BubblePlatform_Show");
            CreateParticleEffect("W4_Enemy_01_Big_Remove");
            CreateParticleEffect("W4_Enemy_04_Fly", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Enemy_06_Jump", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Enemy_06_Land");
            CreateParticleEffect("W4_Enemy_07_See");
            CreateParticleEffect("W4_Enviro_01");
            CreateParticleEffect("W4_Enviro_02");
            CreateParticleEffect("W4_Enviro_03");
            CreateParticleEffect("W4_Enviro_04");
            CreateParticleEffect("W4_Enviro_05");
            // BeforeFruit is used only by the two W4 fruit effects, fall and show.
            CreateParticleEffect("W4_Fruit_Fall", (int)DrawLayer.BeforeFruit);
            CreateParticleEffect("W4_Fruit_Land");
            CreateParticleEffect("W4_Fruit_Remove");
            CreateParticleEffect("W4_FruitTrial");
            // The key must match the asset file name character for character, because the key is
            // also the path.
            CreateParticleEffect("W4_GroudSpike_02_Ammo_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_GroudSpike_02_Ammo_Remove", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_GroundSpike_02_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_GroundSpike_02_Show", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_GroundSpike_Idle", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("W4_KamikazeEnemy_Fly", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_KamikazeEnemy_Remove", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_KamikazeEnemy_Start", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_LianaTrap_02_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_LianaTrap_02_Show", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_MovingGround_Impact");
            CreateParticleEffect("W4_MovingGround_Impact_02");
            CreateParticleEffect("W4_PlantAmmo_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_PlantAmmo_Remove", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_PlantAmmo_Show", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_PlatformMove_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_SpikeGround_Show");
            CreateParticleEffect("W4_TongueTrap_Start", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_TopTrap_Ammo_Fall", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_TopTrap_Ammo_Remove", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_TopTrap_Ammo_Start", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_WallTrap_01_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_WallTrap_02_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Enemy_05_Run", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Enemy_05_See");
            CreateParticleEffect("W4_GroundStompUp_01_Start");
            CreateParticleEffect("W4_GroundStompUp_02_Start");
            CreateParticleEffect("W4_JumpEnemy_Stomp", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_JumpEnemy_Jump", (int)DrawLayer.AfterNeutrals);
            // This key keeps its leading underscore because it doubles as the file name.
            CreateParticleEffect("_Player_PlatformJump_W04", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("W4_Hook_Fly", (int)DrawLayer.AfterNeutrals);

            // Boss
            CreateParticleEffect("W4_Boss_Beam", (int)DrawLayer.BeforePlayer);
            // The W4 boss effects sit on AfterNeutrals, apart from the beam above on BeforePlayer.
            CreateParticleEffect("W4_Boss_Hit", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Boss_Idle", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Boss_Land", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Boss_Shoot_01", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Boss_Shoot_02", (int)DrawLayer.AfterNeutrals);

            // The ambush effects use AfterLevel.
            CreateParticleEffect("W4_Ambush_01", (int)DrawLayer.AfterLevel);
            CreateParticleEffect("W4_Ambush_02", (int)DrawLayer.AfterLevel);

            CreateParticleEffect("W4_BubbleAir_Remove", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("W4_Boss_Bubble_Start", (int)DrawLayer.AfterNeutrals);

            // The big-star show, hide and idle effects come in four colours, all on AfterNeutrals.
            CreateParticleEffect("BigStar_Show_Blue", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Show_Green", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Show_Red", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Show_Yellow", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("BigStar_Hide_Blue", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Hide_Green", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Hide_Red", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Hide_Yellow", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("BigStar_Idle_Blue", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Idle_Green", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Idle_Red", (int)DrawLayer.AfterNeutrals);
            CreateParticleEffect("BigStar_Idle_Yellow", (int)DrawLayer.AfterNeutrals);

            CreateParticleEffect("W4_Fruit_Show", (int)DrawLayer.BeforeFruit);

            // With threading on, a worker thread starts at the end of construction, after all
            // effects are registered. It blocks on syncEvent until the first
            // PrepareParticlesForDrawing call.
            if (TheGame.Get.ThreadingEnabled)
            {
                thread = new Thread(PrepareParticlesForDrawingThreaded);
                thread.Start();
            }
        }

        /// <summary>
        /// Uses the key as the asset file name and falls through to the BeforePlayer default. For
        /// example, "W4_Enviro_02" loads "Particles/EffectLibrary/W4_Enviro_02" into BeforePlayer.
        /// </summary>
        private ParticleEffect CreateParticleEffect(String name)
        {
            return CreateParticleEffect(name, "Particles/EffectLibrary/" + name);
        }

        /// <summary>
        /// Uses the same path rule as the single-argument overload, but with the caller's layer.
        /// </summary>
        private ParticleEffect CreateParticleEffect(String name, int drawLayer)
        {
            return CreateParticleEffect(name, "Particles/EffectLibrary/" + name, drawLayer);
        }

        /// <summary>
        /// BeforePlayer is the layer for every call that doesn't pass one.
        /// </summary>
        private ParticleEffect CreateParticleEffect(String name, String path)
        {
            return CreateParticleEffect(name, path, (int)DrawLayer.BeforePlayer);
        }

        /// <summary>
        /// Every overload ends here, so layer assignment, the texture-path rule and the unique-key
        /// rule all live in this one method.
        /// </summary>
        private ParticleEffect CreateParticleEffect(String name, String path, int drawLayer)
        {
            // ContentManager.Load throws when the asset cannot be loaded, which stops the
            // constructor.
            ParticleEffect particleEffect = TheGame.Get.Content.Load<ParticleEffect>(path);


            // Iterating an effect visits its emitters. Each emitter is stamped with the key and
            // the layer so that per-emitter code can read them.
            foreach (var emitter in particleEffect)
            {
                // Adds the texture folder prefix only when it is missing. A name such as "Spark"
                // becomes "Particles/Textures/Spark", and an already prefixed name is left
                // unchanged.
                if (!emitter.ParticleTextureAssetName.StartsWith("Particles/Textures/"))
                {
                    emitter.ParticleTextureAssetName = "Particles/Textures/" + emitter.ParticleTextureAssetName;
                }

                emitter.Name = name;
                // Update reads the layer back from the first emitter, pe[0], to detect Distortion
                // effects, so the layer must be set on every emitter including index 0.
                emitter.DrawLayer = drawLayer;
            }
            // Registers the effect with the base collection, which Initialise, LoadContent,
            // TerminateAll and the render loop in UpdateParticles all walk.
            Add(particleEffect);

            // drawLayer must be between 0 and 8; any other value throws here, because it indexes
            // the outer list.
            particleEffectsByLayer[drawLayer].Add(particleEffect);
            // Throws ArgumentException on a repeated key.
            particleEffects.Add(name, particleEffect);
            return particleEffect;
        }

        /// <summary>
        /// Initialises every effect in the base collection at the time of the call. Effects added
        /// later by development mode call Initialise themselves.
        /// </summary>
        public void Initialise()
        {
            foreach (var particleEffect in this)
                particleEffect.Initialise();
        }

        /// <summary>
        /// Loads the renderer's content first and then each effect's content, all through the
        /// game's ContentManager.
        /// </summary>
        public void LoadContent()
        {
            this.Renderer.LoadContent(TheGame.Get.Content);

            foreach (var particleEffect in this)
                particleEffect.LoadContent(TheGame.Get.Content);
        }

        /// <summary>
        /// Only records the request. The effect fires in the next PrepareParticlesForDrawing, and
        /// an unknown name is not detected until then. Several requests in one frame each trigger
        /// once, in queue order.
        /// </summary>
        public void TriggerParticle(String particleEffectName, Vector2 position)
        {
            queue.Add(particleEffectName);
            queueWorld.Add(position);
        }

        /// <summary>
        /// Drops Z, so (10, 20, 5) is queued at (10, 20).
        /// </summary>
        public void TriggerParticle(String particleEffectName, Vector3 position)
        {
            TriggerParticle(particleEffectName, new Vector2(position.X, position.Y));
        }

        /// <summary>
        /// Adds the collision box centre to the object's world position. For example, world (100,
        /// 200) and centre (16, 32) are queued at (116, 232).
        /// </summary>
        public void TriggerParticleAtCenter(String particleEffectName, SimpleObject simpleObject)
        {
            TriggerParticle(particleEffectName, new Vector2(simpleObject.world.X + simpleObject.collisionBox.center.X, simpleObject.world.Y + simpleObject.collisionBox.center.Y));
        }

        /// <summary>
        /// Updates only the effects registered under the given layer, then marks distortion use.
        /// Development mode, when enabled, runs first on every call.
        /// </summary>
        public override void Update(float deltaSeconds, bool multithreaded, int drawLayer)
        {
            if (Configuration.ParticleDevelopmentEnabled)
                UpdateParticleDevelopment();

            for (int i = 0; i < particleEffectsByLayer[drawLayer].Count; i++)
            {
                ParticleEffect pe = particleEffectsByLayer[drawLayer][i];

                // The layer is passed on to the effect's own Update.
                pe.Update(deltaSeconds, drawLayer);

                // Reads the layer from the first emitter, so each effect needs at least one
                // emitter. DistortionUsed is only ever set to true here; this class never clears
                // it.
                if (pe[0].DrawLayer == (int)DrawLayer.Distortion)
                {
                    // A distortion effect with no live particles leaves the flag as it is.
                    if (pe.ActiveParticlesCount > 0)
                        GraphicsModule.Get.DistortionUsed = true;
                }
            }
        }

        /// <summary>
        /// Queues through Level.Get.ParticleManager rather than through this instance. The position
        /// is the player's world position plus (50, 50) plus the offset; for example, world (300,
        /// 400, 0) with offset (10, -20) is queued at (360, 430).
        /// </summary>
        public void TriggerPlayerParticle(String particleName, Vector2 offsetFromCenter)
        {
            Level.Get.ParticleManager.TriggerParticle(particleName, Level.Get.player.world + new Vector3(50, 50, 0) + offsetFromCenter.toVector3());
        }

        /// <summary>
        /// Uses a fixed (50, 100) offset from the player's world position, so (300, 400) is queued
        /// at (350, 500).
        /// </summary>
        public void TriggerPlayerLandParticle()
        {
            Level.Get.ParticleManager.TriggerParticle("playerLand", Level.Get.player.world + new Vector3(50, 100, 0));
        }

        /// <summary>
        /// Picks the run effect from the world number and the slippery flag, then queues it at the
        /// same (50, 100) offset as the land effect.
        /// </summary>
        public void TriggerPlayerRunParticle()
        {
            String particleName = "playerRun";

            // World 2 on slippery ground swaps in "playerIce", and world 3 swaps in
            // "playerGroundWater". Any other world keeps "playerRun" even on slippery ground.
            if ((TheGame.Get.level.WorldNumber == 2) && TheGame.Get.level.player.isSlipperyArea)
                particleName = "playerIce";

            if ((TheGame.Get.level.WorldNumber == 3) && TheGame.Get.level.player.isSlipperyArea)
                particleName = "playerGroundWater";

            Level.Get.ParticleManager.TriggerParticle(particleName, Level.Get.player.world + new Vector3(50, 100, 0));
        }

        /// <summary>
        /// Renders one layer. It must not read particle state while the update pass runs, so it
        /// first waits for preparingParticlesForDrawing to clear.
        /// </summary>
        public void Draw(int layer)
        {
            Profiler.start("OoziParticleManager.Draw()");

            Profiler.start("OoziParticleManager.Draw.WaitingForParticles()");
            // On PC the wait sleeps 1 ms between checks; on other platforms it spins without
            // yielding. With threading off, the flag is already false here because UpdateParticles
            // ran inline and cleared it.
            while (preparingParticlesForDrawing)
            {
                if (PlatformModule.IsPC)
                    Thread.Sleep(1);
            }
            Profiler.end("OoziParticleManager.Draw.WaitingForParticles()");

            (Renderer as BillboardRenderer).CurrentDrawLayer = layer;
            // Renders each effect of the layer with false. UpdateParticles makes the same call
            // with true for every effect.
            for (int i = 0; i < particleEffectsByLayer[layer].Count; i++)
            {
                Renderer.RenderEffect(particleEffectsByLayer[layer][i], false);
            }
            // Resets the device blend state after rendering, so later drawing starts from
            // NonPremultiplied whatever the effects left set.
            GraphicsModule.Get.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            Profiler.end("OoziParticleManager.Draw()");
        }

        /// <summary>
        /// Stays null until the first development update, which fills it by scanning the effect
        /// folder once.
        /// </summary>
        private Dictionary<String, ParticleEffect> developmentParticleEffects = null;
        /// <summary>
        /// Index, within developmentParticleEffects.Values, of the effect being browsed. Up and
        /// Down move it, and it wraps at both ends.
        /// </summary>
        private int developmentCurrentParticle = 0;

        private void UpdateParticleDevelopment()
        {
            // The folder is scanned only on the first call, so files added afterwards are not
            // picked up.
            if (developmentParticleEffects == null)
            {
                developmentParticleEffects = new Dictionary<string, ParticleEffect>();

                // Reads compiled effects straight from the Content folder beside the executable,
                // taking the startup path from Windows Forms.
                String path = System.Windows.Forms.Application.StartupPath + "\\Content\\Particles\\EffectLibrary";

                DirectoryInfo directory = new DirectoryInfo(path);
                ParticleEffect particleEffect;
                foreach (FileInfo fileInfo in directory.GetFiles())
                {
                    // Any file name containing ".xnb" counts, and that text is removed to form the
                    // asset name. For example, "Acorn_Fall.xnb" loads
                    // "Particles\EffectLibrary\Acorn_Fall".
                    if (fileInfo.Name.Contains(".xnb"))
                    {
                        // A file that fails to load is skipped silently by the empty catch.
                        try
                        {
                            particleEffect = TheGame.Get.Content.Load<ParticleEffect>("Particles\\EffectLibrary\\" + fileInfo.Name.Replace(".xnb", ""));
                            foreach (var emitter in particleEffect)
                            {
                                emitter.ParticleTextureAssetName = "Particles/Textures/" + emitter.ParticleTextureAssetName;
                            }
                            // The key is the file name without the extension, while the effect's
                            // Name becomes the ".xml" form, for example "Acorn_Fall" and
                            // "Acorn_Fall.xml". The Name is what the debug overlay shows.
                            developmentParticleEffects.Add(fileInfo.Name.Replace(".xnb", ""), particleEffect);
                            particleEffect.Name = fileInfo.Name.Replace(".xnb", ".xml");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            ParticleEffect currentEffect = null;
            int i = 0;
            // Walks the values up to developmentCurrentParticle. If the index is past the end, the
            // loop finishes on the last effect.
            foreach (var particleEffect in developmentParticleEffects.Values)
            {
                currentEffect = particleEffect;

                if (i == developmentCurrentParticle)
                    break;

                i++;
            }

            // Up lowers the index and Down raises it. The change takes effect on the next call,
            // because currentEffect was already chosen above.
            if (InputModule.Get.MainController.GetBoolThrustByControlKey(ControlKey.Up))
            {
                developmentCurrentParticle--;
            }
            if (InputModule.Get.MainController.GetBoolThrustByControlKey(ControlKey.Down))
            {
                developmentCurrentParticle++;
            }

            IndieEngine.Components.DebugComponent.Get.IsHidden = false;
            IndieEngine.Components.DebugComponent.Get.DevelopmentText = currentEffect.Name;

            // Wraps the index after the move. With five effects, Up at index 0 gives -1, which
            // becomes 4, and Down at index 4 gives 5, which becomes 0.
            if (developmentCurrentParticle < 0)
                developmentCurrentParticle = developmentParticleEffects.Values.Count - 1;
            if (developmentCurrentParticle > developmentParticleEffects.Values.Count - 1)
                developmentCurrentParticle = 0;

            // The browsed effect joins the base collection the first time it is selected, and is
            // initialised and loaded then. It is not added to any per-layer list or to the name
            // dictionary.
            if (!Contains(currentEffect))
            {
                Add(currentEffect);
                currentEffect.Initialise();
                currentEffect.LoadContent(TheGame.Get.Content);
            }

            // The left button fires once per press, because it needs the previous state to be
            // released. The right button fires on every call while it is held.
            if (InputModule.Get.mouseState.LeftButton == ButtonState.Pressed)
            {
                if (InputModule.Get.MainController.PreviousMouseState.LeftButton == ButtonState.Released)
                {
                    // The mouse position is converted from screen to world space using the level
                    // camera's projection and view matrices before the effect is triggered there.
                    currentEffect.Trigger(RenderTools.screenToWorld(InputModule.Get.mouseState.Position(), Level.Get.levelScreenCamera.getProjectionMatrix(), Level.Get.levelScreenCamera.getViewMatrix(), TheGame.Get.GraphicsDevice).toVector2());
                }
            }
            if (InputModule.Get.mouseState.RightButton == ButtonState.Pressed)
            {
                currentEffect.Trigger(RenderTools.screenToWorld(InputModule.Get.mouseState.Position(), Level.Get.levelScreenCamera.getProjectionMatrix(), Level.Get.levelScreenCamera.getViewMatrix(), TheGame.Get.GraphicsDevice).toVector2());
            }
        }

        /// <summary>
        /// Calls Terminate on every effect in the base collection. Queued triggers are not touched
        /// and still fire on the next PrepareParticlesForDrawing.
        /// </summary>
        public void TerminateAll()
        {
            foreach (var particleEffect in this)
                particleEffect.Terminate();
        }

        /// <summary>
        /// Distorter whose Draw adds the Distortion particle layer after the base drawing.
        /// </summary>
        public class ParticleDistorter : Distorter
        {
            public override void Draw()
            {
                base.Draw();
                // Goes through TheGame.Get.ParticleManager, so it draws that instance's Distortion
                // list and waits on its update flag like any Draw call.
                TheGame.Get.ParticleManager.Draw((int)DrawLayer.Distortion);
            }
        }

        /// <summary>
        /// Starts the particle pass: fires the queued triggers, then either wakes the worker or
        /// runs UpdateParticles inline. Draw waits for the pass to finish through the flag set
        /// below.
        /// </summary>
        public void PrepareParticlesForDrawing()
        {
            Profiler.start("ParticleManager.TriggerParticle");
            // Fires the triggers in queue order; entry i uses queueWorld[i] as its position.
            for (int i = 0; i < queue.Count; i++)
            {
                try
                {
                    // An unknown key makes the dictionary throw, and the catch turns this into an
                    // exception naming the key, such as "Particle foo not found!". Any exception
                    // thrown by Trigger is reported the same way.
                    ParticleEffect pe = particleEffects[queue[i]];

                    pe.Trigger(queueWorld[i]);
                }
                catch (Exception)
                {
                    throw new Exception("Particle " + queue[i] + " not found!");
                }
            }
            // Both lists are cleared together so they stay aligned. This line is reached only when
            // every entry fired without throwing.
            queue.Clear();
            queueWorld.Clear();
            Profiler.end("ParticleManager.TriggerParticle");

            // Set before signalling, so the worker sees true when it wakes, and from this point
            // Draw waits.
            preparingParticlesForDrawing = true;
            if (TheGame.Get.ThreadingEnabled)
            {
                // Wakes the worker; the event stays set until the worker resets it.
                syncEvent.Set();
            }

            if (!TheGame.Get.ThreadingEnabled)
            {
                // Without threading the whole update runs here, and the flag is false again by the
                // time this method returns.
                UpdateParticles();
            }
        }

        /// <summary>
        /// True from the moment PrepareParticlesForDrawing hands off until UpdateParticles ends.
        /// Draw spins while it is true.
        /// </summary>
        private bool preparingParticlesForDrawing = false;
        /// <summary>
        /// Worker thread, created only when threading is enabled; it stays null otherwise.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Worker loop: wait for a signal, reset the event, and run one update pass if one is
        /// pending.
        /// </summary>
        private void PrepareParticlesForDrawingThreaded()
        {
            // finished is checked once per loop iteration, after the previous wake-up has been
            // handled.
            while (!TheGame.Get.finished)
            {
                syncEvent.WaitOne();

                // Reset comes before the update, so a Set made once UpdateParticles has cleared the
                // flag (the next frame's signal) is kept for the next pass.
                syncEvent.Reset();

                // A wake-up with the flag already false does nothing.
                if (preparingParticlesForDrawing)
                {
                    UpdateParticles();
                }
            }
        }

        /// <summary>
        /// One pass of updating and render preparation: it updates the layers, advances the
        /// renderer's frame, prepares every effect, and clears the flag last so Draw cannot start
        /// part-way through.
        /// </summary>
        public void UpdateParticles()
        {
            // While the game is paused the eight game layers are frozen; only AfterMenu keeps
            // updating below.
            if (!TheGame.Get.IsPaused)
            {
                // Layers are updated in enum order through TheGame.Get.ParticleManager, each with
                // the same elapsed game time in seconds, and false is passed as the second
                // argument every time.
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.AfterBackgrounds);
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.AfterBoss);
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.AfterNeutrals);
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.BeforeFruit);
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.BeforePlayer);
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.AfterPlayer);
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.AfterLevel);
                TheGame.Get.ParticleManager.Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.Distortion);
            }
            // AfterMenu is updated on this instance, outside the pause check, so menu effects keep
            // running while the game is paused.
            Update(TheGame.Get.gameTime.ElapsedGameTime.TotalSecondsF(), false, (int)DrawLayer.AfterMenu);
            (Renderer as BillboardRenderer).NextFrame();
            // Every registered effect is passed with true, including effects in layers skipped
            // while paused and effects added by development mode.
            for (int i = 0; i < Count; i++)
            {
                Renderer.RenderEffect(this[i], true);
            }

            // Cleared only after the render loop, which releases the wait in Draw.
            preparingParticlesForDrawing = false;
        }
    }
}
