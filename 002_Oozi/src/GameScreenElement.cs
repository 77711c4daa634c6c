using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using System.Xml.XPath;
using IndieEngine;
using Oozi.Model;
using Oozi;

namespace Oozi
{
    /// <summary>
    /// Class GameScreenElement
    /// </summary>
    public class GameScreenElement : GameScreenAbstract
    {
        // Clip indices for a [Show, Idle, Hide] element.
        public const int ANIM_IDLE = 1, ANIM_HIDE = 2;

        /// <summary>
        /// Currently played animation
        /// </summary>
        private int playedAnimation;
        public int PlayedAnimation
        {
            get { return playedAnimation; }
        }

        /// <summary>
        /// Is animation being played specific times
        /// </summary>
        private bool playAnimationOnce;

        List<AnimationDefinition> animations = new List<AnimationDefinition>();

        Microsoft.Xna.Framework.Content.ContentManager contentManager;

        /// <summary>
        /// Next animation to play
        /// </summary>
        int nextAnimation = -1;

        /// <summary>
        /// Element contructor
        /// </summary>
        /// <param name="filePath">Animation file</param>
        public GameScreenElement(String filePath)
            : base(TheGame.Get, filePath)
        {
            Initialize();
            LoadAnimation(filePath);
        }

        /// <summary>
        /// Animations here load through the given content manager, and empty paths are not skipped.
        /// </summary>
        public GameScreenElement(String[] filePaths, Microsoft.Xna.Framework.Content.ContentManager content) : base(TheGame.Get, filePaths[0])
        {
            this.contentManager = content;

            Initialize();
            foreach (string path in filePaths)
            {
                LoadAnimation(path);
            }
        }

        /// <summary>
        /// Element contructor
        /// </summary>
        /// <param name="filePaths">Animation files</param>
        public GameScreenElement(params String[] filePaths)
            : base(TheGame.Get, filePaths[0])
        {
            Initialize();
            foreach (string path in filePaths)
            {
                // Empty paths are skipped, but the first path still goes to the base constructor
                // as given.
                if (!path.Equals(""))
                {
                    LoadAnimation(path);
                }
            }
        }

        /// <summary>
        /// Load animation
        /// </summary>
        /// <param name="path"></param>
        void LoadAnimation(String path)
        {
            AnimationDefinition animation;
            if (contentManager == null)
            {
                animation = service.loadAnimation(path);
            }
            else
            {
                animation = AnimationUtil.loadAnimation(contentManager, path);
            }
            AddAnimation(animation);
        }

        public void AddAnimation(AnimationDefinition animation)
        {
            animations.Add(animation);
            // The first animation added becomes current, so an element shows something without an
            // explicit PlayAnimation call.
            if (currentAnimation == null)
            {
                currentAnimation = animation;
            }
        }

        public GameScreenElement(TheGame game)
            : base(game, "")
        {
        }

        protected override void LoadContent()
        {
        }

        /// <summary>
        /// Updates specific elements
        /// </summary>
        protected override void UpdateElement()
        {
        }

        /// <summary>
        /// Updates animation and specific elements
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // State before the base update is kept so the frame where the clip ends can be
            // detected.
            bool wasEnded = isEnded();
            int oldFrameIndex = frameIndex;
            base.Update(gameTime);

            if (!wasEnded && isEnded()) //do current clip was ended it should be reset to frame index
            {
                // On the frame the clip ends, the frame index is restored so the last shown frame
                // stays instead of the reset one.
                frameIndex = oldFrameIndex;
            }

            // A queued animation starts only after the current one ends and is cleared so it plays
            // once.
            if (isEnded() && nextAnimation != -1)
            {
                PlayAnimation(nextAnimation);
                nextAnimation = -1;
            }

            if (isEnded() && playAnimationOnce)
            {
                // A one-shot animation is dropped when it ends, so nothing is drawn until another
                // is played.
                currentAnimation = null;
            }
        }

        /// <summary>
        /// Plays pecific animation
        /// </summary>
        /// <param name="index">Animation to play index</param>
        public void PlayAnimation(int index)
        {
            currentAnimation = animations[index];
            playedAnimation = index;
            playingTime = 0;
            playAnimationOnce = false;
            // An immediate update makes the new clip's first frame valid before the next draw.
            base.Update(TheGame.Get.gameTime);
        }

        /// <summary>
        /// Plays certain animation once
        /// </summary>
        /// <param name="index">Animation index to play</param>
        public void PlayAnimationOnce(int index)
        {
            PlayAnimation(index);
            // Set after PlayAnimation, which resets this flag.
            playAnimationOnce = true;
        }

        /// <summary>
        /// Sets the next animation to play
        /// </summary>
        /// <param name="nextAnimationIndex">Next animation to play index</param>
        public void SetNextAnimation(int nextAnimationIndex)
        {
            nextAnimation = nextAnimationIndex;
        }
    }
}
