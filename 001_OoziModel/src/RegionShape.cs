/*
 * Region outline kind: a box or a polygon.
 */
namespace Oozi.Model
{
    public enum RegionShape { Box, Poly }
}
