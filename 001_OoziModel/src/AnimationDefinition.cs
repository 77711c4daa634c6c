/*
 * Holds a serializable 2D bone animation and turns its current bone poses into textured triangles
 * for drawing. Each model names an inclusive slice of the shared bones list, and createVertexList
 * walks those slices, emitting six vertices for each visible bone into a caller-supplied array.
 * Fields marked ContentSerializerIgnore are excluded from content serialization and must be filled
 * at runtime. In particular, vertexs, FrameBegins and FrameEnds must be populated before
 * GetVerticesForFrame is called, since it slices each frame's vertex range out of vertexs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi.Model
{
    /// <summary>
    /// Nazwa animacji, szerokość, wysokosc animacji, calkowity czas trwania sekwencji, ilosc modeli
    /// animation name, with, height, time of sequence, number of models
    /// </summary>
    [Serializable]
    public class AnimationDefinition
    {
        public String name;
        public float width;
        public float height;

        public float totalAnimationTime;

        public int numOfModels;


        public TextureInfo textureInfo
        {
            get;
            set;
        }
        public String textureName;

        public int frameIndex;
        public int frameItemSize;

        /// <summary>
        /// Models reach into bones by their bonesFirstIndex..bonesLastIndex range, so reordering
        /// this list changes which bones every model draws.
        /// </summary>
        public List<AnimationModel> models = new List<AnimationModel>();
        public List<AnimationModelBone> bones = new List<AnimationModelBone>();
        public List<AnimationModelBoneFrame> frames = new List<AnimationModelBoneFrame>();

        
        [ContentSerializerIgnore]
        public int sampledFramesCount = 0;

        [ContentSerializerIgnore]
        public bool IsFullySampled = false;

        [ContentSerializerIgnore]
        public Texture2D texture { get; set; }

        [ContentSerializerIgnore]
        public VertexPositionColorTexture[] vertexs { get; set; }

        [ContentSerializerIgnore]
        public int LastUnusedVertexIndex { get; set; }

        [ContentSerializerIgnore]
        public int[] FrameBegins { get; set; }

        [ContentSerializerIgnore]
        public int[] FrameEnds { get; set; }

        [ContentSerializerIgnore]
        public Boolean isLooped = true;

        /// <summary>
        /// creates info about vertex
        /// </summary>
        /// <param name="textureInfo"></param>
        /// <param name="firstIndex"></param>
        /// <param name="array"></param>
        /// <returns>Numebr of Vertcies created</returns>
        public int createVertexList(TextureInfo textureInfo, int firstIndex, VertexPositionColorTexture[] array)
        {

            // Writing starts at firstIndex. The array needs room for six entries per bone that is
            // not removed, and the return value is the number written. Example: a model with bones
            // 4..6 where bone 5 has remove == 2 yields 12 vertices.
            int i = firstIndex;
            for (int j = 0; j < models.Count; j++)
            {
                AnimationModel model = models[j];
                // The loop count is bonesLastIndex - bonesFirstIndex + 1, so the last index is
                // inclusive: first 4 and last 6 visit three bones.
                for (int k = 0; k < model.bonesLastIndex - model.bonesFirstIndex + 1; k++)
                {
                    AnimationModelBone bone = bones[model.bonesFirstIndex + k];
                    // A frame whose remove value is 2 contributes no geometry; any other value
                    // draws the bone.
                    if (bone.currentFrame.remove != 2)
                    {
                        Vector2 startPoint = new Vector2(bone.currentFrame.x1, bone.currentFrame.y1);
                        Vector2 endPoint = new Vector2(bone.currentFrame.x2, bone.currentFrame.y2);
                        Vector2 endPointExtended = new Vector2(bone.currentFrame.x3, bone.currentFrame.y3);
                        Vector2 endPointExtended2 = new Vector2(bone.currentFrame.x4, bone.currentFrame.y4);

                        // Two triangles form the bone quad: (start, end, extended) and (extended,
                        // extended2, start), with texture corners 0,1,2 and 2,3,0 so each point
                        // keeps its corner. Every vertex takes the frame's factor as its color.
                        array[i++] = new VertexPositionColorTexture(
                                new Vector3(startPoint, 0),
                                bone.currentFrame.factor,
                                textureInfo.GetVertex(bone.textureIndex,0));
                        array[i++] = new VertexPositionColorTexture(
                                new Vector3(endPoint, 0),
                                bone.currentFrame.factor,
                                textureInfo.GetVertex(bone.textureIndex,1));
                        array[i++] = new VertexPositionColorTexture(
                                new Vector3(endPointExtended, 0),
                                bone.currentFrame.factor,
                                textureInfo.GetVertex(bone.textureIndex,2));

                        array[i++] = new VertexPositionColorTexture(
                                new Vector3(endPointExtended, 0),
                                bone.currentFrame.factor,
                                textureInfo.GetVertex(bone.textureIndex,2));
                        array[i++] = new VertexPositionColorTexture(
                                new Vector3(endPointExtended2, 0),
                                bone.currentFrame.factor,
                                textureInfo.GetVertex(bone.textureIndex,3));

                        array[i++] = new VertexPositionColorTexture(
                                new Vector3(startPoint, 0),
                                bone.currentFrame.factor,
                                textureInfo.GetVertex(bone.textureIndex, 0));
                    }
                }
            }
            return i - firstIndex;
        }

        public int createVertexList(int firstIndex, VertexPositionColorTexture[] array)
        {
            // Uses the textureInfo property, which has to be set before this call because
            // GetVertex is invoked on it.
            return createVertexList(this.textureInfo, firstIndex, array);
        }

        public VertexPositionColorTexture[] GetVerticesForFrame(int frame)
        {
            // FrameEnds is exclusive: a begin of 12 and an end of 24 copy vertexs[12] through
            // vertexs[23], which is 12 vertices.
            int frameBegin = FrameBegins[frame];
            int frameEnd = GetFrameEndIndex(frame);
            int size = frameEnd - frameBegin;

            VertexPositionColorTexture[] frameVertices = new VertexPositionColorTexture[size];

            for (int i = 0; i < size; i++)
            {
                frameVertices[i] = this.vertexs[frameBegin + i];
            }

            return frameVertices;
        }

        public void GetVerticesForFrame(int frame, List<VertexPositionColorTexture> verticesList)
        {
            // The caller's list is cleared first, so afterwards it holds only this frame's
            // vertices; unlike the array overload, no new array is allocated.
            verticesList.Clear();
            int frameBegin = FrameBegins[frame];
            int frameEnd = GetFrameEndIndex(frame);
            int size = frameEnd - frameBegin;
            for (int i = 0; i < size; i++)
            {
                verticesList.Add(this.vertexs[frameBegin + i]);
            }
        }

        /// <summary>
        /// Both GetVerticesForFrame overloads read the end bound through this method.
        /// </summary>
        public int GetFrameEndIndex(int frame)
        {
            return FrameEnds[frame];
        }
    }

    [Serializable]
    public class AnimationModel
    {
        /// <summary>
        /// bonesFirstIndex and bonesLastIndex form an inclusive range into
        /// AnimationDefinition.bones.
        /// </summary>
        public int bonesFirstIndex;
        public int bonesLastIndex;
        public int numOfBones;
    }
}
