using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using IndieEngine;

namespace Oozi
{
    public class GameScreenLoading : GameScreenAbstract
    {
        private ContentManager LoadingScreenContent;

        public enum AnimationType
        {
            Default,
            Trial,
            Story01,
            Story02,
            Story03,
            Story04,
            Story05,
            Story06,
            Story07,
            Story08,
            Story09,
            Story10,
            Story11,
            Story12,
            Story13,
            Story14,
            Story15,
            Story16,
            Story17,
            Story18,
            Story19,
            Story20,
            Story21,
            Story22,
            Story23,
            Story24,
            Challenge01Background,
            Challenge02Background,
            Challenge03Background,
            Challenge04Background,
            Challenge01,
            Challenge02,
            Challenge03,
            Challenge04,
            Challenge05,
            Challenge06,
            Challenge07,
            Challenge08,
            Challenge09,
            Challenge10,
            Challenge11,
            Challenge12,
            Challenge13,
            Challenge14,
            Challenge15,
            Challenge16,
            Challenge17,
            Challenge18,
            Challenge19,
            Challenge20,
            Challenge21,
            Challenge22,
            Challenge23,
            Challenge24,
            Challenge25,
            Challenge26,
            Challenge27,
            Challenge28,
            Challenge29,
            Challenge30,
            Challenge31,
            Challenge32,
            Challenge33,
            Challenge34,
            Challenge35,
            Challenge36,
            Challenge37,
            Challenge38,
            Challenge39,
            Challenge40,
            Challenge41,
            Challenge42,
            Challenge43,
            Challenge44,
            Arcade01,
            Arcade02,
            Arcade03,
            Arcade04,
            Arcade05,
            Arcade06,
            Arcade07,
            Arcade08,
            Arcade09,
            Arcade10,
            Arcade11,
            Arcade12,
            Arcade13,
            Arcade14,
            Arcade15,
            Arcade16,
            Arcade17,
            Arcade18,
            Arcade19,
            Arcade20,
            
            
        }

        private enum State
        {
            Show,
            Idle,
            IdleToContinue,
            Continue,
            Hide
        }


        private State currentState;
        public bool dontWaitForAction;

        public AnimationType currentAnimationType;
        public AnimationType extraAnimationType;
        
        private AnimationDefinition animationHide;
        private AnimationDefinition animationShow;
        public AnimationDefinition animationIdle;
        private AnimationDefinition animationIdleToContinue;
        private AnimationDefinition animationContinue;

        public AnimationDefinition animationHideExtra;
        public AnimationDefinition animationShowExtra;
        public AnimationDefinition animationIdleExtra;
        private AnimationDefinition animationIdleToContinueExtra;
        private AnimationDefinition animationContinueExtra;

       

        private List<string> animationsNames = new List<string>();

        private bool processLoadingFinished;
        private NextAction loadingFinishedNextAction;
        private NextAction onContinuePressed;

        public GameScreenLoading(TheGame game)
            : base(game, "Loading ... ")
        {
            LoadingScreenContent = new ContentManager(TheGame.Get.Services, Configuration.RESOURCES);
        }

        public override void Initialize()
        {
            base.Initialize();
            camera = new GameScreenCamera(TheGame.Get, true);
        }

        protected override void InitializeElement()
        {
            Enabled = false;
            Visible = false;
        }

        public void show(NextAction action, AnimationType animationType)
        {
            if (!Enabled)
            {


                LoadingScreenContent.Unload();

                string name = animationsNames[(int)animationType];
                if ((int)animationType >= (int)AnimationType.Challenge01 && (int)animationType <= (int)AnimationType.Arcade20)
                {
                    extraAnimationType = animationType;
                    animationShowExtra = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Show");
                    animationIdleExtra = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Idle");
                    animationHideExtra = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Hide");
                    animationIdleToContinueExtra = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Idle_To_Continue");
                    animationContinueExtra = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Continue");
                    if ((int)animationType >= (int)AnimationType.Challenge01 && (int)animationType <= (int)AnimationType.Challenge11
                        || (int)animationType >= (int)AnimationType.Arcade01 && (int)animationType <= (int)AnimationType.Arcade05)
                    {
                        animationType = AnimationType.Challenge01Background;
                    }
                    if ((int)animationType >= (int)AnimationType.Challenge12 && (int)animationType <= (int)AnimationType.Challenge22
                        || (int)animationType >= (int)AnimationType.Arcade06 && (int)animationType <= (int)AnimationType.Arcade10)
                    {
                        animationType = AnimationType.Challenge02Background;
                    }
                    if ((int)animationType >= (int)AnimationType.Challenge23 && (int)animationType <= (int)AnimationType.Challenge33
                        || (int)animationType >= (int)AnimationType.Arcade11 && (int)animationType <= (int)AnimationType.Arcade15)
                    {
                        animationType = AnimationType.Challenge03Background;
                    }
                    if ((int)animationType >= (int)AnimationType.Challenge34 && (int)animationType <= (int)AnimationType.Challenge44
                        || (int)animationType >= (int)AnimationType.Arcade16 && (int)animationType <= (int)AnimationType.Arcade20)
                    {
                        animationType = AnimationType.Challenge04Background;
                    }
                }
                name = animationsNames[(int)animationType];

                animationShow = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Show");
                animationIdle = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Idle");
                animationHide = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Hide");
                animationIdleToContinue = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Idle_To_Continue");
                animationContinue = AnimationUtil.loadAnimation(LoadingScreenContent, "skel/Gui/" + name + "/" + name + "_Continue");

                this.currentAnimationType = animationType;

                currentAnimation = animationShow;
                currentAnimation.frameIndex = 0;
                currentState = State.Show;
                playingTime = 0;
                Visible = true;
                Enabled = true;
                nextAction = action;
                processLoadingFinished = false;
                world = Matrix.CreateScale(10) * Matrix.CreateTranslation(Vector3.Zero);


            }

 
        }

        public void loadingFinished(NextAction action)
        {
            processLoadingFinished = true;
            loadingFinishedNextAction = action;


        }

        public bool isLoading()
        {
            return Enabled && onContinuePressed == null;
        }

        public bool isLoadingIdle()
        {
            return Enabled && onContinuePressed == null && currentState == State.Idle;
        }


        protected override void LoadContent()
        {
            LoadAnimationSet("Xbox_Loading_01");
            LoadAnimationSet("Xbox_Loading_Trial_01");

            LoadAnimationSet("Xbox_Loading_0101");
            LoadAnimationSet("Xbox_Loading_0102");
            LoadAnimationSet("Xbox_Loading_0103");
            LoadAnimationSet("Xbox_Loading_0104");
            LoadAnimationSet("Xbox_Loading_0105");
            LoadAnimationSet("Xbox_Loading_0106");

            LoadAnimationSet("Xbox_Loading_0201");
            LoadAnimationSet("Xbox_Loading_0202");
            LoadAnimationSet("Xbox_Loading_0203");
            LoadAnimationSet("Xbox_Loading_0204");
            LoadAnimationSet("Xbox_Loading_0205");
            LoadAnimationSet("Xbox_Loading_0206");

            LoadAnimationSet("Xbox_Loading_0301");
            LoadAnimationSet("Xbox_Loading_0302");
            LoadAnimationSet("Xbox_Loading_0303");
            LoadAnimationSet("Xbox_Loading_0304");
            LoadAnimationSet("Xbox_Loading_0305");
            LoadAnimationSet("Xbox_Loading_0306");

            LoadAnimationSet("Xbox_Loading_0401");
            LoadAnimationSet("Xbox_Loading_0402");
            LoadAnimationSet("Xbox_Loading_0403");
            LoadAnimationSet("Xbox_Loading_0404");
            LoadAnimationSet("Xbox_Loading_0405");
            LoadAnimationSet("Xbox_Loading_0406");

            LoadAnimationSet("Xbox_Loading_ChBackground_01");
            LoadAnimationSet("Xbox_Loading_ChBackground_02");
            LoadAnimationSet("Xbox_Loading_ChBackground_03");
            LoadAnimationSet("Xbox_Loading_ChBackground_04");

            LoadAnimationSet("Xbox_Loading_Ch01");
            LoadAnimationSet("Xbox_Loading_Ch03");
            LoadAnimationSet("Xbox_Loading_Ch04");
            LoadAnimationSet("Xbox_Loading_Ch06");
            LoadAnimationSet("Xbox_Loading_Ch07");
            LoadAnimationSet("Loading_Ep01_Ch06");

            LoadAnimationSet("Xbox_Loading_Ch02");
            LoadAnimationSet("Loading_Ep01_BonusCh02");
            LoadAnimationSet("Loading_Ep01_BonusCh03");
            LoadAnimationSet("Xbox_Loading_Ch05");
            LoadAnimationSet("Loading_Ep01_BonusCh05");

            LoadAnimationSet("Loading_Ep02_Ch01");
            LoadAnimationSet("Loading_Ep02_Ch02");
            LoadAnimationSet("Loading_Ep02_Ch03");
            LoadAnimationSet("Loading_Ep02_Ch04");
            LoadAnimationSet("Loading_Ep02_Ch05");
            LoadAnimationSet("Loading_Ep02_TrialCh01");
            LoadAnimationSet("Loading_Ep02_BonusCh01");
            LoadAnimationSet("Loading_Ep02_BonusCh03");
            LoadAnimationSet("Loading_Ep02_BonusCh02");
            LoadAnimationSet("Loading_Ep02_BonusCh04");
            LoadAnimationSet("Loading_Ep02_BonusCh05");

            LoadAnimationSet("Loading_Ep03_Ch01");
            LoadAnimationSet("Loading_Ep03_Ch02");
            LoadAnimationSet("Loading_Ep03_Ch03");
            LoadAnimationSet("Loading_Ep03_Ch04");
            LoadAnimationSet("Loading_Ep03_Ch05");
            LoadAnimationSet("Loading_Ep03_TrialCh01");
            LoadAnimationSet("Loading_Ep03_BonusCh01");
            LoadAnimationSet("Loading_Ep03_BonusCh02");
            LoadAnimationSet("Loading_Ep03_BonusCh03");
            LoadAnimationSet("Loading_Ep03_BonusCh04");
            LoadAnimationSet("Loading_Ep03_BonusCh05");

            LoadAnimationSet("Loading_Ep04_Ch01");
            LoadAnimationSet("Loading_Ep04_Ch02");
            LoadAnimationSet("Loading_Ep04_Ch03");
            LoadAnimationSet("Loading_Ep04_Ch04");
            LoadAnimationSet("Loading_Ep04_Ch05");
            LoadAnimationSet("Loading_Ep04_TrialCh01");
            LoadAnimationSet("Loading_Ep04_BonusCh01");
            LoadAnimationSet("Loading_Ep04_BonusCh02");
            LoadAnimationSet("Loading_Ep04_BonusCh03");
            LoadAnimationSet("Loading_Ep04_BonusCh04");
            LoadAnimationSet("Loading_Ep04_BonusCh05");

            LoadAnimationSet("Xbox_Loading_Arc01");
            LoadAnimationSet("Xbox_Loading_Arc02");
            LoadAnimationSet("Xbox_Loading_Arc03");
            LoadAnimationSet("Xbox_Loading_Arc04");
            LoadAnimationSet("Xbox_Loading_Arc05");

            LoadAnimationSet("Loading_Ep02_Arc01");
            LoadAnimationSet("Loading_Ep02_Arc02");
            LoadAnimationSet("Loading_Ep02_Arc03");
            LoadAnimationSet("Loading_Ep02_Arc04");
            LoadAnimationSet("Loading_Ep02_Arc05");

            LoadAnimationSet("Loading_Ep03_Arc01");
            LoadAnimationSet("Loading_Ep03_Arc02");
            LoadAnimationSet("Loading_Ep03_Arc03");
            LoadAnimationSet("Loading_Ep03_Arc04");
            LoadAnimationSet("Loading_Ep03_Arc05");

            LoadAnimationSet("Loading_Ep04_Arc01");
            LoadAnimationSet("Loading_Ep04_Arc02");
            LoadAnimationSet("Loading_Ep04_Arc03");
            LoadAnimationSet("Loading_Ep04_Arc04");
            LoadAnimationSet("Loading_Ep04_Arc05");


        }

        private void LoadAnimationSet(String name)
        {
            animationsNames.Add(name);
        }

        protected override void UpdateElement()
        {

            if (processLoadingFinished)
            {
                currentAnimation = animationIdleToContinue;
                currentAnimation.frameIndex = 0;
                playingTime = 0;
                currentState = State.IdleToContinue;
                processLoadingFinished = false;
                onContinuePressed = loadingFinishedNextAction;
                loadingFinishedNextAction = null;
            }

            if (isEnded())
            {
                if (currentState == State.Show)
                {
                    currentState = State.Idle;
                    currentAnimation = animationIdle;
                    currentAnimation.frameIndex = 0;
                    playingTime = 0;
                    if (nextAction != null)
                    {
                        nextAction.Invoke();
                        nextAction = null;
                    }
                }
                if (currentState == State.IdleToContinue)
                {
                    currentState = State.Continue;
                    currentAnimation = animationContinue;
                    currentAnimation.frameIndex = 0;
                    playingTime = 0;
                    Level.playSound("Star_Collect_01");

                }
                if (currentState == State.Hide && onContinuePressed != null)
                {
                    onContinuePressed.Invoke();
                    onContinuePressed = null;
                    Visible = false;
                    Enabled = false;
                }

            }
            if (currentState == State.Continue)
            {

#if WINDOWS
                if (InputModule.Get.MainController==null || InputModule.Get.MainController.IsAnyKeyPressed() || dontWaitForAction)
                {
                    currentState = State.Hide;
                    currentAnimation = animationHide;
                    currentAnimation.frameIndex = 0;
                    playingTime = 0;
                    dontWaitForAction = false;
                }

#else
                if (InputModule.Get.MainController==null || InputModule.Get.MainController.IsAnyKeyPressed() || dontWaitForAction)
                {
                    currentState = State.Hide;
                    currentAnimation = animationHide;
                    currentAnimation.frameIndex = 0;
                    playingTime = 0;
                    dontWaitForAction = false;
                }
#endif
            }
            if (currentAnimationType == AnimationType.Challenge01Background
                || currentAnimationType == AnimationType.Challenge02Background
                || currentAnimationType == AnimationType.Challenge03Background
                || currentAnimationType == AnimationType.Challenge04Background)
            {
                frameIndex = AnimationUtil.calculateVertexBufferIndex(currentAnimation, null, playingTime);
            }
           
        }


        public override void Draw(GameTime gameTime)
        {
            float scale = IndieEngine.GraphicsModule.Get.ViewportSize.X / 1280.0f;
            float y = TheGame.Get.LetterboxingHeight;
            if (!TheGame.Get.GameState.IsLetterboxing)
            {
                y = ((int)(IndieEngine.GraphicsModule.Get.ViewportSize.Y) - (int)(IndieEngine.GraphicsModule.Get.ViewportSize.X / 1.77777777f)) / 2;
            }
            world = Matrix.CreateScale(10 * scale) * Matrix.CreateTranslation(new Vector3(0, y, 0));
            base.Draw(gameTime);

            if (currentAnimationType == AnimationType.Challenge01Background
                || currentAnimationType == AnimationType.Challenge02Background
                || currentAnimationType == AnimationType.Challenge03Background
                || currentAnimationType == AnimationType.Challenge04Background)
            {
                AnimationDefinition drawAnim = animationIdleExtra; ;
                if (currentAnimation == animationShow)
                {
                    drawAnim = animationShowExtra;
                }
                if (currentAnimation == animationHide)
                {
                    drawAnim = animationHideExtra;
                }
                if (currentAnimation == animationIdleToContinue)
                {
                    drawAnim = animationIdleToContinueExtra;
                }
                if (currentAnimation == animationContinue)
                {
                    drawAnim = animationContinueExtra;
                }
                drawAnimation(drawAnim, AnimationUtil.calculateVertexBufferIndex(drawAnim, null, playingTime));
            }


        }

        public static void DrawLetterbox()
        {
            GraphicsModule.Get.SpriteBatch.Begin();
            GraphicsModule.Get.SpriteBatch.Draw(RenderTools.WhiteSquareTexture, new Rectangle(0, 0, (int)IndieEngine.GraphicsModule.Get.ViewportSize.X, (int)TheGame.Get.LetterboxingHeight), Color.Black);
            GraphicsModule.Get.SpriteBatch.Draw(RenderTools.WhiteSquareTexture, new Rectangle(0, (int)IndieEngine.GraphicsModule.Get.ViewportSize.Y - (int)TheGame.Get.LetterboxingHeight, (int)(IndieEngine.GraphicsModule.Get.ViewportSize.X), (int)TheGame.Get.LetterboxingHeight), Color.Black);
            GraphicsModule.Get.SpriteBatch.End();
        }


    }
}
