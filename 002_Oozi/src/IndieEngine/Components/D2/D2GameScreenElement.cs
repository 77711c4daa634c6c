/*
 * Scene node that hosts a GameScreenElement model and drives its clips from the node's selection
 * state. OnSelected and OnDeselected only flip IsSelected. PostUpdate advances the model and, when
 * its clip has ended or the node is deselected, picks the next clip among the configured show,
 * normal, on-selected, selected and on-deselected indices. Draw turns the draw values into the
 * model's World matrix before drawing it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Oozi;
using ProjectMercury.Emitters;

namespace IndieEngine.Components.D2
{
    public class D2GameScreenElement : D2Group
    {
        /// <summary>
        /// Clip indices of a [Show, Idle, Hide] element; ENDED (done, no longer SHOW or HIDE) plays
        /// the idle clip.
        /// </summary>
        public enum States { SHOW, IDLE, HIDE, ENDED = IDLE }

        private GameScreenElement gameScreenElement;
        /// <summary>
        /// Throws on null; otherwise Size is the current clip's width and height times 10, e.g. a
        /// 30 by 8 clip gives 300 by 80.
        /// </summary>
        public GameScreenElement GameScreenElement { get { return gameScreenElement; } set{gameScreenElement = value; 
        if (gameScreenElement == null) throw new Exception("GameScreenAbstract can't be null");
            Size = new Vector2(gameScreenElement.CurrentAnimation.width, gameScreenElement.CurrentAnimation.height) * 10;
        } } 
        public bool IsSelected { get; set; }
        public float yScale = 1;
        public bool HideWhenAnimationFinished { get; set; }
        /// <summary>
        /// Clip indices for each role; -1 means not configured, and several transitions below test
        /// for -1 before switching.
        /// </summary>
        public int OnSelectedAnimationIndex=-1;
        public int OnDeselectedAnimationIndex=-1;
        public int NormalAnimationIndex=-1;
        public int SelectedAnimationIndex=-1;
        public int ShowAnimationIndex=-1;
        public int HideAnimationIndex=-1;
        public Vector2 ScaleOverride = Vector2.One;

        public D2GameScreenElement(D2Group parent)
            : base(parent)
        {

        }

        public D2GameScreenElement(D2Group parent , GameScreenElement gameScreenAbstract)
            : base(parent)
        {
            GameScreenElement = gameScreenAbstract;
        }

        public override void PreUpdate()
        {
            base.PreUpdate();
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
            gameScreenElement.Update(TheGame.Get.gameTime);
            // While selected, the clip changes only after it ends; when not selected this branch
            // runs on every update, so deselecting can cut a selected clip short.
            if (gameScreenElement.isEnded()
                    || !IsSelected
                    )
            {
                if (IsSelected)
                {
                    // Selected: from normal (when an on-selected clip exists) or from show, play
                    // on-selected; from on-selected (when a selected clip exists) or from
                    // on-deselected, settle on selected.
                    if ((OnSelectedAnimationIndex != -1 && gameScreenElement.PlayedAnimation == NormalAnimationIndex)
                        || gameScreenElement.PlayedAnimation == ShowAnimationIndex)
                        gameScreenElement.PlayAnimation(OnSelectedAnimationIndex);
                    else if ((SelectedAnimationIndex != -1 && gameScreenElement.PlayedAnimation == OnSelectedAnimationIndex)
                        || gameScreenElement.PlayedAnimation == OnDeselectedAnimationIndex)
                        gameScreenElement.PlayAnimation(SelectedAnimationIndex);
                }
                else
                {
                    // Deselected: leaving selected or on-selected plays on-deselected at once;
                    // once that clip ends, normal follows.
                    if (OnDeselectedAnimationIndex != -1 && (gameScreenElement.PlayedAnimation == SelectedAnimationIndex
                        || gameScreenElement.PlayedAnimation == OnSelectedAnimationIndex))
                        gameScreenElement.PlayAnimation(OnDeselectedAnimationIndex);
                    else if (gameScreenElement.isEnded() && NormalAnimationIndex != -1 && gameScreenElement.PlayedAnimation == OnDeselectedAnimationIndex)
                        gameScreenElement.PlayAnimation(NormalAnimationIndex);



                    // A finished show clip hands over to normal; this runs only while not
                    // selected, and the selected branch handles show otherwise.
                    if (ShowAnimationIndex != -1 && gameScreenElement.isEnded() && gameScreenElement.PlayedAnimation == ShowAnimationIndex)
                        gameScreenElement.PlayAnimation(NormalAnimationIndex);
                }
            }
            // Hides the node after any clip ends, not only the hide clip.
            if (HideWhenAnimationFinished && gameScreenElement.isEnded())
                IsHidden = true;
        }


        public override void Draw(Vector2 screenOffset)
        {
            // Nothing is drawn when the node is hidden, fully transparent or scaled to zero.
            if (isHiddenDrawValue ||colorDrawValue.A==0 || scaleDrawValue == 0)
                return;
            if (GameScreenElement == null)
                throw new Exception("ModelDrawValue == null");
            float sX = scaleDrawValue;
            float sY = scaleDrawValue;
            // Exactly (1, 1) means no override; any other value replaces the scale on X and Y. For
            // example, (2, 1) gives X 20 and Y 10 times yScale, while Z keeps scaleDrawValue times
            // 10.
            if (ScaleOverride != Vector2.One)
            {
                sX = ScaleOverride.X;
                sY = ScaleOverride.Y;
            }

            // yScale stretches only the model's height, as D2Text's does its glyphs; the model is
            // placed at its position. The 10 times scale matches the Size set on assignment.
            gameScreenElement.World = Matrix.CreateScale(10 * sX, 10 * sY * yScale, scaleDrawValue * 10) * Matrix.CreateTranslation(positionDrawValue.toVector3());
            gameScreenElement.Draw(TheGame.Get.gameTime);
            base.Draw(screenOffset);
        }



        public override void OnSelected()
        {
            base.OnSelected();
            IsSelected = true;
        }

        public override void OnDeselected()
        {
            base.OnDeselected();
            IsSelected = false;
            
        }
    }
}
