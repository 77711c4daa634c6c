using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Interfejs określający obiekt, posiadający model i animację.
    /// Obiekt może się poruszać w przestrzeni.
    /// </summary>
    public interface IAnimation
    {
        /// <summary>
        /// Clip currently played; the other members hold the geometry, texture and position it is
        /// drawn with.
        /// </summary>
        AnimationDefinition animation { get; set; }
        Texture2D texture { get; set; }
        VertexPositionColorTexture[] vertexs { get; set; }
        Vector3 world { get; set; }
    }
}
