/*
 * Kinds of map layer: tile, object, collision, region, script and marker layers, or Unknown.
 */
namespace Oozi.Model
{
    public enum LayerType { Tile, Object, Collision, Region, Script, Marker, Unknown }
}
