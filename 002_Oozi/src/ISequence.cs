using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Interfejs obiektu posiadającego animację ruchu.
    /// Zawiera definicje pól obsługujące fizykę ruchu według sekwencji.
    /// </summary>
    public interface ISequence
    {
        /// <summary>
        /// Position and physics values an object needs to move along a sequence.
        /// </summary>
        Vector3 startPosition { get; set; }
        Vector3 world { get; set; }
        Vector2 translation { get; set; }
        Direction direction { get; set; }
        CollisionBox collisionBox { get; set; }

        float forceJump { get; set; }
        float forceGravity { get; set; }
        float MOVE_SPEED { get; set; }
        float FORCE_GRAVITY { get; set; }
    }
}
