/*
 * Turns a loaded game object into the machine that runs it, choosing the Machine subclass from the
 * object's definitionId. Many ids share one class, and some constructors also receive a Direction
 * or a bool picked by the id. A few cases first overwrite the object's size or collision box, so
 * the object passed in is changed before the machine is built from it. Any id not listed falls
 * through to a plain Machine, so an unknown definition still loads instead of failing. The only
 * caller shown, LevelLayerMachine.LoadContentPerItem, registers the result in its lists and maps.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    public class MachineFactory
    {
        /// <summary>
        /// Returns a new machine on every call and never returns null; the switch only chooses the
        /// class and any changes made to gameObject before construction.
        /// </summary>
        public static Machine createMachine(ModelGameObject gameObject)
        {
            // Each case either returns or falls into the next label, so exactly one constructor
            // runs per call.
            switch (gameObject.definitionId)
            {
                case 214: // checkpoint
                case 747: // checkpoint
                case 759: // checkpoint
                    // Three definition ids build the same checkpoint class; id 776 further down
                    // does the same.
                    return new MachineCheckPoint(gameObject);
                case 735:
                    return new MachineHangBox(gameObject);
                case 738:
                    // MachinePlatformMove is also built for ids 766 and 783.
                    return new MachinePlatformMove(gameObject);
                case 868: // box
                    // Size is given as two corners. Here the box spans X 32 to 147 and Y 100 to
                    // 215, 115 units each way, and it is set before construction so the machine is
                    // built with it.
                    gameObject.size = new Vector3[] { new Vector3(32, 100, 0), new Vector3(147, 215, 0) };
                    return new MachineBox01(gameObject);
                case 870: // box
                    // Same 115 by 115 box as 868, moved 120 units right to start at X 152.
                    gameObject.size = new Vector3[] { new Vector3(152, 100, 0), new Vector3(267, 215, 0) };
                    return new MachineBox01(gameObject);
                case 871: // box
                    // Same corners as 868; the two ids build identical machines.
                    gameObject.size = new Vector3[] { new Vector3(32, 100, 0), new Vector3(147, 215, 0) };
                    return new MachineBox01(gameObject); 
                case 872: // box, fall libre
                    gameObject.size = new Vector3[] { new Vector3(152, 100, 0), new Vector3(267, 215, 0) };
                    // Same box as 870, and fallRight is set after construction, so the constructor
                    // itself runs with the default value.
                    MachineBox01 fallBox = new MachineBox01(gameObject); fallBox.fallRight = true; return fallBox;
                case 867:
                    return new MachineWaterBubble(gameObject);
                case 736: // jump plateforme
                    // Unlike the boxes above, this goes through Utils.changeCollisionBox. The box
                    // spans 125 units in X (0 to 125) and 50 in Y (35 to 85).
                    Utils.changeCollisionBox(gameObject, new Vector3[] { new Vector3(0, 35, 0), new Vector3(125, 85, 0) });
                    return new MachineJumpPlatform(gameObject);
                case 737:
                    // Same 125 by 50 box as 736, shifted 75 units right.
                    Utils.changeCollisionBox(gameObject, new Vector3[] { new Vector3(75, 35, 0), new Vector3(200, 85, 0) });
                    return new MachineJumpPlatform(gameObject);
                case 725: // ground
                case 726:
                case 727:
                case 728:
                case 729:
                case 730:
                case 731:
                case 732:
                case 733:
                case 734:
                case 1125:
                case 1126:
                case 1127:
                case 1128:
                case 1129:
                case 1130:
                case 1131:
                case 1132:
                case 1133:
                case 1134:
                    // Twenty ids in two runs share MachineGround, with no size changes; three more
                    // runs further down do the same.
                    return new MachineGround(gameObject);
                case 739: // hang    
                        // The three hang ids differ only in the Direction passed; 981, 982, 777,
                        // 778, 779 and 1006 reuse the same class.
                        return new MachineHang(gameObject, Direction.Right);
                case 740:
                        return new MachineHang(gameObject, Direction.Left);
                case 741:
                        return new MachineHang(gameObject, Direction.Up);
                case 748: //fall
                        return new MachineFall(gameObject);
                case 751:
                    // The two bounce ids build the same class and differ only in the bool
                    // argument, as with the bomb makers below.
                    return new MachineBounce(gameObject, false);
                case 752:
                    return new MachineBounce(gameObject, true);
                case 745:
                    return new MachineBombMaker(gameObject, false);
                case 746:
                    return new MachineBombMaker(gameObject, true);
                case 976:
                    return new MachineBomb(gameObject);
                case 750:
                    return new MachineBombLift(gameObject);
                case 765: // pipetrap
                    return new MachinePipeTrap(gameObject);
                case 766:
                    return new MachinePlatformMove(gameObject);
                case 877:
                    return new MachineRadioactiveBubble(gameObject);
                case 980:
                    return new MachineBox(gameObject);
                case 981:
                    return new MachineHang(gameObject, Direction.Right);
                case 982:
                    return new MachineHang(gameObject, Direction.Left);
                case 767:
                    return new MachinePlatformWall(gameObject); // platform in wall
                case 756:
                case 757:
                case 758:
                    // These three ids build the same class as 765 above.
                    return new MachinePipeTrap(gameObject);
                case 771:
                case 992:
                case 993:
                    // MachineSpikeGround is reached from many separate cases in this switch, all
                    // built without changes to the object.
                    return new MachineSpikeGround(gameObject);
                case 770:
                    return new MachinePlatformWall(gameObject); // platform in wall
                case 760: // geyser
                case 761:
                case 762:
                    return new MachineGeyser(gameObject);
                case 773:
                    return new MachineSpikeGround(gameObject);
                case 875:
                    return new MachineBouncingBall(gameObject);
                case 768:
                case 769:
                    // Both ids build the same machine with no arguments beyond the object.
                    return new MachineRestrictedArea(gameObject);
                case 753: //WARNING
                    return new MachineAlert(gameObject);
                case 977:
                case 978:
                case 979:
                    return new MachineRadioactiveFloor(gameObject);
                case 776:
                    return new MachineCheckPoint(gameObject);
                case 781:
                    return new MachineSpikeGround(gameObject);
                case 783:
                     return new MachinePlatformMove(gameObject);
                case 777:
                     return new MachineHang(gameObject, Direction.Right);
                case 778:
                     return new MachineHang(gameObject, Direction.Left);
                case 779:
                     return new MachineHang(gameObject, Direction.Up);
                case 784:
                     return new MachineSpikeGround(gameObject);
                case 785:
                     return new MachineSpikeGround(gameObject);
                case 882:
                     return new MachineFlyingBubble(gameObject);
                case 886:
                     return new MachinePlatformDisappear(gameObject);
                case 883:
                case 884:
                case 885:
                     return new MachineSpawnBubble(gameObject);
                case 782:
                     return new MachineAmmoPlant(gameObject);
                case 879:
                case 880:
                     // MachineSpikeWall is left out of the normal pass of
                     // LevelLayerMachine.DrawLayer.
                     return new MachineSpikeWall(gameObject);
                case 1136:
                case 1137:
                case 1138:
                case 1139:
                case 1140:
                case 1141:
                case 1142:
                case 1143:
                case 1144:
                case 1145:
                case 1169:
                    // Eleven ids build MachineMovingGround here; another run of eleven further
                    // down does the same.
                    return new MachineMovingGround(gameObject);
                case 1151: // geyser
                    return new MachineGeyser(gameObject);
                case 1152:
                    return new MachineRockUp(gameObject);
                case 1160:
                case 1161:
                case 1162:
                case 1163:
                case 1164:
                case 1165:
                case 1166:
                case 1167:
                case 1168:
                    return new MachineGround(gameObject);
                case 1174:
                case 1201:
                    return new MachineSpikeWall(gameObject);
                case 1213:
                    return new MachineCrosshair(gameObject);
                case 1257:
                case 1258:
                    return new MachineTeleport(gameObject);
                case 1259:
                    // A nested class of MachineTeleport, built for a single id.
                    return new MachineTeleport.MachineTeleportPanel(gameObject);
                case 1262:
                case 1263:
                case 1264:
                    return new MachineButton(gameObject);
                case 1265:
                    return new MachineDoor(gameObject);
                case 1269:
                case 1270:
                case 1271:
                    // Three ids share this class with no extra arguments.
                    return new MachineCamera(gameObject);
                case 1006:
                    return new MachineHang(gameObject, Direction.Down);
                case 1280:
                case 1281:
                case 1282:
                case 1283:
                case 1284:
                case 1285:
                case 1286:
                case 1287:
                case 1288:
                    return new MachineGround(gameObject);
                case 1008: //fall
                case 1009:
                    // Same class as 748, built with no extra setup.
                    return new MachineFall(gameObject);
                case 1012: // spike
                    return new MachineGroundSpike(gameObject);
                case 1323:
                case 1324:
                case 1325:
                case 1326:
                case 1327:
                case 1328:
                case 1329:
                case 1330:
                case 1331:
                case 1332:
                case 1333:
                    return new MachineMovingGround(gameObject);
                case 1335:
                    return new MachineFruitPlant(gameObject);
                case 1336:
                case 1337:
                case 1338:
                case 1339:
                case 1340:
                case 1341:
                case 1342:
                case 1343:
                case 1344:
                    return new MachineGround(gameObject);
                case 1345: //eat
                    return new MachineEat(gameObject);
                case 1010:
                    return new MachineTopTrap03(gameObject);
                case 1013:
                case 1014:
                    return new MachineSpikeGround(gameObject);
                case 1015:
                    return new MachineSpikeGround(gameObject);
                case 1346:
                    // Single-id cases like this one need no changes to the object before
                    // construction.
                    return new MachineLianaTrap02(gameObject);
                case 1350:
                    return new MachineEatMove(gameObject);
                case 1347:
                case 1348:
                    return new MachineGroundStompUp(gameObject);
                default:
                    // Fallback for every id not listed above; a new definition gets plain Machine
                    // behaviour until a case is added here.
                    return new Machine(gameObject);
            }
        }
    }
}
