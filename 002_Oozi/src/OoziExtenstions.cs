/*
 * Sets a D2Image's texture coordinates from entry index - 1 of a TextureInfo (vertices 0 and 2),
 * so callers pass 1-based indices.
 */
using Oozi.Model;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using IndieEngine;

namespace Oozi
{
    public static class OoziExtenstions
    {
        public static void SetTextureCoords(this D2Image image, TextureInfo textureInfo, int index)
        {
            image.SetTextureCoords(textureInfo.GetVertex(index - 1, 0), textureInfo.GetVertex(index - 1, 2));
        }
    }
}
