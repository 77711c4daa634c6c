/*
 * Builds regions from XML nodes that carry collisionType, type and points attributes. create
 * chooses a class from the parsed collisionType value, and each builder fills the same fields from
 * the node, then hands the parsed points to Utils.initialize. Solid kinds become plain Region
 * instances typed Collision with a parsed CollisionType. Trigger kinds get a fresh instance of
 * their trigger class. Anything else becomes a plain Region with CollisionType.Unknown.
 */
using System.Xml;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi.Model
{
    /// <summary>
    /// Factory for creating regions
    /// </summary>
    public class RegionFactory
    {
        public static IRegion create(XmlNode field)
        {
            // Here the collisionType attribute holds a RegionType name. If the attribute is
            // missing, GetNamedItem returns null and reading Value throws.
            RegionType parseRegionType = Utils.parseRegionType(field.Attributes.GetNamedItem("collisionType").Value);
            switch (parseRegionType)
            {
                // Solid kinds are told apart by collisionType rather than by type, which lets
                // useRegionForCollicion treat TopSolid and Solid differently.
                case RegionType.TopSolid:
                case RegionType.Solid:
                case RegionType.Collision:
                    return createBasicCollision(field);
                // These five kinds share one trigger class; each keeps its own parsed type, which
                // is what tells them apart.
                case RegionType.EnemyRegion:
                case RegionType.CheckPoint:
                case RegionType.On:
                case RegionType.Off:
                case RegionType.OnEnter:
                    return createRegion(field, new RegionTriggerOnEnter());
                case RegionType.TutorialTable:
                    return createRegion(field, new RegionTutorialTableOnEnter());
                case RegionType.StompRegion:
                    return createRegion(field, new RegionTriggerOnStomp());
                case RegionType.GroundRegion:
                    // GroundRegion is a stomp trigger that is also TopSolid, so it takes part in
                    // collisions when an object lands on it.
                    return createRegion(field, new RegionTriggerOnStomp(true), CollisionType.TopSolid);

                case RegionType.StopCameraX:
                    return createRegion(field, new RegionCameraStopOnEnter());
                case RegionType.CameraRegion:
                    return createRegion(field, new RegionCameraZoomOnEnter());

                case RegionType.SpawnRegion:
                    return createRegion(field, new RegionSpawnObject());

                case RegionType.GameHelp:
                    return createRegion(field, new RegionGameHelpOnEnter());
                case RegionType.AreaDamage:
                    return createRegion(field, new RegionDemageOnEnter());
                case RegionType.LadderBehavior:
                    return createRegion(field, new RegionLadderOnEnter());
                case RegionType.WaterRegion:
                    return createRegion(field, new RegionWater());
                case RegionType.NoWallJumpRegion:
                    return createRegion(field, new RegionNoWallJump());
                case RegionType.SlipperyRegion:
                    return createRegion(field, new RegionSlippery());
                case RegionType.CrouchSlideRegion:
                    return createRegion(field, new RegionCrouchSlide());
                case RegionType.RemoveEnemyRegion:
                    return createRegion(field, new RegionRemoveEnemy());
                case RegionType.TargetingRegion:
                    return createRegion(field, new RegionTargeting());
                case RegionType.HideRegion:
                    return createRegion(field, new RegionHide());
                case RegionType.GasRegion:
                    return createRegion(field, new RegionGas());

                case RegionType.ForceRegion:
                    return createRegion(field, new RegionForce());
                // Unlisted kinds become a plain Region with no trigger behaviour.
                default:
                    return createBasicRegion(field);
            }
        }
        /// <summary>
        /// Fills an already created region in place and returns that same instance. The type
        /// attribute supplies the shape, and points supplies the geometry.
        /// </summary>
        public static IRegion createRegion(XmlNode field, IRegion region, CollisionType collsion)
        {
            region.id = Utils.findId(field);
            region.type = Utils.parseRegionType(field.Attributes.GetNamedItem("collisionType").Value);
            region.collisionType = collsion;
            region.shape = Utils.parseShape(field.Attributes.GetNamedItem("type").Value);
            region.script = Utils.findScript(field);
            region.dead = false;
            Utils.initialize(region, Utils.parseStringToVector3(field.Attributes.GetNamedItem("points").Value));
            return region;
        }

        public static IRegion createRegion(XmlNode field, IRegion region)
        {
            // Trigger regions default to CollisionType.Unknown, which useRegionForCollicion never
            // treats as solid.
            return createRegion(field,region, CollisionType.Unknown);
        }

        public static IRegion createBasicRegion(XmlNode field)
        {
            Region region = new Region();
            region.id = Utils.findId(field);
            region.type = Utils.parseRegionType(field.Attributes.GetNamedItem("collisionType").Value);
            region.collisionType = CollisionType.Unknown;
            region.shape = Utils.parseShape(field.Attributes.GetNamedItem("type").Value);
            region.script = Utils.findScript(field);
            region.dead = false;
            Utils.initialize(region, Utils.parseStringToVector3(field.Attributes.GetNamedItem("points").Value));
            return region;
        }

        public static IRegion createBasicCollision(XmlNode field)
        {
            Region region = new Region();
            region.id = Utils.findId(field);
            // type is fixed to Collision, while collisionType is parsed from the same attribute,
            // so TopSolid or Solid survives as the collision behaviour.
            region.type = RegionType.Collision;
            region.collisionType = Utils.parseCollisionType(field.Attributes.GetNamedItem("collisionType").Value);
            region.shape = Utils.parseShape(field.Attributes.GetNamedItem("type").Value);
            region.script = Utils.findScript(field);
            region.dead = false;
            Utils.initialize(region, Utils.parseStringToVector3(field.Attributes.GetNamedItem("points").Value));
            return region;
        }
    }
}
