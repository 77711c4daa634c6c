/*
 * Loads keyframed quad animations and bakes them into per-frame vertex lists. loadAnimation reads
 * the definition and its texture, then calls sampleAnimation, which for each frame step evaluates
 * every model through updateAnimation and updateModel. It lets the definition emit vertices into
 * the static vertexBuffer, records each frame's start and end in FrameBegins and FrameEnds, and
 * copies the vertices into the definition's vertexs array. The frame index functions map a clock
 * time to a slot in those tables, and all sampling passes share vertexBuffer under a lock on it.
 */
#region

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

#endregion

namespace Oozi
{
    /// <summary>
    ///     Contains various methods that are used for handling animations
    /// </summary>
    public class AnimationUtil
    {
        /// <summary>
        /// Shared scratch space for every sampling pass; each pass writes from index 0, so all
        /// vertices that one pass produces must fit within 20000.
        /// </summary>
        private const int MaxFullySampledAnimationFrames = 20000;
        public static VertexPositionColorTexture[] vertexBuffer = new VertexPositionColorTexture[MaxFullySampledAnimationFrames];

        public AnimationUtil()
        {
        }

        public static int calculateVertexBufferIndex(AnimationDefinition animation, GameTime gameTime)
        {
            // Wraps the game clock into the animation and divides by the frame step; e.g. with
            // totalAnimationTime 2 and FRAME_TIME 0.5, 5.3 seconds gives 1.3 / 0.5 = 2.6,
            // truncated to slot 2.
            return (int) ((gameTime.TotalGameTime.TotalSeconds%animation.totalAnimationTime)/Configuration.FRAME_TIME);
        }

        public static int calculateVertexBufferIndex(AnimationDefinition animation, GameTime gameTime, float playingTime)
        {
            return (int) ((playingTime%animation.totalAnimationTime)/Configuration.FRAME_TIME);
        }

        public static float timeUnit(GameTime gameTime)
        {
            return (float) gameTime.ElapsedGameTime.TotalSeconds;
        }


        public static AnimationDefinition loadAnimation(ContentManager content, string animationPath,
            TextureInfo textureInfo)
        {
            // Only the animation path depends on short directory names; the texture path below is
            // always passed through FixPath.
            if (TheGame.Get.UsingShortDirectoryNames)
            {
                animationPath = TheGame.Get.FixPath(animationPath);
            }

            var animation = content.Load<AnimationDefinition>(animationPath);

            if (textureInfo != null)
            {
                animation.textureInfo = textureInfo;
            }

            // A definition without a texture names one, which is loaded before the name is
            // cleared, so a later load that returns the same cached definition finds the texture
            // already set.
            if (animation.texture == null)
            {
                animation.texture = content.Load<Texture2D>(TheGame.Get.FixPath(animation.textureName));
                animation.textureName = null;
            }
            // This goes through the frame-based overload with -1, which samples frame 0 only, not
            // the whole animation.
            sampleAnimation(animation);

            return animation;
        }

        public static AnimationDefinition loadAnimation(ContentManager content, string animationPath)
        {
            return loadAnimation(content, animationPath, null);
        }

        public static void updateAnimation(AnimationDefinition animationDefinition, GameTime gameTime)
        {
            updateAnimation(animationDefinition, (float) gameTime.TotalGameTime.TotalSeconds);
        }

        public static void updateAnimation(AnimationDefinition animationDefinition, float gameTime)
        {
            foreach (var model in animationDefinition.models)
            {
                updateModel(animationDefinition, model, gameTime%animationDefinition.totalAnimationTime);
            }
        }

        public static void sampleAnimation(AnimationDefinition animation, TextureInfo textureInfo)
        {
            sampleAnimation(animation, textureInfo, -1);
        }


        public static void sampleAnimation(AnimationDefinition animation, TextureInfo textureInfo, int frame)
        {
            // Definitions with more than 50 models keep only the most recent sampling: each pass
            // overwrites vertexs from its start.
            var dontKeepSampled = animation.numOfModels > 50;

            // One slot per frame step, counting both ends; e.g. totalAnimationTime 2 with
            // FRAME_TIME 0.5 gives 5 slots, at 0, 0.5, 1, 1.5 and 2.
            var numOfFrames = (int) (animation.totalAnimationTime/Configuration.FRAME_TIME) + 1;

            // The tables are rebuilt only when missing or when the frame count has changed; -1
            // marks a frame that has not been sampled.
            if (animation.FrameBegins == null || animation.FrameBegins.Length != numOfFrames)
            {
                animation.FrameBegins = new int[numOfFrames];
                animation.FrameEnds = new int[numOfFrames];

                for (var i = 0; i < animation.FrameBegins.Length; i++)
                {
                    animation.FrameBegins[i] = -1;
                }
            }

            // A requested frame that is already sampled is skipped, except for many-model
            // definitions, which resample every time.
            if (frame != -1 && animation.FrameBegins[frame] != -1 && !dontKeepSampled)
            {
                return;
            }
            else if (dontKeepSampled) //erase sampled animation and do only the new one (many models)
            {
                animation.LastUnusedVertexIndex = 0;
            }

            var howmany = numOfFrames;
            var start = 0;

            // A frame request samples just that slot; -1 samples all slots and rewrites vertexs
            // from the start.
            if (frame != -1)
            {
                start = frame;
                numOfFrames = 1;

                if (animation.vertexs == null)
                {
                    animation.IsFullySampled = false;
                }
            }
            else
            {
                animation.IsFullySampled = true;
                animation.LastUnusedVertexIndex = 0;
            }

            lock (vertexBuffer)
            {
                // Offset inside vertexBuffer for this pass; the table entries add the count
                // already stored in vertexs, e.g. 120 stored plus a 36-vertex frame gives begin
                // 120 and end 156.
                var lastUnusedVertexIndex = 0;

                for (var time = start; time < start + numOfFrames; time++)
                {
                    updateAnimation(animation, time*Configuration.FRAME_TIME);
                    var foundVertexCount = 0;

                    if (textureInfo != null)
                    {
                        foundVertexCount = animation.createVertexList(textureInfo, lastUnusedVertexIndex,
                            vertexBuffer);
                    }
                    else
                    {
                        foundVertexCount = animation.createVertexList(lastUnusedVertexIndex, vertexBuffer);
                    }

                    animation.FrameBegins[time] = animation.LastUnusedVertexIndex + lastUnusedVertexIndex;
                    lastUnusedVertexIndex += foundVertexCount;
                    animation.FrameEnds[time] = animation.LastUnusedVertexIndex + lastUnusedVertexIndex;
                }

                if (numOfFrames > 1)
                {
                    if (animation.vertexs == null || animation.vertexs.Length < lastUnusedVertexIndex)
                        animation.vertexs = new VertexPositionColorTexture[lastUnusedVertexIndex];
                }
                else
                {
                    // A single frame grows vertexs with headroom: stored count plus produced count
                    // times the slot count (or times 1 for many models) times 1.1. For example, 0
                    // stored, 40 vertices and 10 slots gives 440, and the old contents are copied
                    // over.
                    if (animation.vertexs == null ||
                        animation.vertexs.Length < animation.LastUnusedVertexIndex + lastUnusedVertexIndex)
                    {
                        VertexPositionColorTexture[] copyVertexs = null;

                        if (animation.vertexs != null)
                        {
                            copyVertexs = animation.vertexs;
                        }

                        animation.vertexs =
                            new VertexPositionColorTexture[animation.LastUnusedVertexIndex +
                                                           (int) (lastUnusedVertexIndex*(dontKeepSampled ? 1 : howmany)*1.1f)];

                        if (copyVertexs != null)
                        {
                            copyVertexs.CopyTo(animation.vertexs, 0);
                        }
                    }
                }

                // Copies this pass from the scratch buffer onto the end of vertexs, then moves the
                // end marker past it.
                for(var i=0;i<lastUnusedVertexIndex;i++)
                {
                    animation.vertexs[animation.LastUnusedVertexIndex + i] = vertexBuffer[i];
                }

                animation.LastUnusedVertexIndex += lastUnusedVertexIndex;
            }
        }

        public static void sampleAnimation(AnimationDefinition animation)
        {
            sampleAnimation(animation, -1);
        }


        public static void sampleAnimation(AnimationDefinition animation, int frame)
        {
            // Does nothing once a full pass has filled vertexs; otherwise -1 becomes frame 0.
            if (animation.vertexs == null || !animation.IsFullySampled)
            {
                if (frame == -1)
                    frame = 0;

                //check if this frame has been really sampled
                if (animation.FrameBegins == null || animation.FrameBegins[frame] == -1 ||
                    animation.numOfModels >= 50)
                    sampleAnimation(animation, null, frame);

                animation.frameItemSize = animation.GetFrameEndIndex(0);
            }
        }

        /// <summary>
        /// Sets each bone's currentFrame by blending two keyframes, using the bone's first keyframe
        /// time as the step. The index is ceil(time / step), at least 1; left is index - 1 and
        /// right is index; the blend factor is (time - index*step + left.time) / left.time. E.g.
        /// with every keyframe time 0.1 and a time of 0.25: index 3, left 2, right 3, and factor
        /// (0.25 - 0.3 + 0.1) / 0.1 = 0.5.
        /// </summary>
        private static void updateModel(AnimationDefinition animation, AnimationModel gameModel, float gameTime)
        {
            var time = gameTime;

            for (var i = 0; i < gameModel.numOfBones; i++)
            {
                time = gameTime;
                var index = 0;
                var time1 = 0.0f;

                index = (int) System.Math.Ceiling((double) time/animation.frames[animation.bones[gameModel.bonesFirstIndex + i].framesFirstIndex].time);

                if (index == 0)
                    index = 1;

                time1 = index*
                        animation.frames[animation.bones[gameModel.bonesFirstIndex + i].framesFirstIndex].time;

                var isLast = false;
                // Past the bone's last keyframe the index is clamped and the factor fixed at 1, so
                // the blended case yields the last keyframe's values.
                if (index >= animation.bones[gameModel.bonesFirstIndex + i].numOfFrames)
                {
                    index = animation.bones[gameModel.bonesFirstIndex + i].numOfFrames - 1;
                    isLast = true;
                }

                var currentIndex = index;

                index--;

                // A bone with one keyframe reaches here with -1 and wraps to frame 0, so left and
                // right are the same frame.
                if (index < 0)
                    index = animation.bones[gameModel.bonesFirstIndex + i].numOfFrames - 1;

                var left = animation.frames[animation.bones[gameModel.bonesFirstIndex + i].framesFirstIndex + index];
                var right =
                    animation.frames[animation.bones[gameModel.bonesFirstIndex + i].framesFirstIndex + currentIndex];

                if (!isLast)
                {
                    time = time - time1 + left.time;
                    time /= left.time;
                }
                else
                {
                    time = 1;
                }

                var current = animation.bones[gameModel.bonesFirstIndex + i].currentFrame;

                // A remove value of 0 on the left, with anything but 2 on the right, blends the
                // frames; any other left value except 2 holds the left frame; a left value of 2
                // marks the bone removed and keeps its previous geometry.
                if (left.remove == 0 && right.remove != 2)
                {
                    current.x1 = left.x1 + (right.x1 - left.x1)*time;
                    current.x2 = left.x2 + (right.x2 - left.x2)*time;
                    current.y1 = left.y1 + (right.y1 - left.y1)*time;
                    current.y2 = left.y2 + (right.y2 - left.y2)*time;
                    current.x3 = left.x3 + (right.x3 - left.x3)*time;
                    current.y3 = left.y3 + (right.y3 - left.y3)*time;
                    current.x4 = left.x4 + (right.x4 - left.x4)*time;
                    current.y4 = left.y4 + (right.y4 - left.y4)*time;

                    // RGB is blended with alpha forced to 255, then the whole colour is multiplied
                    // by the blended alpha over 255, giving premultiplied colour; e.g. alpha 128
                    // roughly halves RGB and leaves alpha near 128.
                    current.factor.A = 255;
                    current.factor.R = (byte) (left.factor.R + (right.factor.R - left.factor.R)*time);
                    current.factor.G = (byte) (left.factor.G + (right.factor.G - left.factor.G)*time);
                    current.factor.B = (byte) (left.factor.B + (right.factor.B - left.factor.B)*time);
                    current.factor *= (left.factor.A + (right.factor.A - left.factor.A)*time)/255.0f;
                    current.remove = left.remove;
                }
                else if (left.remove != 2)
                {
                    current.x1 = left.x1;
                    current.x2 = left.x2;
                    current.y1 = left.y1;
                    current.y2 = left.y2;
                    current.x3 = left.x3;
                    current.y3 = left.y3;
                    current.x4 = left.x4;
                    current.y4 = left.y4;

                    current.factor = left.factor;
                    current.factor.A = 255;
                    current.factor *= left.factor.A / 255.0f;
                    current.remove = left.remove;
                }
                else if (left.remove == 2)
                {
                    current.remove = 2;
                }

                // The frame is stored by writing the bone back into its list slot, which keeps the
                // change whether bones are value or reference types.
                var tempbone = animation.bones[gameModel.bonesFirstIndex + i];
                tempbone.currentFrame = current;
                animation.bones[gameModel.bonesFirstIndex + i] = tempbone;
            }
        }


        /// <summary>
        /// The models list is shared with the source, while frames and bones are placed in new
        /// lists; sampling then runs against the new texture, covering frame 0 only through the
        /// overload used.
        /// </summary>
        public static AnimationDefinition copy(AnimationDefinition animation, TextureInfo textureInfo, Texture2D texture)
        {
            var copy = new AnimationDefinition();
            copy.name = animation.name;
            copy.frameItemSize = animation.frameItemSize;
            copy.frameIndex = animation.frameIndex;
            copy.models = animation.models;
            copy.texture = texture;
            copy.totalAnimationTime = animation.totalAnimationTime;
            copy.textureInfo = textureInfo;
            copy.width = animation.width;
            copy.height = animation.height;
            copy.numOfModels = animation.numOfModels;

            copy.frames = new List<AnimationModelBoneFrame>(animation.frames);
            copy.bones = new List<AnimationModelBone>(animation.bones);

            sampleAnimation(copy);

            return copy;
        }

        public static TextureInfo copyTextureInfo(TextureInfo info, int index)
        {
            var infoCopy = new TextureInfo(1);

            infoCopy.width = info.width;
            infoCopy.height = info.height;
            infoCopy.items[0] = info.items[index];

            return infoCopy;
        }


        /// <summary>
        /// Scans the list as six-vertex quads: the first vertex must match texCoordLeftTop within
        /// 0.01 on each axis, and one of the other five must match texCoordRightBottom. The result
        /// is the midpoint of those two positions, or Vector3.Zero when no quad matches.
        /// </summary>
        public static Vector3 findTextureWorld(List<VertexPositionColorTexture> list,
            Vector2 texCoordLeftTop, Vector2 texCoordRightBottom)
        {
            for (var i = 0; i < list.Count; i += 6)
            {
                if (list[i].TextureCoordinate.X > texCoordLeftTop.X - 0.01f &&
                    list[i].TextureCoordinate.X < texCoordLeftTop.X + 0.01f &&
                    list[i].TextureCoordinate.Y > texCoordLeftTop.Y - 0.01f &&
                    list[i].TextureCoordinate.Y < texCoordLeftTop.Y + 0.01f)
                {
                    for (var j = i + 1; j < i + 6; j++)
                    {
                        if (list[j].TextureCoordinate.X > texCoordRightBottom.X - 0.01f &&
                            list[j].TextureCoordinate.X < texCoordRightBottom.X + 0.01f &&
                            list[j].TextureCoordinate.Y > texCoordRightBottom.Y - 0.01f &&
                            list[j].TextureCoordinate.Y < texCoordRightBottom.Y + 0.01f)
                        {
                            return (list[i].Position + list[j].Position)/2;
                        }
                    }
                }
            }

            return Vector3.Zero;
        }
    }

    public class TextureIndex
    {
        public int file;
        public int texture;

        public TextureIndex(int file, int texture)
        {
            this.file = file;
            this.texture = texture;
        }
    }
}
