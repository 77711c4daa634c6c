/*
 * An empty class with no members, visible only inside its own assembly.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    class RegionOnOff
    {
    }
}
