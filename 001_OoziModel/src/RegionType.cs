/*
 * Kinds a region can have: collision and enemy kinds, camera, help, player-effect and spawn kinds,
 * On and Off, OnEnter and Unknown.
 */
namespace Oozi.Model
{
    public enum RegionType
    {
        EnemyTurn, TopSolid, Solid, Player, Object, Collision, AreaDamage, LadderBehavior, WaterRegion, EnemyRegion, CameraRegion, StopCameraX, CheckPoint,
        StompRegion, GroundRegion, SpawnRegion, GameHelp, TutorialTable, NoWallJumpRegion, SlipperyRegion, CrouchSlideRegion, RemoveEnemyRegion, TargetingRegion,
        HideRegion, GasRegion, ForceRegion, On, Off, OnEnter, Unknown, BoxInterior
    }
}
