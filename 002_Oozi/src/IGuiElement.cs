/*
 * Draws animated, textured HUD panels through a shared BasicEffect and, for the main panel, the
 * player's score as a row of glyph quads. On each Update the base class advances playingTime, lets
 * the subclass react through UpdateElement, then picks the animation frame. Draw renders that
 * frame's slice of the vertex array as a triangle list. MainElement runs a show, idle and hide
 * cycle: show starts it and stores a callback that fires when the show animation ends, and hide
 * lets the panel switch itself off once the hide animation ends. The score quads are rebuilt only
 * when the player's score changes and are drawn only during idle.
 */
using System.Collections.Generic;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Subclasses must assign currentAnimation before the element becomes visible, because Update
    /// and Draw dereference it whenever Visible is true.
    /// </summary>
    internal abstract class IGuiElement
    {
        /// <summary>
        /// Its frameIndex is written by Update and read by Draw, so Draw shows whatever frame the
        /// last Update chose.
        /// </summary>
        public AnimationDefinition currentAnimation;
        public Matrix world;
        /// <summary>
        /// Time into currentAnimation, in AnimationUtil.timeUnit units; subclasses reset it to 0
        /// when switching animation and compare it with totalAnimationTime.
        /// </summary>
        public float playingTime;
        /// <summary>
        /// Callback a subclass stores and runs at a point of its animation cycle; may be null.
        /// </summary>
        protected NextAction nextAction;
        protected Level level;
        protected BasicEffect basicEffect;
        protected abstract void LoadContentElement();
        /// <summary>
        /// When false, Update and Draw return at once, so playingTime and frameIndex stay frozen.
        /// </summary>
        public bool Visible;
        protected abstract void UpdateElement(GameTime gameTime);

        public IGuiElement(Level level)
        {
            this.level = level;
        }

        /// <summary>
        /// The subclass loads its content before basicEffect is taken from the level, so
        /// LoadContentElement cannot use basicEffect.
        /// </summary>
        public void LoadContent()
        {
            LoadContentElement();
            basicEffect = level.basicEffect;
        }

        public virtual void Update(GameTime gameTime)
        {
            if(!Visible)
            {
                return;
            }
            // Time advances before UpdateElement so the subclass sees this frame's time when
            // testing for an animation's end; frameIndex is computed afterwards from whatever
            // animation UpdateElement left, so a switch shows in the same frame.
            playingTime += AnimationUtil.timeUnit(gameTime);
            UpdateElement(gameTime);
            currentAnimation.frameIndex = AnimationUtil.calculateVertexBufferIndex(currentAnimation, gameTime, playingTime);
        }

        public virtual void Draw(GameTime gameTime)
        {
            if(!Visible)
            {
                return;
            }
            // With culling off, quads draw whatever their winding; alpha blending uses the
            // textures' transparency.
            level.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            level.GraphicsDevice.BlendState = BlendState.AlphaBlend;
           
            basicEffect.Texture = currentAnimation.texture;
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.View = level.gameScreenCamera.getViewMatrix();
            basicEffect.Projection = level.gameScreenCamera.getProjectionMatrix();
            basicEffect.World = world;
            AnimationUtil.sampleAnimation(currentAnimation, currentAnimation.frameIndex);

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws only the current frame's range of vertexs, starting at
                // FrameBegins[frameIndex]; the primitive count is that range's vertex count
                // divided by 3, e.g. vertices 60 to 96 give 12 triangles.
                level.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, currentAnimation.vertexs,
                    currentAnimation.FrameBegins[currentAnimation.frameIndex], (currentAnimation.GetFrameEndIndex(currentAnimation.frameIndex) - currentAnimation.FrameBegins[currentAnimation.frameIndex]) / 3);
            }
        }
    }

    /// <summary>
    /// Main HUD panel: plays show, idle and hide animations and overlays the player's score,
    /// right-aligned, while idle.
    /// </summary>
    internal class MainElement : IGuiElement
    {
        /// <summary>
        /// -1 makes the first Update rebuild the score quads unless the score itself is -1.
        /// </summary>
        private long oldScore = -1;
        public AnimationDefinition interfaceHide;
        public AnimationDefinition interfaceIdle;
        public AnimationDefinition interfaceShow;

        private Texture2D number;
        private TextureInfo numberInfo;
        /// <summary>
        /// Glyph sizes in scoreWorld units: glyph 0 uses the narrower 13-wide box, every other
        /// glyph the 16-wide one, all 22 high.
        /// </summary>
        private float numerWidth = 16;
        private float numer1Width = 13;
        private float numerHight = 22;

        /// <summary>
        /// Quad corners, going round the rectangle from the origin; each index matches the corner
        /// index passed to numberInfo.GetVertex.
        /// </summary>
        private Vector3[] box;
        private Vector3[] box1;
        private Vector3 numberPosition;
        private StringBuilder scoreStringBuilder = new StringBuilder(10);

        /// <summary>
        /// scoreTmp collects one rebuild's vertices; score is the fixed 80-vertex array handed to
        /// the draw call, room for 13 digits at 6 vertices each.
        /// </summary>
        private List<VertexPositionColorTexture> scoreTmp = new List<VertexPositionColorTexture>();
        private VertexPositionColorTexture[] score = new VertexPositionColorTexture[80];
        /// <summary>
        /// Translation only, unlike world, which carries the layer's scale.
        /// </summary>
        private Matrix scoreWorld;

        int numberTmp = -1;
        public MainElement(Level level, Matrix world)
            : base(level)
        {
            this.world = world;
        }

        protected override void LoadContentElement()
        {
            string path = "skel\\Gui\\Interface_01\\";
            interfaceHide = level.loadAnimation(path + "Interface_01_Hide");
            interfaceIdle = level.loadAnimation(path + "Interface_01_Idle");
            interfaceShow = level.loadAnimation(path + "Interface_01_Show");

            string numberPath = "images\\GUI\\Interface_Font_01";
            number = level.loadTexture(numberPath);
            numberInfo = level.loadTextureInfo(numberPath + "_fil");

            // Hidden until show is called.
            Visible = false;

            box = new Vector3[4];
            box[0] = Vector3.Zero;
            box[1] = new Vector3(numerWidth, 0, 0);
            box[2] = new Vector3(numerWidth, numerHight, 0);
            box[3] = new Vector3(0, numerHight, 0);
            box1 = new Vector3[4];
            box1[0] = Vector3.Zero;
            box1[1] = new Vector3(numer1Width, 0, 0);
            box1[2] = new Vector3(numer1Width, numerHight, 0);
            box1[3] = new Vector3(0, numerHight, 0);

            // Reads the position from the level's player interface layer rather than from world,
            // so that layer's mainElementPosition must be final before content loads; the score's
            // right edge sits at (182, 22) from it.
            scoreWorld = Matrix.CreateTranslation(Level.Get.playerInterfaceGuiLayer.mainElementPosition + new Vector3(186-4, 22, 0));
        }

        protected override void UpdateElement(GameTime gameTime)
        {
            // Show finished: switch to idle and run the callback once; nextAction is not cleared
            // here, but show replaces it on each new cycle.
            if(currentAnimation == interfaceShow && playingTime > interfaceShow.totalAnimationTime)
            {
                currentAnimation = interfaceIdle;
                playingTime = 0;
                if(nextAction != null)
                {
                    nextAction();
                }
            }
            // Hide finished: the element turns itself off, and the Visible check in Update stops
            // further updates until show is called again.
            if(currentAnimation == interfaceHide && playingTime > interfaceHide.totalAnimationTime)
            {
                Visible = false;
                playingTime = 0;
            }

            if(oldScore != getPlayerScore())
            {
                numberPosition = Vector3.Zero;
                // Every slot is reset so that digits of a longer previous score do not linger when
                // the new score is shorter; unused slots stay default vertices and so form
                // zero-area triangles at the origin.
                for(int i = 0; i < score.Length; i++)
                {
                    score[i] = new VertexPositionColorTexture();
                }
                scoreTmp.Clear();

                scoreStringBuilder.Clear();
                scoreStringBuilder.Concat(getPlayerScore());

                // Walks the text from its last character to its first, placing each glyph further
                // left, so the scoreWorld origin is the right edge.
                for(int i = scoreStringBuilder.Length-1; i >= 0; i--)
                {
                    // Glyph index is the character minus '1', with anything below '1' mapped to 9:
                    // '1' is glyph 0, '9' glyph 8 and '0' glyph 9.
                    numberTmp = scoreStringBuilder[i] - '1';
                    numberTmp = numberTmp < 0 ? 9 : numberTmp;

                    // Glyph 0 ('1') is narrow and advances 14 units; other glyphs advance 12, so
                    // their 16-wide boxes overlap by 4. Example: score 21 puts '1' at x 0 and '2'
                    // at x -14.
                    if (numberTmp == 0)
                    {
                        addNumber(scoreTmp, numberTmp, -numberPosition, Color.White);
                        numberPosition += new Vector3(numer1Width + 1, 0, 0);
                    }
                    else
                    { 
                        addNumber(scoreTmp, numberTmp, -numberPosition, Color.White);
                        numberPosition += new Vector3(numerWidth + 1-5, 0, 0);
                    }
                }
                // The fixed array takes at most 78 digit vertices, that is 13 digits.
                for(int i = 0; i < scoreTmp.Count; i++)
                {
                    score[i] = scoreTmp[i];
                }
            }
            oldScore = getPlayerScore();
        }

        /// <summary>
        /// Appends one glyph as two triangles, corners 0-1-2 and 2-3-0, pairing each box corner
        /// shifted by position with the matching texture corner of glyph num from numberInfo.
        /// </summary>
        private void addNumber(List<VertexPositionColorTexture> nums, int num, Vector3 position, Color color)
        {
            if(num == 0)
            {
                nums.Add(new VertexPositionColorTexture(box1[0]+position, color, numberInfo.GetVertex(num, 0)));
                nums.Add(new VertexPositionColorTexture(box1[1]+position, color, numberInfo.GetVertex(num, 1)));
                nums.Add(new VertexPositionColorTexture(box1[2]+position, color, numberInfo.GetVertex(num, 2)));
            
                nums.Add(new VertexPositionColorTexture(box1[2]+position, color, numberInfo.GetVertex(num, 2)));
                nums.Add(new VertexPositionColorTexture(box1[3]+position, color, numberInfo.GetVertex(num, 3)));
                nums.Add(new VertexPositionColorTexture(box1[0]+position, color, numberInfo.GetVertex(num, 0)));
            }
            else
            {
                nums.Add(new VertexPositionColorTexture(box[0] + position, color, numberInfo.GetVertex(num, 0)));
                nums.Add(new VertexPositionColorTexture(box[1] + position, color, numberInfo.GetVertex(num, 1)));
                nums.Add(new VertexPositionColorTexture(box[2] + position, color, numberInfo.GetVertex(num, 2)));

                nums.Add(new VertexPositionColorTexture(box[2] + position, color, numberInfo.GetVertex(num, 2)));
                nums.Add(new VertexPositionColorTexture(box[3] + position, color, numberInfo.GetVertex(num, 3)));
                nums.Add(new VertexPositionColorTexture(box[0] + position, color, numberInfo.GetVertex(num, 0)));
            }
        }

        /// <summary>
        /// Ignored while the show animation is already current, so repeated calls neither restart
        /// it nor replace the callback. The immediate Update sets frameIndex for the show animation
        /// before the next Draw.
        /// </summary>
        public void show(NextAction action)
        {
            if(currentAnimation != interfaceShow)
            {
                currentAnimation = interfaceShow;
                playingTime = 0;
                nextAction = action;
                Visible = true;
                Update(TheGame.Get.gameTime);
            }
        }

        /// <summary>
        /// Only swaps the animation; Visible stays true until UpdateElement sees the hide animation
        /// end.
        /// </summary>
        public void hide()
        {
            if(currentAnimation != interfaceHide)
            {
                playingTime = 0;
                currentAnimation = interfaceHide;
            }
        }

        /// <summary>
        /// True only during idle, not while showing or hiding; Draw uses it to gate the score.
        /// </summary>
        public bool isShowing()
        {
            return currentAnimation == interfaceIdle;
        }

        public bool isHidden()
        {
            return !Visible;
        }

        /// <summary>
        /// Same panel draw as the base, followed by the score quads over it while idle.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if(!Visible)
            {
                return;
            }

            level.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            level.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            basicEffect.Texture = currentAnimation.texture;
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.View = level.gameScreenCamera.getViewMatrix();
            basicEffect.Projection = level.gameScreenCamera.getProjectionMatrix();
            basicEffect.World = world;
            AnimationUtil.sampleAnimation(currentAnimation, currentAnimation.frameIndex);

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                level.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, currentAnimation.vertexs,
                    currentAnimation.FrameBegins[currentAnimation.frameIndex], (currentAnimation.GetFrameEndIndex(currentAnimation.frameIndex) - currentAnimation.FrameBegins[currentAnimation.frameIndex]) / 3);
            }
            if(isShowing())
            {
                basicEffect.Texture = number;
                basicEffect.TextureEnabled = true;
                basicEffect.VertexColorEnabled = true;
                basicEffect.View = level.gameScreenCamera.getViewMatrix();
                basicEffect.Projection = level.gameScreenCamera.getProjectionMatrix();
                basicEffect.World = scoreWorld;
                // Submits 78 of the 80 vertices as 26 triangles; slots past the current digits are
                // default vertices.
                if (score.Length > 0)
                {
                    foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        level.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, score,
                             0, score.Length / 3);
                    }
                }
            }
        }

        private int getPlayerScore()
        {
            return level.player.score;
        }
    }
}
