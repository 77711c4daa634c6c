/*
 * Player state and hooks that regions change on entry: slippery, crouch-slide and wall-jump flags,
 * targeting, hiding, gas, force and electricity effects, plus health, score and protection time.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public interface IPlayer
    {
        int health { get; set; }
        int score { get; set; }
        float protectionTime { get; set; }
        bool noWallJump { get; set; }
        bool isSlipperyArea { get; set; }
        bool isCrouchSlideArea { get; set; }

        void targetingRegion(bool isOn);
        void regionHide(Region region);
        void regionGas(bool isOn, float speed);
        void regionForce(Vector2 force);

        void enterElectricity(Region region);

    }
}
