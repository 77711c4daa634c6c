/*
 * Runs the in-level heads-up display: the main score panel, three hearts, a row of three stars,
 * and two small pop-up panels for secret stars and oxygen time. All positions derive from
 * mainElementPosition, which the constructor shifts for the safe area or letterbox before
 * Initialize builds the elements. Showing the interface starts a callback chain: the main panel's
 * finished show animation reveals heart 1, which can pass on to hearts 2 and 3 by level type and
 * difficulty. Update drives every element each frame and fades the stars and pop-up texts in step
 * with their animations.
 */
using System;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;
using IndieEngine.Components.D2;

namespace Oozi
{
    public class LevelScreenPlayerInterface : LevelScreenAbstract
    {
        private MainElement mainElement;
        private HealthElement health1;
        private HealthElement health2;
        private HealthElement health3;

        private D2Group starsGroup;
        private D2Image[] stars;

        /// <summary>
        /// Scale used in the world matrices of the main panel and hearts; stars, pop-ups and
        /// particle positions use unscaled offsets.
        /// </summary>
        private float scale = 9.9f;
        /// <summary>
        /// Read by MainElement to place the score, so it must not change after content loads.
        /// </summary>
        public Vector3 mainElementPosition = new Vector3(0, 6, 0);
        /// <summary>
        /// Heart offsets from mainElementPosition, 32 units apart.
        /// </summary>
        private Vector3 health1Position = new Vector3(96, 49, 0);
        private Vector3 health2Position = new Vector3(128, 49, 0);
        private Vector3 health3Position = new Vector3(160, 49, 0);

        private D2GameScreenElement interfaceSecret;
        private D2Text secretStarsCount;
        /// <summary>
        /// Seconds left in the secret panel's hold phase; showSecretStarInterface sets it to 5.
        /// </summary>
        private float secretStarsTime = 0;

        private D2GameScreenElement interfaceOxygen;
        private D2Text oxygenTimeText;
        /// <summary>
        /// Seconds left in the oxygen panel's hold phase; each showOxygenTimeLeftInterface call
        /// resets it to 0.5.
        /// </summary>
        private float oxygenTime = 0;

        public LevelScreenPlayerInterface(Level level)
            : base(level, "Player Inteface")
        {
            this.level = level;

            // Safe area adds a fixed (120, 72); otherwise (20, letterbox height + 20), e.g. a
            // 40-unit letterbox turns the base (0, 6) into (20, 66).
            float offset = TheGame.Get.LetterboxingHeight + 20;
            if (TheGame.Get.UseSafeArea)
            {
                mainElementPosition += new Vector3(120, 72, 0);
            }
            else
            {
                mainElementPosition += new Vector3(20, offset, 0);
            }
        }

        public override void Initialize()
        {
            // Scale is applied before translation, so the position itself is not multiplied by
            // scale.
            mainElement = new MainElement(level, Matrix.CreateScale(scale)*Matrix.CreateTranslation(mainElementPosition));
            health1 = new HealthElement(level, Matrix.CreateScale(scale)*Matrix.CreateTranslation(mainElementPosition+health1Position));
            health2 = new HealthElement(level, Matrix.CreateScale(scale)*Matrix.CreateTranslation(mainElementPosition + health2Position));
            health3 = new HealthElement(level, Matrix.CreateScale(scale)*Matrix.CreateTranslation(mainElementPosition + health3Position));
            // Starts disabled and invisible; showPlayerInterface turns both on.
            Enabled = false;
            Visible = false;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            mainElement.LoadContent();
            health1.LoadContent();
            health2.LoadContent();
            health3.LoadContent();

            starsGroup = new D2Group(null);
           
            // Background for the star row at texture index 46, sitting at the group origin.
            D2Image backDoor = new D2Image(starsGroup, UIMenu.Get.InterfaceTexture);
            backDoor.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 46);
            // The star group's origin is mainElementPosition plus (80, -5).
            starsGroup.Position = (mainElementPosition+new Vector3(80,-5,0)).toVector2();

            stars = new D2Image[3];
            // Three stars at texture index 45, at x 11, 32 and 53 relative to the group.
            for(int i = 0; i < stars.Length; i++)
            {
                D2Image tmp = new D2Image(starsGroup, UIMenu.Get.InterfaceTexture);
                tmp.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 45);
                tmp.Position = new Vector2(11 + i * 21, -1);
                stars[i] = tmp;
            }

            // Both pop-ups sit at the same spot, 31 right and 100 down from the main panel, so the
            // two overlap if shown together. Update treats animation 0 as fade-in, 1 as a timed
            // hold and 2 as fade-out.
            interfaceSecret = new D2GameScreenElement(null, new GameScreenElement("skel/Gui/Interface_Small_Secret_01/Interface_Small_Secret_01_Show",
                                                                                  "skel/Gui/Interface_Small_Secret_01/Interface_Small_Secret_01_Idle",
                                                                                  "skel/Gui/Interface_Small_Secret_01/Interface_Small_Secret_01_Hide"));
            interfaceSecret.GameScreenElement.currentAnimation.isLooped = false;
            interfaceSecret.Position = mainElementPosition.toVector2() + new Vector2(31,100);
            
            interfaceOxygen = new D2GameScreenElement(null, new GameScreenElement("skel/Gui/Interface_Small_Oxy_01/Interface_Small_Oxy_01_Show",
                                                                                  "skel/Gui/Interface_Small_Oxy_01/Interface_Small_Oxy_01_Idle",
                                                                                  "skel/Gui/Interface_Small_Oxy_01/Interface_Small_Oxy_01_Hide"));
            interfaceOxygen.GameScreenElement.currentAnimation.isLooped = false;
            interfaceOxygen.Position = mainElementPosition.toVector2() + new Vector2(31, 100);
           
            // The count text is a child of the panel, top-left aligned at (50, 1.5) from it; its
            // alpha is set in Update.
            secretStarsCount = new D2Text(interfaceSecret);
            secretStarsCount.HorizontalAlignment = D2Element.HorizontalAlignmentType.Left;
            secretStarsCount.VerticalAlignment = D2Element.VerticalAlignmentType.Top;
            secretStarsCount.TextHorizontalAlignment = D2Element.HorizontalAlignmentType.Left;
            secretStarsCount.TextVerticalAlignment = D2Element.VerticalAlignmentType.Top;
            secretStarsCount.SetFont("small");
            secretStarsCount.FontSize = 1.1f;
            secretStarsCount.Position = new Vector2(50, 1.5f);

            oxygenTimeText = new D2Text(interfaceOxygen);
            oxygenTimeText.HorizontalAlignment = D2Element.HorizontalAlignmentType.Left;
            oxygenTimeText.VerticalAlignment = D2Element.VerticalAlignmentType.Top;
            oxygenTimeText.TextHorizontalAlignment = D2Element.HorizontalAlignmentType.Left;
            oxygenTimeText.TextVerticalAlignment = D2Element.VerticalAlignmentType.Top;
            oxygenTimeText.SetFont("small");
            oxygenTimeText.FontSize = 1.1f;
            oxygenTimeText.Position = new Vector2(50, 1.5f);
        }

        public override void Update(GameTime gameTime)
        {
            // The main element updates first so the star fade below reads this frame's animation
            // and playingTime.
            mainElement.Update(gameTime);
            health1.Update(gameTime);
            health2.Update(gameTime);
            health3.Update(gameTime);

            starsGroup.PreUpdate();
            starsGroup.PostUpdate();
            if(mainElement.currentAnimation == mainElement.interfaceShow)
            {
                // Stars fade in with the show animation: alpha is 255 times the fraction played,
                // e.g. half way gives 127. The fraction cannot pass 1 here because MainElement
                // switches to idle in the same Update once playingTime exceeds the total; during
                // idle the alpha keeps its last value.
                starsGroup.AlphaModifier = (byte)(255*Math.Max(0,mainElement.playingTime/mainElement.currentAnimation.totalAnimationTime));
            }
            if(mainElement.currentAnimation == mainElement.interfaceHide)
            {
                // Fade-out mirrors the fade-in; when the hide ends, Visible turns false and the
                // check below zeroes alpha.
                starsGroup.AlphaModifier = (byte)(255 * Math.Max(0, 1-mainElement.playingTime / mainElement.currentAnimation.totalAnimationTime));
            }
            // Stars appear only on arcade levels while the main panel is visible; this overrides
            // both fades.
            if(!mainElement.Visible || !level.isArcadeLevel())
            {
                starsGroup.AlphaModifier = 0;
            }

            interfaceSecret.PreUpdate();
            interfaceSecret.PostUpdate();

            interfaceOxygen.PreUpdate();
            interfaceOxygen.PostUpdate();

            // Secret panel phases: animation 0 fades the count text in with the animation, 1 holds
            // for secretStarsTime seconds, and 2 fades the text out until the panel hides itself
            // once that animation has ended.
            if(!interfaceSecret.IsHidden)
            {
                if(interfaceSecret.GameScreenElement.PlayedAnimation == 0)
                {
                    secretStarsCount.AlphaModifier = (byte)((interfaceSecret.GameScreenElement.playingTime/interfaceSecret.GameScreenElement.CurrentAnimation.totalAnimationTime)*255);
                }
                if(interfaceSecret.GameScreenElement.PlayedAnimation == 1)
                {
                    secretStarsTime -= gameTime.ElapsedSeconds();
                    if(secretStarsTime < 0)
                    {
                        // The hold ends on the timer, not on the animation; with secretStarsTime
                        // at 5 that is about five seconds.
                        interfaceSecret.GameScreenElement.PlayAnimation(2);
                    }
                }
                // Tested before the alpha line, so on the final frame the panel is hidden while
                // the text still gets its last fade value.
                if(interfaceSecret.GameScreenElement.PlayedAnimation == 2 && interfaceSecret.GameScreenElement.isEnded())
                {
                    interfaceSecret.IsHidden = true;
                }
                if(interfaceSecret.GameScreenElement.PlayedAnimation == 2)
                {
                    secretStarsCount.AlphaModifier = (byte)((1-interfaceSecret.GameScreenElement.playingTime / interfaceSecret.GameScreenElement.CurrentAnimation.totalAnimationTime) * 255);
                }
            }

            // Same phases as the secret panel, timed by oxygenTime, which callers keep refreshing.
            if (!interfaceOxygen.IsHidden)
            {
                if (interfaceOxygen.GameScreenElement.PlayedAnimation == 0)
                {
                    oxygenTimeText.AlphaModifier = (byte)((interfaceOxygen.GameScreenElement.playingTime / interfaceOxygen.GameScreenElement.CurrentAnimation.totalAnimationTime) * 255);
                }
                if (interfaceOxygen.GameScreenElement.PlayedAnimation == 1)
                {
                    oxygenTime -= gameTime.ElapsedSeconds();
                    if (oxygenTime < 0)
                    {
                        interfaceOxygen.GameScreenElement.PlayAnimation(2);
                    }
                }
                if (interfaceOxygen.GameScreenElement.PlayedAnimation == 2 && interfaceOxygen.GameScreenElement.isEnded())
                {
                    interfaceOxygen.IsHidden = true;
                }
                if (interfaceOxygen.GameScreenElement.PlayedAnimation == 2)
                {
                    oxygenTimeText.AlphaModifier = (byte)((1-interfaceOxygen.GameScreenElement.playingTime / interfaceOxygen.GameScreenElement.CurrentAnimation.totalAnimationTime) * 255);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The screen's own hidden flag gates every element, the pop-ups included.
            if(IsHidden)
            {
                return;
            }

            // 3D panels and hearts draw first, then the 2D star row and pop-ups, with no extra
            // offset beyond their own positions.
            mainElement.Draw(gameTime);
            health1.Draw(gameTime);
            health2.Draw(gameTime);
            health3.Draw(gameTime);

            starsGroup.Draw(Vector2.Zero);
            interfaceSecret.Draw(Vector2.Zero);
            interfaceOxygen.Draw(Vector2.Zero);
        }

        /// <summary>
        /// Hearts vanish at once while the main panel plays its hide animation; Enabled and Visible
        /// of the screen are left as they are.
        /// </summary>
        public void hidePlayerInterface()
        {
            mainElement.hide();
            health1.Visible = false;
            health2.Visible = false;
            health3.Visible = false;
        }

        /// <summary>
        /// Hearts appear only after the main panel's show animation ends, through the callback;
        /// since show ignores repeats, calling again during the show leaves the chain as it was.
        /// Both pop-ups are hidden outright.
        /// </summary>
        public void showPlayerInterface()
        {
            mainElement.show(showPlayerInterfaceHeart1);
            Enabled = true;
            Visible = true;

            interfaceSecret.IsHidden = true;
            interfaceOxygen.IsHidden = true;
        }

        /// <summary>
        /// Heart 1 always shows; it passes on to heart 2 unless the level is one-heart, or a story
        /// level in hardcore. E.g. a hardcore arcade level continues, a hardcore story level stops
        /// at one heart.
        /// </summary>
        public void showPlayerInterfaceHeart1()
        {
            if (!level.IsOneHeartLevel() && (!Level.Get.isStoryLevel() || !TheGame.Get.GameState.IsHardcore))
            {
                health1.show(showPlayerInterfaceHeart2);
            }
            else
            {
                health1.show(null);
            }
        }

        /// <summary>
        /// Heart 1 is set to idle before heart 2 appears; heart 3 follows only on story levels in
        /// easy mode, so other levels end with two hearts.
        /// </summary>
        public void showPlayerInterfaceHeart2()
        {
            health1.idle();
            if (Level.Get.isStoryLevel() && TheGame.Get.GameState.IsEasy)
            {
                health2.show(showPlayerInterfaceHeart3);
            }
            else
            {
                health2.show(null);
            }
        }

        /// <summary>
        /// Adds a second heart outside the start chain with a particle burst; the particle sits at
        /// the heart offset plus mainElementPosition plus (16, 20).
        /// </summary>
        public void showPlayerInterfaceExtraHeart2()
        {
            health1.idle();
            health2.show(null);
            TheGame.Get.ParticleManager.TriggerParticle("menu_ExtraHealth", health2Position.toVector2() + mainElementPosition.toVector2() + new Vector2(16, 20));
        }

        public void showPlayerInterfaceExtraHeart3()
        {
            showPlayerInterfaceHeart3();
            TheGame.Get.ParticleManager.TriggerParticle("menu_ExtraHealth", health3Position.toVector2() + mainElementPosition.toVector2() + new Vector2(16, 20));
        }

        public void showPlayerInterfaceHeart3()
        {
            health3.show(null);
        }
        /// <summary>
        /// index must be 0 to 2. The particle fires only when a star goes from fully transparent to
        /// visible, so repeated calls with true do not fire it again.
        /// </summary>
        public void setStarVisible(int index, bool visibility)
        {
            if(visibility && stars[index].AlphaModifier == 0)
            {
                TheGame.Get.ParticleManager.TriggerParticle("menu_StarSmallAdd", stars[index].GetFinalPosition() + new Vector2(16, 16));
            }
            stars[index].AlphaModifier = (byte)(visibility ? 255 : 0);
        }

        /// <summary>
        /// Restarts the secret panel from animation 0 on each call, queues animation 1 after it and
        /// gives the hold 5 seconds; the text shows the count out of 5, e.g. 3/5.
        /// </summary>
        public void showSecretStarInterface()
        {
            interfaceSecret.GameScreenElement.PlayAnimation(0);
            interfaceSecret.GameScreenElement.SetNextAnimation(1);
            secretStarsTime = 5;
            interfaceSecret.IsHidden = false;

            secretStarsCount.SetText(level.secretStarsCollected + "/5");
        }

        /// <summary>
        /// Meant for repeated calls: the show animation restarts only if the panel is hidden or
        /// hiding, otherwise the current phase carries on. Each call resets the hold to 0.5 s, so
        /// the panel stays up while calls keep coming and starts hiding about half a second after
        /// they stop. timeLeft is truncated, e.g. 7.9 shows 7.
        /// </summary>
        public void showOxygenTimeLeftInterface(float timeLeft)
        {
            if (interfaceOxygen.GameScreenElement.PlayedAnimation == 2 || interfaceOxygen.IsHidden)
            {
                interfaceOxygen.GameScreenElement.PlayAnimation(0);
                interfaceOxygen.GameScreenElement.SetNextAnimation(1);
            }
            oxygenTime = 0.5f;
            interfaceOxygen.IsHidden = false;

            // Reuses the text's builder, then ProcessText so the new digits are laid out.
            oxygenTimeText.Text.Clear();
            oxygenTimeText.Text.Concat((int)timeLeft);
            oxygenTimeText.ProcessText();
        }

        /// <summary>
        /// Restores heart 2 only when heart 1 is in its danger state, which removeHealthUnit sets
        /// when heart 2 is taken.
        /// </summary>
        public void refreshPlayerHearts()
        {
            if(health1.isDanger())
            {
                health1.idle();
                health2.show(null);
            }
        }

        public void refreshThirdHeart()
        {
            if(!health3.Visible)
            {
                health3.show(null);
            }
        }

        /// <summary>
        /// Removes the rightmost visible heart: heart 3, else heart 2 (also putting heart 1 into
        /// danger), else heart 1, with a particle at the removed heart's position.
        /// </summary>
        public void removeHealthUnit()
        {
            if (health3.Visible)
            {
                health3.hide();
                TheGame.Get.ParticleManager.TriggerParticle("menu_HealthRemove", health3Position.toVector2() + mainElementPosition.toVector2() + new Vector2(16, 20));
            }
            else if(health2.Visible)
            {
                health2.hide();
                health1.danger();
                TheGame.Get.ParticleManager.TriggerParticle("menu_HealthRemove", health2Position.toVector2() + mainElementPosition.toVector2() + new Vector2(16, 20));
            }
            else
            {
                health1.hide();
                TheGame.Get.ParticleManager.TriggerParticle("menu_HealthRemove", health1Position.toVector2() + mainElementPosition.toVector2() + new Vector2(16, 20));
            }
        }

        /// <summary>
        /// Hides every visible heart, without particles.
        /// </summary>
        public void removeAllHealth()
        {
            if (health3.Visible)
            {
                health3.hide();
            }
            if (health2.Visible)
            {
                health2.hide();
            }
            if (health1.Visible)
            {
                health1.hide();
            }
        }
    }
}
