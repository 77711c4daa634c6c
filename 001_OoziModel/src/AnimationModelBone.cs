/*
 * Plain data for animated models. A bone holds a frame index range, its current frame, a texture
 * index, a blend flag, two blend factors and a frame count. A frame holds a time, four corner
 * points, a color factor and a remove value.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public struct AnimationModelBone
    {
        public int framesFirstIndex;
        public int framesLastIndex;
        public AnimationModelBoneFrame currentFrame;
        public int textureIndex;
        public bool blend;
        public uint blendSfactor;
        public uint blendDfactor;
        public int numOfFrames;
    }

    public struct AnimationModelBoneFrame
    {
        public int frameNumber;
        public float time;
        public float x1, y1, x2, y2, x3, y3, x4, y4;
        public Color factor;
        public int remove;
    }
}
