/*
 * Runs the screen shown when a level is failed. A state machine waits in an idle state until
 * LevelFailed opens a popup state. That popup plays a failure banner and then either reveals
 * restart and quit buttons one after another or, in boss levels, waits for an accept press. It
 * then hands control to a restart or quit state. The restart state resets the level and returns
 * straight to idle, while the quit state starts a screen fade whose callback returns to a menu.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;

namespace Oozi
{
	public class LevelFailedStateMachine : StateMachineComponent
	{
		public LevelFailedStateMachine(GameObject owner) : base(owner)
		{
			//Create states
			AddState(new InactiveState(this));
			AddState(new ChooseNextState(this));
			AddState(new QuitState(this));
			AddState(new RestartLevelState(this));
		}

		/// <summary>
		/// Acts only from InactiveState, so repeated calls while the popup is open are ignored.
		/// </summary>
		public void LevelFailed()
		{
			if (CurrentState is InactiveState)
			{
				Shift(typeof(ChooseNextState));
			}
		}

		public void GoToInactive()
		{
			Shift(typeof(InactiveState));
		}

		public class ChooseNextState : UIMenu.MenuStateMachineComponent.PopupWindowState
		{
			public ChooseNextState(StateMachineComponent machine) : base(machine)
			{
				uiComponent = new UILevelFailedComponent(machine.Owner);
				uiComponent.ProcessingMachine = machine;
			}

			public override void OnEnter(State previousState)
			{
				base.OnEnter(previousState);
				uiComponent.Enabled = true;


				// In non-boss levels both option rows start fully transparent and their buttons
				// play GONE, so nothing can be chosen while the banner shows; Update reveals them
				// later.
				if (!Level.Get.isBossLevel())
				{
					UILevelFailedComponent UiLevelToQuit = uiComponent as UILevelFailedComponent;
					uiComponent.options[0].Parent.AlphaModifier = 0;
					uiComponent.options[1].Parent.AlphaModifier = 0;
					UiLevelToQuit.option1.PlayAnimation((byte)D2OoziChoiceMenuComponent.ChoiceStates.GONE);
					UiLevelToQuit.option2.PlayAnimation((byte)D2OoziChoiceMenuComponent.ChoiceStates.GONE);

				}

				UIMenu.Get.CanEnterMenu = false;

				Level.playSound("Level_Failed");

				(uiComponent as UILevelFailedComponent).levelFailed.GameScreenElement.PlayAnimation((byte)D2GameScreenElement.States.SHOW);


				// The mouse is unpinned and the cursor shown only when clickable options exist;
				// ProcessAction pins and hides them again before leaving.
				if (!Level.Get.isBossLevel())
				{

					IndieEngine.InputModule.Get.MouseControl.PinMouse = false;

					UIMenu.Get.cursor.IsHidden = false;
				}
			}

			public override void OnLeave(State nextState)
			{

				base.OnLeave(nextState);
				uiComponent.Enabled = false;
			}

			public override void Update(TimeSpan timeSpan)
			{
				base.Update(timeSpan);
				if (Level.Get==null)
				{
					return;
				}

				if (!Level.Get.isBossLevel())
				{
					// Control stays off until the second option row becomes opaque, which is the
					// last step of the reveal sequence below.
					uiComponent.ControlEnabled = !(uiComponent.options[1].Parent.AlphaModifier == 0);
				}


				UILevelFailedComponent UiLevelToQuit = uiComponent as UILevelFailedComponent;
				// When the banner's SHOW animation ends, it is switched to HIDE; since
				// PlayedAnimation is then HIDE, this block runs only once.
				if ((uiComponent as UILevelFailedComponent).levelFailed.GameScreenElement.PlayedAnimation == (byte)D2GameScreenElement.States.SHOW)
				{

					if ((uiComponent as UILevelFailedComponent).levelFailed.GameScreenElement.isEnded())
					{
						(uiComponent as UILevelFailedComponent).levelFailed.GameScreenElement.PlayAnimation((byte)D2GameScreenElement.States.HIDE);

						if (!Level.Get.isBossLevel())
						{
							//// REPREPARE FOR RESTART OR QUIT
							uiComponent.options[0].Parent.AlphaModifier = 255;
							// The button children are zeroed so the showOption1 and showOption2
							// animations can fade them in from alpha 0.
							uiComponent.options[0].Parent.Children[1].AlphaModifier = 0;
							uiComponent.options[1].Parent.Children[1].AlphaModifier = 0;

							UiLevelToQuit.option1.PlayAnimation((byte)D2OoziChoiceMenuComponent.ChoiceStates.INACTIVE);
							UiLevelToQuit.PlayAnimationSet("showOption1");
						}
						else
						{
							uiComponent.ControlEnabled = true;
						}
					}
				}
				if (!Level.Get.isBossLevel())
				{
					// Second reveal step: once row one is opaque and option1 has moved past
					// INACTIVE, option2 is faded in; setting its row to 255 keeps this from
					// repeating.
					if (uiComponent.options[0].Parent.AlphaModifier == 255)
					{
						if (UiLevelToQuit.option1.PlayedAnimation != (byte)D2OoziChoiceMenuComponent.ChoiceStates.INACTIVE)
						{
							if (uiComponent.options[1].Parent.AlphaModifier == 0)
							{
								UiLevelToQuit.option2.PlayAnimation((byte)D2OoziChoiceMenuComponent.ChoiceStates.INACTIVE);
								UiLevelToQuit.PlayAnimationSet("showOption2");
								uiComponent.options[1].Parent.AlphaModifier = 255;
							}
						}
					}
				}
				// Boss levels have no options: accept or a new click restarts, but only once the
				// banner has reached HIDE, so input during SHOW is ignored.
				if (Level.Get.isBossLevel())
				{
					if ( ( InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true)) ||  IndieEngine.InputModule.Get.MouseControl.IsNewClick() )
					{
						if (UiLevelToQuit.levelFailed.GameScreenElement.PlayedAnimation == (byte)D2GameScreenElement.States.HIDE)
						{
							CloseAndGoToState(typeof(RestartLevelState));
							(uiComponent as UILevelFailedComponent).levelFailed.GameScreenElement.PlayAnimation((byte)D2GameScreenElement.States.ENDED);
						}
					}
				}
			}

			/// <summary>
			/// Both actions re-pin the mouse, hide the cursor, close the popup toward their target
			/// state and mark the banner ENDED; every action still reaches the base handler.
			/// </summary>
			public override void ProcessAction(string action)
			{
				if (action.Equals("restart"))
				{
					IndieEngine.InputModule.Get.MouseControl.PinMouse = true;

					UIMenu.Get.cursor.IsHidden = true;

					CloseAndGoToState(typeof(RestartLevelState));
					(uiComponent as UILevelFailedComponent).levelFailed.GameScreenElement.PlayAnimation((byte)D2GameScreenElement.States.ENDED);
				
				}

				if (action.Equals("quit"))
				{
					IndieEngine.InputModule.Get.MouseControl.PinMouse = true;

					UIMenu.Get.cursor.IsHidden = true;

					CloseAndGoToState(typeof(QuitState));
					(uiComponent as UILevelFailedComponent).levelFailed.GameScreenElement.PlayAnimation((byte)D2GameScreenElement.States.ENDED);
				}

				base.ProcessAction(action);
			}

			private class UILevelFailedComponent : UIMenu.MenuStateMachineComponent.PopupWindowState.UIPopupWindowComponent
			{
				public GameScreenElement option1;
				public GameScreenElement option2;

				public D2GameScreenElement  levelFailed;
				public UILevelFailedComponent(GameObject owner) : base(owner,-1,false)
				{
					//Hide
					popup.AlphaModifier = 0;

					// The root is shifted down 56 units between the two assignments; options added
					// below use the final height of 55.
					OptionHeight = 40;

					Root.Position += new Vector2(0, 56);

					OptionHeight = 55;

					if (!Level.Get.isBossLevel())
					{
						string[] showLevelFailed = { "skel/Gui/Level_Failed_01/Level_Failed_01_Show", "skel/Gui/Level_Failed_01/Level_Failed_01_Idle", "skel/Gui/Level_Failed_01/Level_Failed_01_Hide" };

						levelFailed = new D2GameScreenElement(Root, new GameScreenElement(showLevelFailed));
						
					}
					else
					{
						string[] showLeveLooseMK = { "skel/Gui/YouLose_01/YouLose_01_Show", "skel/Gui/YouLose_01/YouLose_01_Idle", "skel/Gui/YouLose_01/YouLose_01_Hide" };
						string[] showLeveLooseXBOX = { "skel/Gui/YouLose_02/YouLose_02_Show", "skel/Gui/YouLose_02/YouLose_02_Idle", "skel/Gui/YouLose_02/YouLose_02_Hide" };

						// With a gamepad the YouLose_01 set is used, otherwise YouLose_02.
						levelFailed = new D2GameScreenElement(Root, new GameScreenElement(PlatformModule.IsUsingGamePad ? showLeveLooseMK : showLeveLooseXBOX));

						
					}
					levelFailed.AlignToCenter();

					if (!Level.Get.isBossLevel())
					{
						option1 = D2OoziChoiceMenuComponent.CreateButtonBackground();

						// The action strings "restart" and "quit" are the ones ProcessAction
						// matches.
						AddOption(option1, 46, "restart", "");

						options.Last().Parent.Position += new Vector2(0,0);

						option2 = D2OoziChoiceMenuComponent.CreateButtonBackground();

						AddOption(option2, 21, "quit", "");

						options.Last().Parent.Position += new Vector2(0,0);
						optionsGroup.Position = new Vector2(0,95);
						//Animations

						D2Animation showOption1 = new D2Animation(this, "showOption1", options[0].Parent.Children[1]);
						// Each reveal fades alpha from 0 to 1 over 0.5; FirstKeyIsCurrentValue
						// false makes it start from the 0 key instead of the current alpha.
						showOption1.AddKey(new D2Key(0, 0, D2Key.KeyType.ALPHA));
						showOption1.AddKey(new D2Key(0.5f, 1, D2Key.KeyType.ALPHA));
						showOption1.FirstKeyIsCurrentValue = false;

						D2Animation showOption2 = new D2Animation(this, "showOption2", options[1].Parent.Children[1]);
						showOption2.FirstKeyIsCurrentValue = false;
						showOption2.AddKey(new D2Key(0, 0, D2Key.KeyType.ALPHA));
						showOption2.AddKey(new D2Key(0.5f, 1, D2Key.KeyType.ALPHA));
						// Turned off so control is driven by the option2 alpha check in Update
						// instead.
						EnableControlWhenAnimationsFinished = false;
					}
				}
			}
		}

		/// <summary>
		/// Transient state that resets the level on entry and falls back to InactiveState, so
		/// LevelFailed can fire again.
		/// </summary>
		private class RestartLevelState : State
		{
			public RestartLevelState(StateMachineComponent machine) : base(machine) { }

			public override void OnEnter(State previousState)
			{
				base.OnEnter(previousState);
				// Only arcade and challenge levels clear checkpoint state and zero the score
				// around resetLevel; arcade levels also mark the player dead and zero playing
				// time.
				if (TheGame.Get.level.isArcadeLevel() || TheGame.Get.level.isChallengeLevel())
				{
					TheGame.Get.level.clearCheckpointState();
				}
				TheGame.Get.level.resetLevel();
				if (TheGame.Get.level.isArcadeLevel() || TheGame.Get.level.isChallengeLevel())
				{
					TheGame.Get.level.player.score = 0;
				}
				if (TheGame.Get.level.isArcadeLevel())
				{
					TheGame.Get.level.player.dead = true;
					TheGame.Get.level.playingTime = 0;
				}
				Shift(typeof(InactiveState));
			}

			public override void Update(TimeSpan timeSpan)
			{
				base.Update(timeSpan);

				// Backup shift in case the machine is still here on an update after OnEnter.
				Shift(typeof(InactiveState));
			}
		}

		/// <summary>
		/// Idle state with no behaviour; it is the only state LevelFailed leaves from.
		/// </summary>
		private class InactiveState : State
		{
			public InactiveState(StateMachineComponent machine) : base(machine) { }
		}

		private class QuitState : State
		{
			public QuitState(StateMachineComponent machine) : base(machine) { }

			public override void OnEnter(State previousState)
			{
				base.OnEnter(previousState);
				// ReturnToAppropriateMenu is passed as the fade's callback rather than being
				// called directly.
				TheGame.Get.gameScreenFadeInOut.show(TheGame.Get.ReturnToAppropriateMenu);

			}
		}

	}
}
