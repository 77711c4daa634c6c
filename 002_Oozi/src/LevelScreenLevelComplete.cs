/*
 * Builds and drives the level-complete overlay. The constructor picks a skeleton animation set
 * from the input device and level kind, creates the result stars, challenge descriptions, score
 * text and unlock banners, and leaves the component disabled. Callers flag collected stars with
 * ResetStars and ShowStar, set the score, may arrange unlock banners with showStoryUnlocks, then
 * call show. While the main element plays its idle animation, Update fades the flagged stars in
 * one after another, and on story levels it may replace the star row with the bonus-challenge
 * banner. hide starts the hide animations and stores a callback that Update runs once the main
 * hide animation has ended.
 */
using System;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework;
using Oozi.Model;
using Microsoft.Xna.Framework.Graphics;
namespace Oozi
{
	/// <summary>
	/// Enabled tracks whether the overlay is on screen: show turns it on, and Update turns it off
	/// when the main hide animation ends.
	/// </summary>
	public class LevelScreenLevelComplete : D2Component
	{
		private AnimationDefinition animationShow;
		private AnimationDefinition animationHide;
		private AnimationDefinition animationIdle;
		private D2Image[] descriptions = new D2Image[3];
		private D2GameScreenElement mainElement;
		private D2GameScreenElement secretStarsElement;
		/// <summary>
		/// Callback passed to hide. Update invokes it when the main element's hide animation has
		/// ended, then clears it.
		/// </summary>
		private NextAction nextAction;
		/// <summary>
		/// stars and starsCollected always have the same length, 5 on story levels and 3 otherwise.
		/// starsCollected[i] marks which stars Update should fade in.
		/// </summary>
		private D2Image[] stars;
		private bool[] starsCollected;
		private D2Group results;
		private D2Text score;
		/// <summary>
		/// Set by showStoryUnlocks to stop Update from swapping the star row for the
		/// bonus-challenge banner.
		/// </summary>
		private bool dontShowBonusChallenge;
		/// <summary>
		/// Seconds accumulated while the main element is on its idle animation. Drives the
		/// staggered star fade and isPresented, and only ResetStars sets it back to zero.
		/// </summary>
		private float showingStarsTime;
		protected D2GameScreenElement newChallenge1;
		protected D2GameScreenElement newChallenge2;
		protected D2GameScreenElement newArcade;
		protected D2GameScreenElement newBonusChallenge;
		private bool isShown;
		/// <summary>
		/// Every child element is built here from the current level's kind and name, so an
		/// instance's layout matches the level that was loaded when it was created.
		/// </summary>
		public LevelScreenLevelComplete(GameObject owner)
			: base(owner, true)
		{
			// Gamepad input selects the _01 skeleton sets, and any other input selects the _02
			// sets.
			bool flag = PlatformModule.IsUsingGamePad;
			string skelBase = flag ? "skel/Gui/Level_Complete_01/Level_Complete_01_" :
							"skel/Gui/Level_Complete_02/Level_Complete_02_";
			// These checks run in sequence and each overwrites skelBase, so a later kind wins:
			// boss beats arcade, which beats challenge. A level that is none of these keeps the
			// plain level-complete set.
			if (Level.Get.isChallengeLevel())
			{
				skelBase = flag ? "skel/Gui/ChallengeLevel_Complete_01/ChallengeLevel_Complete_01_" :
							"skel/Gui/ChallengeLevel_Complete_02/ChallengeLevel_Complete_02_";
			}
			if (Level.Get.isArcadeLevel())
			{
				skelBase = flag ? "skel/Gui/ArcadeLevel_Complete_01/ArcadeLevel_Complete_01_" :
							"skel/Gui/ArcadeLevel_Complete_02/ArcadeLevel_Complete_02_";
			}
			if (Level.Get.isBossLevel())
			{
				skelBase = flag ? "skel/Gui/YouWin_01/YouWin_01_" :
							"skel/Gui/YouWin_02/YouWin_02_";
			}
			// The order matters: index 0 is Show, 1 is Idle and 2 is Hide. Update, show, hide and
			// isPresented refer to the animations by these indexes.
			string[] animationNames = new string[]{skelBase + "Show", skelBase + "Idle", skelBase + "Hide"};
			bool isStoryLevel = TheGame.Get.level.isStoryLevel();
			// The star count sizes both star arrays and bounds the index that ShowStar accepts.
			int numStars = isStoryLevel ? 5 : 3;
			mainElement = new D2GameScreenElement(Root, new GameScreenElement(animationNames));
			mainElement.AlignToCenter();
			// The overlay starts inactive, and show enables it.
			Enabled = false;
			secretStarsElement = new D2GameScreenElement(Root, new GameScreenElement(new string[]{"skel/Gui/SecretStars_01/SecretStars_01_Show","skel/Gui/SecretStars_01/SecretStars_01_Idle", "skel/Gui/SecretStars_01/SecretStars_01_Hide"}));
			secretStarsElement.AlignToCenter();
			// Secret stars are visible only on story levels that are not boss levels.
			secretStarsElement.IsHidden = !TheGame.Get.level.isStoryLevel() || TheGame.Get.level.isBossLevel();
			// y 215 matches the row where the constructor places story-level stars below.
			secretStarsElement.Position = new Vector2(0, 215);
			results = new D2Group(Root);
			// The results group starts fully transparent and is faded in by the "show" animation
			// set.
			results.AlphaModifier = 0;
			stars = new D2Image[numStars];
			starsCollected = new bool[numStars];
			// The stars get their own subgroup g so that "hideStars" can fade them without fading
			// the score or the challenge descriptions.
			D2Group g = new D2Group(results);
			for (int i = 0; i < numStars; ++i)
			{
				D2Image star = new D2Image(g, UIMenu.Get.InterfaceTexture);
				// Layout depends on level kind. Arcade levels get a row at y 54 starting at x 114,
				// and story levels a row at y 215 starting at x 64, both spaced 27 apart. Other
				// levels get a column at x -167 starting at y 29, spaced 36 apart, so star 2 sits
				// at y 101 beside its description.
				if (Level.Get.isArcadeLevel())
				{
					star.Position = new Vector2(114 + i * 27, 54);
				}
				else if (Level.Get.isStoryLevel())
				{
					star.Position = new Vector2(64+i*27, 215);
				}
				else
				{
					star.Position = new Vector2(-167, 29 + i * 36);
				}
				star.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, (int)UIMenu.InterfaceFrames.STAR);
				stars[i] = star;
				// Each star stays hidden until Update fades it in. Update uses alpha 0 to detect
				// the first frame on which a star becomes visible.
				star.AlphaModifier = 0;
				star.AlignToCenter();
				// On challenge levels each star is paired with a description image in the same row
				// at x 40. The description is chosen by level name and star index.
				if (Level.Get.isChallengeLevel())
				{
					D2Image challengeDescription = new D2Image(results, UIMenu.Get.LanguageTexture2);
					challengeDescription.AlignToCenter();
					challengeDescription.Position = new Vector2(40, 29 + i * 36);
					// -1 means no entry has been found for this name and index.
					int frame = -1;
					if (Level.Get.levelName.Equals("Ch_Level_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_02"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.CAREFUL_THIN_ICE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_GET_TO_THE_BRIDGE;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_03"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS_BEFORE_THE_FOREST_SPIRIT_GETS_THEM;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_04"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.BEWARE_MOTHER_ROBOT_WILL_BE_TAKING_A_BREAK;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_05"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.TICKING_BOMBS;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.STAY_OUT_OF_THE_THIN_ICE;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_06"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.YOU_MIGHT_NEED_THE_MOTHER_ROBOT;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_07"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.YOU_MIGHT_NEED_THE_MOTHER_ROBOT;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.AN_UGLY_MONSTER;
					}
					if (Level.Get.levelName.Equals("Ep01_Ch_06"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep01_BONUS_02"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS_BEFORE_THE_FOREST_SPIRIT_GETS_THEM;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep01_BONUS_03"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_GET_TO_THE_BRIDGE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_find_the_path;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep01_BONUS_05"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_08"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_09"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.STAY_OUT_OF_THE_WATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.YOU_MAY_NEED_THE_DIVER_ROBOT;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_10"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_GET_TO_THE_BRIDGE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_BLUE_GEM;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_11"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.STAY_OUT_OF_THE_WATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.YOU_MIGHT_NEED_THE_MOTHER_ROBOT;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_12"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_13"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_14"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.DODGE_THE_PENDULUM_MACHINE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Blue_find_the_path;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ch_Level_15"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.TICKING_BOMBS;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.STAY_OUT_OF_THE_THIN_ICE;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep02_BONUS_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep02_BONUS_02"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.YOU_MAY_NEED_THE_DIVER_ROBOT;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep02_BONUS_04"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep02_BONUS_05"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.NOTICE_AN_ANGRY_FACE_ON_A_WALL;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep02_BONUS_03"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_TrialCh_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_Ch_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_Ch_02"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.Blue_find_the_path;
					}
					if (Level.Get.levelName.Equals("Ep03_Ch_03"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_Ch_04"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_Ch_05"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.WATCH_OUT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS_BEFORE_THE_FOREST_SPIRIT_GETS_THEM;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_BonusCh_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_GET_TO_THE_BRIDGE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_find_the_path;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_BonusCh_02"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.TICKING_BOMBS;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.STAY_OUT_OF_THE_THIN_ICE;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_BonusCh_03"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.HIT_THE_BLOCKS;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.DODGE_THE_PENDULUM_MACHINE;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_BonusCh_04"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep03_BonusCh_05"))
					{
						if (i == 0)
							frame = 50;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_TrialCh_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SAVE_THE_CHICKS_BEFORE_THE_FOREST_SPIRIT_GETS_THEM;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_Ch_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_Ch_02"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
					}
					if (Level.Get.levelName.Equals("Ep04_Ch_03"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_based_and_explosive;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_SPIRAL_PATH;
					}
					if (Level.Get.levelName.Equals("Ep04_Ch_04"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.FIND_YOUR_ALTER_EGO;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_Ch_05"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_BONUS_01"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_GET_TO_THE_BRIDGE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_find_the_path;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_BONUS_02"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_GET_TO_THE_BRIDGE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_find_the_path;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_BONUS_03"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER2;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Blue_find_the_path;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_BONUS_04"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_JUGGLE_THE_ROBOT;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.SEE_YOU_STOMP_LATER;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					if (Level.Get.levelName.Equals("Ep04_BONUS_05"))
					{
						if (i == 0)
							frame = (int)UIMenu.LanguageFrames2.YOU_HAVE_TO_GET_TO_THE_BRIDGE;
						if (i == 1)
							frame = (int)UIMenu.LanguageFrames2.Startomper_find_the_path;
						if (i == 2)
							frame = (int)UIMenu.LanguageFrames2.FIND_THE_EXIT;
					}
					// Names with no entry, and star indexes above 2, fall back to the blue-gem
					// description.
					if (frame == -1)
					{
						frame = (int)UIMenu.LanguageFrames2.FIND_THE_BLUE_GEM;
					}
					challengeDescription.SetTextureCoords(UIMenu.Get.LanguageTextureInfo2, frame);
				}
			}

			// The score text belongs to the results group, so it fades together with the stars and
			// descriptions.
			score = new D2Text(results);
			score.SetFont("small");
			score.Position = new Vector2(15, 53);
			score.AlignToCenter();
			score.TextHorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
			score.TextVerticalAlignment = D2Element.VerticalAlignmentType.Center;

			// The "show" set fades the results group in. 1.6f is passed to the late fade-in
			// factory.
			D2Animation animation = D2AnimationFactory.CreateLateFadeInAnimation(1.6f);
			animation.Target = this.results;
			this.AddAnimationToSet(animation, "show");
			animation.FirstKeyIsCurrentValue = false;

			// The "hide" set fades the whole results group out and is played by hide.
			D2Animation animation2 = D2AnimationFactory.CreateFadeOutAnimation();
			animation2.Target = this.results;
			this.AddAnimationToSet(animation2, "hide");
			animation2.FirstKeyIsCurrentValue = false;

			// The "hideStars" set fades only the star subgroup. Update plays it when the
			// bonus-challenge banner replaces the star row.
			D2Animation animation3 = D2AnimationFactory.CreateFadeOutAnimation();
			animation3.Target = g;
			this.AddAnimationToSet(animation3, "hideStars");
			animation3.FirstKeyIsCurrentValue = false;

			// Each unlock banner builds its Show, Idle and Hide names from one title, in the same
			// 0/1/2 index order as the main element.
			string title = "NewChallenge_01";
            string[] animationNames2 = new string[] { "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Show", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Idle", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Hide" };
			newChallenge1 = new D2GameScreenElement(Root, new GameScreenElement(animationNames2));
			newChallenge1.AlignToCenter();
			// Default positions put the challenge banners at y 135 and the arcade and bonus
			// banners at y 175. showStoryUnlocks repositions them.
			newChallenge1.Position = new Vector2(0f, 135f);

			title = "NewChallenge_02";
            animationNames2 = new string[] { "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Show", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Idle", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Hide" };
			newChallenge2 = new D2GameScreenElement(Root, new GameScreenElement(animationNames2));
			newChallenge2.AlignToCenter();
			newChallenge2.Position = new Vector2(0f, 135f);

			title = "NewArcade_01";
            animationNames2 = new string[] { "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Show", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Idle", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Hide" };
			newArcade = new D2GameScreenElement(Root, new GameScreenElement(animationNames2));
			newArcade.AlignToCenter();
			newArcade.Position = new Vector2(0f, 175f);

			title = "NewBonusChallenge_01";
            animationNames2 = new string[] { "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Show", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Idle", "skel/Gui/LevelComplete_" + title + "/LevelComplete_" + title + "_Hide" };
			newBonusChallenge = new D2GameScreenElement(Root, new GameScreenElement(animationNames2));
			newBonusChallenge.AlignToCenter();
			newBonusChallenge.Position = new Vector2(0f, 175f);

			// All banners start invisible. showStoryUnlocks and Update set alpha 255 on the ones
			// to be shown.
			newArcade.AlphaModifier = 0;
			newChallenge1.AlphaModifier = 0;
			newChallenge2.AlphaModifier = 0;
			newBonusChallenge.AlphaModifier = 0;
		}

		public override void Update(TimeSpan timeSpan)
		{
			base.Update(timeSpan);

			// Index 2 is Hide. When it ends, the overlay disables itself and runs the pending
			// callback. Clearing the callback after the call stops a later frame from running it
			// again.
			if (mainElement.GameScreenElement.PlayedAnimation == 2)
			{
				if (mainElement.GameScreenElement.isEnded()) {
					Enabled = false;
					if (nextAction != null) {
						nextAction();
						nextAction = null;
					}
				}
			}

			// Index 1 is Idle. The reveal clock advances only here, so the stars wait until the
			// Show animation has handed over to Idle.
			if (mainElement.GameScreenElement.PlayedAnimation == 1)
			{
				showingStarsTime += timeSpan.TotalSecondsF();
				for (int i = 0; i < stars.Length; ++i)
				{
					if (starsCollected[i])
					{
						// Each star fades in over 0.25 s, starting 0.5 s after the previous one.
						// Example at 0.6 s: star 1 gets (0.6 - 0.5) * 4 = 0.4, which gives alpha
						// 102; star 0 is clamped to 255; star 2 is negative and clamped to 0.
						byte alpha = (byte)(255*MathHelper.Clamp((showingStarsTime - i * 0.5f) * 4f, 0, 1));
						// The particle and sound fire only on the frame a star first becomes
						// visible, while its alpha is still 0 from the previous frame or from
						// ResetStars.
						if (stars[i].AlphaModifier == 0 && alpha > 0)
						{
							TheGame.Get.ParticleManager.TriggerParticle("menu_StarSmallAdd",stars[i].GetFinalPosition()+stars[i].Size*0.5f);
							// Star 0 plays Star_Collect_01, star 1 plays Star_Collect_02, and
							// every later star plays Star_Collect_03.
							Level.playSound(i == 1 ? "Star_Collect_02" : (i== 0 ?"Star_Collect_01" : "Star_Collect_03"));
						}
						stars[i].AlphaModifier = alpha;
						// On story levels, this branch swaps the star row for the bonus-challenge
						// banner when the fifth star reaches full alpha, which happens at 2.25 s.
						// showStoryUnlocks can suppress the swap. The branch also requires the
						// secret-stars element to be on its idle animation (index 1), and the
						// lines below switch that element to its hide animation (index 2).
						if (Level.Get.isStoryLevel() && i == 4 && alpha == 255 && !dontShowBonusChallenge && secretStarsElement.GameScreenElement.PlayedAnimation == 1)
						{
							this.PlayAnimationSet("hideStars");
							secretStarsElement.GameScreenElement.PlayAnimationOnce(2);
							secretStarsElement.HideWhenAnimationFinished = true;
							// The banner plays Show followed by Idle and becomes visible at the
							// position showStoryUnlocks gave it.
							newBonusChallenge.GameScreenElement.PlayAnimation(0);
							newBonusChallenge.GameScreenElement.SetNextAnimation(1);
							newBonusChallenge.AlphaModifier = 255;
						}
					}
				}
			}
		}

		public override void Draw(Vector2 screenOffset)
		{
			base.Draw(screenOffset);
		}
		/// <summary>
		/// Stacks the unlocked banners from y 135 downward in steps of 40, then moves the
		/// secret-stars element, the star row and the bonus banner to the next free slot. Example:
		/// with arcade and challenge 1 unlocked, arcade goes to 135, challenge 1 to 175 and the
		/// star row to 215. With nothing unlocked, everything stays at 135.
		/// </summary>
		public void showStoryUnlocks(bool challenge1Unlocked, bool challenge2Unlocked, bool arcadeUnlocked)
		{
			this.newArcade.GameScreenElement.PlayAnimation(0);
			this.newArcade.GameScreenElement.SetNextAnimation(1);
			float positionY = 135f;
			// Every banner is hidden first, so only the ones flagged below become visible.
			this.newArcade.AlphaModifier = 0;
			this.newChallenge1.AlphaModifier = 0;
			this.newChallenge2.AlphaModifier = 0;
			this.newBonusChallenge.AlphaModifier = 0;
			
			if (arcadeUnlocked)
			{
				this.newArcade.GameScreenElement.PlayAnimation(0);
				this.newArcade.GameScreenElement.SetNextAnimation(1);
				this.newArcade.Position = new Vector2(0, positionY);
				this.newArcade.AlphaModifier = 255;
				positionY += 40;
			}
			if (challenge1Unlocked)
			{
				this.newChallenge1.GameScreenElement.PlayAnimation(0);
				this.newChallenge1.GameScreenElement.SetNextAnimation(1);
				this.newChallenge1.Position = new Vector2(0, positionY);
				this.newChallenge1.AlphaModifier = 255;
				positionY += 40;
			}
			// If all five secret stars are already collected and challenge 2 is not newly
			// unlocked, Update skips the bonus-challenge swap.
			if (!challenge2Unlocked && Level.Get.secretStarsCollected == 5)
			{
				dontShowBonusChallenge = true;
			}
			this.secretStarsElement.Position = new Vector2(this.secretStarsElement.Position.X, positionY);
			// The stars keep their X and take only the new Y, so the row spacing from the
			// constructor is kept.
			foreach (var star in this.stars)
			{
				star.Position = new Vector2(star.Position.X, positionY);
			}
			this.newBonusChallenge.Position = new Vector2(0, positionY);
		}
		/// <summary>
		/// Does nothing while the component is already enabled, so a repeated call cannot restart
		/// the Show animation. Update reads the ShowStar flags on every frame.
		/// </summary>
		public void show()
		{
			if (!Enabled)
			{
				Enabled = true;
				mainElement.GameScreenElement.PlayAnimation(0);
				mainElement.GameScreenElement.SetNextAnimation(1);

				secretStarsElement.GameScreenElement.PlayAnimation(0);
				secretStarsElement.GameScreenElement.SetNextAnimation(1);
				
				// Boss levels, and any level outside these three kinds, skip the results fade-in,
				// so the results group stays at its initial alpha of 0.
				if (Level.Get.isChallengeLevel() || Level.Get.isArcadeLevel() || Level.Get.isStoryLevel())
					PlayAnimationSet("show");
				if(TheGame.Get.ReportingEnabled)
				{
                    if (Level.Get.isStoryLevel())
                    {
                        // Story-level reports include the secret-star count, for example "level X
                        // complete stars:3".
                        Reporting.Report("level "+Level.Get.levelName + " complete stars:"+Level.Get.secretStarsCollected);
					}
					else
					{
                        Reporting.Report("level "+Level.Get.levelName + " complete");
					}
				}
			}
		}
		/// <summary>
		/// Clears the reveal clock, the star alphas and the collected flags. Returning the alphas
		/// to 0 lets Update fire each star's particle and sound again on the next reveal.
		/// </summary>
		public void ResetStars()
		{
			showingStarsTime = 0;
			foreach (var star in stars)
			{
				star.AlphaModifier = 0;
			}
			for (int i = 0; i < starsCollected.Length; ++i)
			{
				starsCollected[i] = false;
			}
		}
		/// <summary>
		/// Flags one star for Update to reveal. Valid indexes are 0 to 2, or 0 to 4 on story
		/// levels; any other index makes the array access throw IndexOutOfRangeException.
		/// </summary>
		public void ShowStar(int star)
		{
			starsCollected[star] = true;
		}
		public void SetScore(int score)
		{
			this.score.SetText(score.ToString());
		}
		/// <summary>
		/// Ignored when the component is not enabled. A second call before the main hide animation
		/// ends replaces the pending action, so only the last action passed in runs.
		/// </summary>
		public void hide(NextAction action)
		{
			if (Enabled)
			{
				// The elements switch to their hide animation (index 2). Update watches the main
				// element's hide animation to finish the sequence.
				mainElement.GameScreenElement.PlayAnimation(2);
				secretStarsElement.GameScreenElement.PlayAnimationOnce(2);
				secretStarsElement.HideWhenAnimationFinished = true;
				nextAction = action;
				this.PlayAnimationSet("hide");

				newChallenge1.GameScreenElement.PlayAnimation(2);
				newChallenge1.HideWhenAnimationFinished = true;
				newChallenge2.GameScreenElement.PlayAnimation(2);
				newChallenge2.HideWhenAnimationFinished = true;
				newArcade.GameScreenElement.PlayAnimation(2);
				newArcade.HideWhenAnimationFinished = true;
				newBonusChallenge.GameScreenElement.PlayAnimation(2);
				newBonusChallenge.HideWhenAnimationFinished = true;
			}
		}
		/// <summary>
		/// True only while enabled and on the idle animation. Story levels count as presented as
		/// soon as idle starts. Other levels also wait for 1.5 s of reveal time, by which point
		/// star 2 has finished fading in at 1.25 s.
		/// </summary>
		public bool isPresented()
		{
            return Enabled && mainElement.GameScreenElement.PlayedAnimation == 1 && (TheGame.Get.level.isStoryLevel() ||showingStarsTime > 1.5f);
		}
	}
}
