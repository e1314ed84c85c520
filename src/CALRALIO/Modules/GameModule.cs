/*
 * Runs one battle from start to rewards: a start countdown, a round timer, a pause that reaches
 * every world manager, a scripted first-launch tutorial, a death-match phase with per-team credit
 * counters, and a hand-off to the rewards module. Awake builds the timers and Start wires the UI
 * listeners and holds the game manager paused, then FixedUpdate polls the timers to launch the
 * game, end the round and advance the tutorial. Screen fades link the phases: fadeCameraNextTask
 * is set just before a fade starts and picks what ListenerNguiCameraFadeCompleted does when it
 * ends. At round end, counter animation events step redirectToBattleFieldTask until
 * ActivateDeathMatch restarts the countdown, and the death-match-finished event fades to rewards.
 */
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Ngui;
using CALRALIO.Types;
using SpellTypes = CALRALIO.Types.SpellTypes;
using CALRALIO.MainMenuScene;
using CALRALIO.Settings;
using CALRALIO.BattleScene;

namespace CALRALIO.Modules
{
	public class GameModule : MonoBehaviour
	{
		/// <summary>
		/// Static so IfBattleGamePaused works without an instance; Awake resets it because a static
		/// keeps its value across the scene reload done by the restart button.
		/// </summary>
		private static bool isBattleGamePaused = false;

		/// <summary>
		/// Stages of the round-end transition; ListenerTeamCountControllerTaskCompletedEvent moves
		/// through center, set values, top and completed before ActivateDeathMatch runs.
		/// </summary>
		private enum RedirectToBattleFieldTask
		{
			NONE, ACTIVATE_SCREEN_FADE, MOVE_TEAM_COUNTS_TO_CENTER, SET_TEAM_COUNTS_VALUES, MOVE_TEAM_COUNTS_TO_TOP, MOVE_TEAM_COUNTS_TO_TOP_COMPLETED, DEACTIVATE_SCREEN_FADE
		}
		/// <summary>
		/// First-launch tutorial states in the order they are reached: GO_TO_ENAMY, SHOW_HAND, the
		/// pause click, the heal FAQ, the resume click, then select and shoot heal, then select and
		/// shoot fire, then back to NONE.
		/// </summary>
		private enum TutorialMode
		{
			NONE, GO_TO_ENAMY, SHOW_HAND, PAUSE_CLICK_AFTER_FALL_BULLET_FIRE, FAQ_FALL_BULLET_HEAL, RESUME_CLICK_AFTER_FALL_BULLET_HEAL_TUTORIAL, CLICK_SPELL_HEAL, SHOT_SPELL_HEAL, CLICK_SPELL_FIRE, SHOT_SPELL_FIRE
		}
		/// <summary>
		/// Events reported through TutorialStep; each one advances the tutorial only when it
		/// arrives in the matching mode and is ignored otherwise.
		/// </summary>
		public enum TutorialSteps
		{
			NONE, FALL_BULLET_FIRE, FALL_BULLET_HEAL, TUTORIAL_MODULE_DEACTIVATE, SPELL_SELECT
		}
		/// <summary>
		/// Chooses the action taken when a screen fade completes; it must be set together with the
		/// fade that should trigger it.
		/// </summary>
		private enum FadeCameraNextTask
		{
			NONE, TUTORIAL, DEATH_MATCH, REWARDS
		}
		
		/// <summary>
		/// Round timer; it is set to null once it expires so the round-end branch in FixedUpdate
		/// runs only once.
		/// </summary>
		private CALRALIO_Timer gameTimer = null;
		
		private float startGameDelay = 0f;
		/// <summary>
		/// Non-null while a start countdown runs; the pause and resume methods leave the game
		/// manager alone in that case, because FixedUpdate resumes it when the countdown ends.
		/// </summary>
		private CALRALIO_Timer startGameTimer = null;
		
		private RedirectToBattleFieldTask redirectToBattleFieldTask = RedirectToBattleFieldTask.NONE;
		private TeamCountController team1CountController = null;
		private TeamCountController team2CountController = null;
		/// <summary>
		/// Start adds this to team 1's signs panel only when it is positive.
		/// </summary>
		private int addPoints = 0;
		/// <summary>
		/// True while the game is paused so spell FAQ buttons are offered; read through
		/// IfShowCardsFaq.
		/// </summary>
		private bool showCardsFaq = false;
		
		private bool isDeathMatch = false;
		private FadeCameraNextTask fadeCameraNextTask = FadeCameraNextTask.NONE;
		
		private NguiSpellInfoController tutorialNguiSpellInfoController = null;
		/// <summary>
		/// Hands created by TutorialActivateCardBuy, one per call, all destroyed together by
		/// TutorialDeactivateCardBuy.
		/// </summary>
		List<NguiHandController> tutorialActivateCardBuyNguiHandControllerList = new List<NguiHandController>();
		/// <summary>
		/// True while the card-buy tutorial holds the game paused; while set, the pause and
		/// settings buttons do nothing.
		/// </summary>
		private bool isTutorialActivateCardBuy = false;
		private float tutorialHandMoveSpeed = 800f;
		/// <summary>
		/// Filled through AddPointsDeathMatchCollector and sent toward the team counters when the
		/// round-end transition sets their values.
		/// </summary>
		private List<PointsDeathMatchCollector> pointsDeathMatchCollectorList = null;
		/// <summary>
		/// The four result fields are cached by ListenerDeathMatchFinished and passed to the
		/// rewards module after the rewards fade completes.
		/// </summary>
		private bool allyWin = false;
		private bool wasDuel = false;
		private int team1LeftHumanoids = 0;
		private int team2LeftHumanoids = 0;
		/// <summary>
		/// Paused and resumed together with the battle.
		/// </summary>
		private CALRALIO_Timer timeInGame = null;
		
		private TutorialMode tutorialMode = TutorialMode.NONE;
		/// <summary>
		/// Delays tutorial transitions; FixedUpdate polls it, and the pause and resume methods stop
		/// and restart it.
		/// </summary>
		private CALRALIO_Timer nextTutorialStepTimer = null;

		private void Awake()
		{
			BattleStatisticObject.GetInstance().ResetStatistics();
			// A battle opened from the tournament records the bot as the previous winner.
			if (SceneLoaderObject.GetInstance().loadBattleSceneFromTurnament)
			{
				PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.BATTLE_FIELD, "prevBattleWinner"), "bot");
			}
			// The tutorial runs while this pref is 0, which is also the default when it is
			// missing; the last TutorialStep branch stores 1.
			if (PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 0) == 0)
			{
				tutorialMode = TutorialMode.GO_TO_ENAMY;
				// After 8.5 s FixedUpdate switches GO_TO_ENAMY to SHOW_HAND without clearing this
				// timer; the SHOW_HAND branch is the one that clears it.
				nextTutorialStepTimer = new CALRALIO_Timer().Wait(8.5f);
			}

			// Registers this module so other components can report pause queries, tutorial steps
			// and death-match credits to it.
			ObjectReferences.gameModule = this;
			
			timeInGame = new CALRALIO_Timer().Wait(1000);
			pointsDeathMatchCollectorList = new List<PointsDeathMatchCollector>();
			
			isBattleGamePaused = false;
			showCardsFaq = false;
			
			isDeathMatch = false;
			
			// int.Parse throws if the setting is not an integer. With a value of 60 the round
			// timer waits 65 s, and it starts counting here, during the start countdown.
			int battleTime = int.Parse(ObjectReferences.openableSettings.GetBattleSettingValue(CALRALIO.Settings.OpenableSettings.BattleSettings.RoundTimeLevel1));
			gameTimer = new CALRALIO_Timer().Wait(battleTime + 5);
			startGameDelay = 3f;
			startGameTimer = new CALRALIO_Timer().Wait(startGameDelay);
		}
		private void Start()
		{
			Color team1Color = ObjectReferences.avatarsSettings.GetAllyAvatar().color;
			Color team2Color = ObjectReferences.avatarsSettings.GetOppositeAvatar().color;
			ManagerMusic mm = GameEngineBase.GetInstance().GetManager<ManagerMusic>();
			// The int overload of Random.Range returns 0 to 199, so the background track starts at
			// a random point.
			mm.PlayAudioClip(ManagerMusicSettings.MusicType.Background_action, true, 0.25f, (float) Random.Range(0, 200));
			mm.PreloadMusicTypes(new List<ManagerMusicSettings.MusicType>{ManagerMusicSettings.MusicType.ButtonClick_LightSwitchOn, ManagerMusicSettings.MusicType.Bullet_fire_launch, ManagerMusicSettings.MusicType.Bullet_fire_explosian, ManagerMusicSettings.MusicType.Bullet_fall_fire_explosian, ManagerMusicSettings.MusicType.Bullet_fall_heal_explosian, ManagerMusicSettings.MusicType.Jump_Circle, ManagerMusicSettings.MusicType.Robot_support_cast, ManagerMusicSettings.MusicType.Robot_support_death, ManagerMusicSettings.MusicType.Robot_death, ManagerMusicSettings.MusicType.bot_death, ManagerMusicSettings.MusicType.Spell_Lightning_damage, ManagerMusicSettings.MusicType.Spell_Mass_Pull, ManagerMusicSettings.MusicType.Spell_buff, ManagerMusicSettings.MusicType.Spell_debuff, ManagerMusicSettings.MusicType.Spell_Mass_Heal});
			
			// The end of the death match starts the rewards fade.
			ObjectReferences.gameManager.OnDeathMatchFinished += ListenerDeathMatchFinished;
			
			ObjectReferences.topRightAnchor.GetSignsPanel().SetColors(team1Color, team2Color);
			ObjectReferences.bottomRightAnchor.GetPanelTeam1SingsCount().SetColor(team1Color);
			ObjectReferences.topLeftAnchor.GetPanelHumanoidCount().SetColors(team1Color, team2Color);
			ObjectReferences.topLeftAnchor.GetKillInfoPanel().SetColors(team1Color, team2Color);
			ObjectReferences.topLeftAnchor.GetKillInfoPanel().SetMaxLablesCount(4);
			ObjectReferences.topLeftAnchor.GetKillInfoPanel().SetNguiKillInfoLifeTime(3f);
			
			ObjectReferences.topLeftAnchor.GetExtraPanel().OnRestartButtonClick += ListenerRestartButtonClick;
			ObjectReferences.topLeftAnchor.GetExtraPanel().OnPauseButtonClick += ListenerPauseButtonClick;
			ObjectReferences.topLeftAnchor.GetExtraPanel().OnSettingsButtonClick += ListenerSettingsButtonClick;
			ObjectReferences.topLeftAnchor.GetExtraPanel().OnGiveUpButtonClick += ListenerGiveUpButtonClick;
			ObjectReferences.topAnchor.GetPanelSettings().OnApplyButtonClick += ListenerSettingsApplyButtonClick;
			ObjectReferences.topAnchor.GetPanelSettings().OnCancelButtonClick += ListenerSettingsCancelButtonClick;
			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().OnSpellFaqClick += ListenerSpellFaqClickAction;
			ObjectReferences.bottomRightAnchor.GetSpellsPanel().OnSpellFaqClick += ListenerSpellFaqClickAction;

			// With false, Activate only subscribes the fade listeners and changes neither clicks
			// nor fades.
			Activate(false);
			ObjectReferences.centerAnchor.GetMainTimerPanel().Activate(false);
			// Uses the same +1 as FixedUpdate so the first value shown matches the values that
			// follow.
			ObjectReferences.topLeftAnchor.GetPanelGameTimer().SetValue(gameTimer.GetLeftTimeInS() + 1);
			
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().DeactivateSceneFade(0.3f);
			
			// The game manager and spell panel stay paused until the start countdown expires in
			// FixedUpdate.
			ObjectReferences.gameManager.Pause();
			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().Pause();
			if (addPoints > 0)
			{
				ObjectReferences.topRightAnchor.GetSignsPanel().AddValue(1, addPoints);
			}
		}
		
		private void Update()
		{
		}
		
		private void FixedUpdate()
		{
			// A paused countdown is skipped, so its label freezes while the battle is paused.
			if (startGameTimer != null && !startGameTimer.IfPaused())
			{
				if (startGameTimer.IfReady())
				{
					// Clearing the timer marks the countdown as finished, which lets
					// PauseBattleGame and ResumeBattleGame pause and resume the game manager from
					// now on.
					startGameTimer = null;
					
					ObjectReferences.centerAnchor.GetMainTimerPanel().Deactivate();
					ObjectReferences.gameManager.Resume();
					ObjectReferences.bottomAnchor.GetPanelPlayerSpells().Resume();
					ObjectReferences.gameManager.LaunchGame();
				} else
				{
					ObjectReferences.centerAnchor.GetMainTimerPanel().SetTimerLable((startGameTimer.GetLeftTimeInS() + 1).ToString());
				}
			}
			
			if (gameTimer != null && !gameTimer.IfPaused())
			{
				if (gameTimer.IfReady())
				{
					// On expiry the game is paused without the resume and give-up buttons and
					// clicks are blocked; fader level 1 then darkens to 0.99 over 0.3 s, and the
					// DEATH_MATCH task makes its completion start the counter transition.
					gameTimer = null;
					
					ObjectReferences.centerAnchor.DisableAllClicks();
					ObjectReferences.topLeftAnchor.GetPanelGameTimer().SetValue(0);
					PauseBattleGame(false);
					ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel1().ActivateSceneFade(0.99f, 0.3f);
					fadeCameraNextTask = FadeCameraNextTask.DEATH_MATCH;
					
				} else
				{
					ObjectReferences.topLeftAnchor.GetPanelGameTimer().SetValue(gameTimer.GetLeftTimeInS() + 1);
				}
			}

			if (nextTutorialStepTimer != null && nextTutorialStepTimer.IfReady())
			{
				// The game is paused and the hand is parented to the extra panel and sent 70 units
				// below the pause button; the tutorial then waits for the pause click.
				if (tutorialMode == TutorialMode.SHOW_HAND)
				{
					nextTutorialStepTimer = null;
					PauseBattleGame(false);

					ObjectReferences.centerAnchor.GetNguiHandController().Activate(true);
					tutorialMode = TutorialMode.PAUSE_CLICK_AFTER_FALL_BULLET_FIRE;
					ObjectReferences.centerAnchor.GetNguiHandController().GetTransform().SetParent(ObjectReferences.topLeftAnchor.GetExtraPanel().GetTransform());
					ObjectReferences.centerAnchor.GetNguiHandController().ActivateClickAnimation();
					ObjectReferences.centerAnchor.GetNguiHandController().GetMoveTo3D().MoveToStart(
						ObjectReferences.topLeftAnchor.GetExtraPanel().pauseButton.transform.localPosition.ModifyAddValues(0f, -70f),
						tutorialHandMoveSpeed, true);
				} else if (tutorialMode == TutorialMode.GO_TO_ENAMY)
				{
					tutorialMode = TutorialMode.SHOW_HAND;
				}
			}
		}
		
		/// <summary>
		/// Pauses every timer that exists and every world manager. The resume and give-up buttons
		/// are shown by default; tutorial and round-end pauses pass false to hide them.
		/// </summary>
		private void PauseBattleGame(bool showResumeButtonIcon = true)
		{
			isBattleGamePaused = true;
			timeInGame.Pause();
			
			if (showResumeButtonIcon)
			{
				ObjectReferences.topLeftAnchor.GetExtraPanel().ShowResumeButton();
				ObjectReferences.topLeftAnchor.GetExtraPanel().ShowGiveUpButton();
			}
			
			if (nextTutorialStepTimer != null)
			{
				nextTutorialStepTimer.Pause();
			}
			if (gameTimer != null)
			{
				gameTimer.Pause();
			}
			if (startGameTimer != null)
			{
				startGameTimer.Pause();
			}
			
			// During a countdown the game manager and spell panel are already paused, and only
			// FixedUpdate resumes them, so they are not touched here.
			if (startGameTimer == null)
			{
				ObjectReferences.gameManager.Pause();
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().Pause();
			}
			ObjectReferences.humanoidManager.Pause();
			ObjectReferences.groundSignalsManager.Pause();
			ObjectReferences.bulletsManager.Pause();
			ObjectReferences.spellsManager.Pause();
			ObjectReferences.cameraController.PauseTargetFollow();
			ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel().Pause();
		}
		/// <summary>
		/// Mirror of PauseBattleGame. It always restores the pause button and hides give-up, and it
		/// resumes the game manager only when no countdown is running.
		/// </summary>
		private void ResumeBattleGame()
		{
			isBattleGamePaused = false;
			timeInGame.Resume();
			
			ObjectReferences.topLeftAnchor.GetExtraPanel().ShowPauseButton();
			ObjectReferences.topLeftAnchor.GetExtraPanel().HideGiveUpButton();

			if (nextTutorialStepTimer != null)
			{
				nextTutorialStepTimer.Resume();
			}
			if (gameTimer != null)
			{
				gameTimer.Resume();
			}
			if (startGameTimer != null)
			{
				startGameTimer.Resume();
			}
			
			if (startGameTimer == null)
			{
				ObjectReferences.gameManager.Resume();
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().Resume();
			}
			ObjectReferences.humanoidManager.Resume();
			ObjectReferences.groundSignalsManager.Resume();
			ObjectReferences.bulletsManager.Resume();
			ObjectReferences.spellsManager.Resume();
			ObjectReferences.cameraController.ResumeTargetFollow();
			ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel().Resume();
		}
		
		/// <summary>
		/// Both faders report completion to the same listener. True is passed on return from the
		/// tutorial module: clicks are re-enabled and fader level 2 clears over 3 s.
		/// </summary>
		public void Activate(bool fromTutorialModule)
		{
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel1().OnCameraFadeActivateCompleted += ListenerNguiCameraFadeCompleted;
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().OnCameraFadeActivateCompleted += ListenerNguiCameraFadeCompleted;
			if (fromTutorialModule)
			{
				ObjectReferences.centerAnchor.EnableAllClicks();
				ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().DeactivateSceneFade(3f);
			}
		}
		/// <summary>
		/// Called before handing off to the tutorial or rewards module, so fades they run do not
		/// reach this listener; a later Activate call then subscribes it again only once.
		/// </summary>
		private void Deactivate()
		{
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel1().OnCameraFadeActivateCompleted -= ListenerNguiCameraFadeCompleted;
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().OnCameraFadeActivateCompleted -= ListenerNguiCameraFadeCompleted;
		}
		
		public static bool IfBattleGamePaused()
		{
			return isBattleGamePaused;
		}
		
		/// <summary>
		/// Toggles the pause. Pausing also pauses the cards manager and shows the FAQ buttons;
		/// resuming closes the settings panel and hides the FAQ buttons.
		/// </summary>
		private void PausePlayButtonClickAction()
		{
			if (IfBattleGamePaused())
			{
				ResumeBattleGame();
				
				ObjectReferences.cardsManager.Resume();
				ObjectReferences.topAnchor.GetPanelSettings().Deactivate();
				ObjectReferences.topLeftAnchor.GetExtraPanel().ShowSettingsButton();
				showCardsFaq = false;
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().HideSpellsFaqButton();
				ObjectReferences.cardsManager.HideSpellsFaqButton();
			} else
			{
				PauseBattleGame();
				
				ObjectReferences.cardsManager.Pause();
				showCardsFaq = true;
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().ShowSpellsFaqButton();
				ObjectReferences.cardsManager.ShowSpellsFaqButton();
			}
		}

		/// <summary>
		/// ResumeBattleGame runs before the new countdown timer is assigned, so it also resumes the
		/// game manager; the explicit Pause below then holds it paused for the 3 s countdown that
		/// FixedUpdate ends with LaunchGame.
		/// </summary>
		private void ActivateDeathMatch()
		{
			redirectToBattleFieldTask = RedirectToBattleFieldTask.DEACTIVATE_SCREEN_FADE;
			
			isDeathMatch = true;
			
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel1().DeactivateSceneFade(0.3f);
			
			ResumeBattleGame();
			
			// Clears humanoids and bullets from the normal round before InstantiateHumanoids
			// repopulates the field.
			ObjectReferences.humanoidManager.DeactivateAll();
			ObjectReferences.bulletsManager.DeactivateAll();
			
			startGameTimer = new CALRALIO_Timer().Wait(3);
			
			ObjectReferences.gameManager.Pause();
			
			ObjectReferences.centerAnchor.EnableAllClicks();
			ObjectReferences.bottomAnchor.GetPanelPlayerSpells().Pause();
			ObjectReferences.centerAnchor.GetMainTimerPanel().Activate(false);
			
			ObjectReferences.gameManager.ResetRespawnPlayerTimers();
			ObjectReferences.gameManager.InstantiateHumanoids(true);
			ObjectReferences.cameraController.WrapToTarget();
		}
		
		public void AddPointsDeathMatchCollector(PointsDeathMatchCollector script)
		{
			pointsDeathMatchCollectorList.Add(script);
		}
		
		public bool IfDeathMatch()
		{
			return isDeathMatch;
		}
		
		/// <summary>
		/// The counters exist only after the round-end fade completes, so these death-match queries
		/// need that to have happened. A team other than 1 or 2 gives false here, 0 in
		/// DeathMatchCreditsLeftCount, and no change in DeathMatchReduceAddHumanoidController.
		/// </summary>
		public bool DeathMatchIfCanAddHumanoidController(int team)
		{
			if (team == 1)
			{
				return (team1CountController.GetValue() > 0);
			} else if (team == 2)
			{
				return (team2CountController.GetValue() > 0);
			}
			
			return false;
		}
		
		public int DeathMatchCreditsLeftCount(int team)
		{
			if (team == 1)
			{
				return team1CountController.GetValue();
			} else if (team == 2)
			{
				return team2CountController.GetValue();
			}
			
			return 0;
		}
		
		public void DeathMatchReduceAddHumanoidController(int team)
		{
			if (team == 1)
			{
				team1CountController.ReduceValue();
			} else if (team == 2)
			{
				team2CountController.ReduceValue();
			}
		}

		public bool IfShowCardsFaq()
		{
			return showCardsFaq;
		}
		
		/// <summary>
		/// Each call adds a hand pointer, scaled to 0.7 and placed at (38, -53) inside the spell's
		/// transform; only the first call while inactive pauses the game.
		/// </summary>
		public void TutorialActivateCardBuy(NguiSpellInfoController spell)
		{
			Transform handTransform = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetHandPrefab(), ObjectReferences.centerAnchor.GetTransform());
			handTransform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			NguiHandController newNguiHandController = handTransform.GetComponent<NguiHandController>();
			newNguiHandController.Activate(true);
			newNguiHandController.ActivateClickAnimation();
			tutorialActivateCardBuyNguiHandControllerList.Add(newNguiHandController);

			newNguiHandController.GetTransform().SetParent(spell.GetTransform());
			newNguiHandController.GetMoveTo3D().MoveToStart(new Vector3(38f, -53f, 0f), tutorialHandMoveSpeed, true);

			if (isTutorialActivateCardBuy)
			{
				return;
			}
			isTutorialActivateCardBuy = true;
			PauseBattleGame(false);
		}
		
		/// <summary>
		/// Does nothing unless a card-buy tutorial is active. Otherwise it destroys all hands,
		/// starts an empty list and resumes the game.
		/// </summary>
		public void TutorialDeactivateCardBuy()
		{
			if (!isTutorialActivateCardBuy)
			{
				return;
			}
			isTutorialActivateCardBuy = false;
			
			foreach (NguiHandController tmpNguiHandController in tutorialActivateCardBuyNguiHandControllerList)
			{
				MonoBehaviour.Destroy(tmpNguiHandController.GetGameObject());
			}
			tutorialActivateCardBuyNguiHandControllerList = new List<NguiHandController>();
			ResumeBattleGame();
		}
		
		public bool IfTutorialMode()
		{
			return tutorialMode != TutorialMode.NONE;
		}
		/// <summary>
		/// Also true in the fire shot state, not only the heal one.
		/// </summary>
		public bool IfTutorialHealShot()
		{
			return tutorialMode == TutorialMode.SHOT_SPELL_HEAL || tutorialMode == TutorialMode.SHOT_SPELL_FIRE;
		}
		
		/// <summary>
		/// Advances the tutorial on reported events. A fire bullet in GO_TO_ENAMY shortens the wait
		/// to 2 s before the hand appears. Closing the FAQ module sends the hand back to the pause
		/// button. Each spell selection disables that spell and points at a bot; each matching
		/// bullet fall moves to the next spell or, after the fire shot, ends the tutorial.
		/// </summary>
		public void TutorialStep(TutorialSteps tutorialSteps)
		{
			if (tutorialMode == TutorialMode.NONE)
			{
				return;
			}

			if (tutorialMode == TutorialMode.GO_TO_ENAMY && tutorialSteps == TutorialSteps.FALL_BULLET_FIRE)
			{
				nextTutorialStepTimer = new CALRALIO_Timer().Wait(2);
				tutorialMode = TutorialMode.SHOW_HAND;
			} else if (tutorialMode == TutorialMode.FAQ_FALL_BULLET_HEAL && tutorialSteps == TutorialSteps.TUTORIAL_MODULE_DEACTIVATE)
			{
				tutorialMode = TutorialMode.RESUME_CLICK_AFTER_FALL_BULLET_HEAL_TUTORIAL;
				ObjectReferences.centerAnchor.GetNguiHandController().GetTransform().SetParent(ObjectReferences.topLeftAnchor.GetExtraPanel().GetTransform());
				ObjectReferences.centerAnchor.GetNguiHandController().GetMoveTo3D().MoveToStart(
					ObjectReferences.topLeftAnchor.GetExtraPanel().pauseButton.transform.localPosition.ModifyAddValues(0f, -70f),
					tutorialHandMoveSpeed, true);
			} else if (tutorialMode == TutorialMode.CLICK_SPELL_HEAL && tutorialSteps == TutorialSteps.SPELL_SELECT)
			{
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetSecondNguiSpell().DisableClicks();
				tutorialMode = TutorialMode.SHOT_SPELL_HEAL;
				ObjectReferences.centerAnchor.GetNguiHandController().GetTransform().SetParent(ObjectReferences.bottomLeftAnchor.transform);
				// The hand goes 40 units below the main bot's screen position, with z forced to 0
				// so it stays on the UI plane.
				Vector3 createHandPosition = ObjectReferences.centerAnchor.GetNguiHandController().GetGameObject().NguiWorldToScreenPoint(ObjectReferences.gameManager.GetMainBotController().GetPosition()).ModifyAddValues(0f, -40f).ModifyReplaceValues(z: 0f);
				ObjectReferences.centerAnchor.GetNguiHandController().GetMoveTo3D().MoveToStart(createHandPosition, tutorialHandMoveSpeed, true);
				
			} else if (tutorialMode == TutorialMode.SHOT_SPELL_HEAL && tutorialSteps == TutorialSteps.FALL_BULLET_HEAL)
			{
				tutorialMode = TutorialMode.CLICK_SPELL_FIRE;
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetFirstNguiSpell().EnableClicks();
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetFirstNguiSpell().Resume();
				ObjectReferences.centerAnchor.GetNguiHandController().GetTransform().SetParent(ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetTransform());
				ObjectReferences.centerAnchor.GetNguiHandController().GetMoveTo3D().MoveToStart(
					ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetFirstNguiSpell().GetTransform().localPosition.ModifyAddValues(20f, -55f, 0f),
					tutorialHandMoveSpeed, true);
			} else if (tutorialMode == TutorialMode.CLICK_SPELL_FIRE && tutorialSteps == TutorialSteps.SPELL_SELECT)
			{
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetFirstNguiSpell().DisableClicks();
				tutorialMode = TutorialMode.SHOT_SPELL_FIRE;
				ObjectReferences.centerAnchor.GetNguiHandController().GetTransform().SetParent(ObjectReferences.bottomLeftAnchor.transform);
				Vector3 createHandPosition = ObjectReferences.centerAnchor.GetNguiHandController().GetGameObject().NguiWorldToScreenPoint(ObjectReferences.gameManager.GetMainBotOppoditeTeamController().GetPosition()).ModifyAddValues(0f, -40f).ModifyReplaceValues(z: 0f);
				ObjectReferences.centerAnchor.GetNguiHandController().GetMoveTo3D().MoveToStart(createHandPosition, tutorialHandMoveSpeed, true);
			} else if (tutorialMode == TutorialMode.SHOT_SPELL_FIRE && tutorialSteps == TutorialSteps.FALL_BULLET_FIRE)
			{
				tutorialMode = TutorialMode.NONE;
				// Storing 1 keeps Awake from starting the tutorial again. The game resumes, both
				// spells take clicks again and the bots' tutorial tasks are reset.
				PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 1);
				ResumeBattleGame();
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetFirstNguiSpell().EnableClicks();
				ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetSecondNguiSpell().EnableClicks();
				ObjectReferences.centerAnchor.GetNguiHandController().Deactivate();
				ObjectReferences.gameManager.ResetTutorialTaskForAllBotControllers();
			}
		}
		
		public void ListenerRestartButtonClick()
		{
			Application.LoadLevel(Application.loadedLevelName);
			// Time.timeScale is reset to 1, since the scale is shared across scenes.
			Time.timeScale = 1f;
		}
		/// <summary>
		/// In tutorial mode the pause button drives the script instead of toggling the pause. The
		/// first click marks the resume button and shows the FAQ buttons; the click after the FAQ
		/// module closes starts the heal spell step. In the other script states the click is
		/// ignored, and only GO_TO_ENAMY and SHOW_HAND fall through to a real toggle.
		/// </summary>
		public void ListenerPauseButtonClick()
		{
			if (isTutorialActivateCardBuy)
			{
				return;
			}

			if (IfTutorialMode())
			{
				if (tutorialMode == TutorialMode.PAUSE_CLICK_AFTER_FALL_BULLET_FIRE)
				{
					tutorialMode = TutorialMode.FAQ_FALL_BULLET_HEAL;
					ObjectReferences.topLeftAnchor.GetExtraPanel().ShowResumeButton();
					showCardsFaq = true;
					ObjectReferences.bottomAnchor.GetPanelPlayerSpells().ShowSpellsFaqButton();
					ObjectReferences.cardsManager.ShowSpellsFaqButton();
					
					ObjectReferences.centerAnchor.GetNguiHandController().GetTransform().SetParent(ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetTransform());
					// The hand goes 40 units above the second spell to point at its FAQ button,
					// while the later state points 55 units below it at the spell itself.
					ObjectReferences.centerAnchor.GetNguiHandController().GetMoveTo3D().MoveToStart(
						ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetSecondNguiSpell().GetTransform().localPosition.ModifyAddValues(20f, 40f, 0f),
						tutorialHandMoveSpeed, true);
					return;
				} else if (tutorialMode == TutorialMode.FAQ_FALL_BULLET_HEAL || tutorialMode == TutorialMode.CLICK_SPELL_HEAL)
				{
					return;
				} else if (tutorialMode == TutorialMode.RESUME_CLICK_AFTER_FALL_BULLET_HEAL_TUTORIAL)
				{
					tutorialMode = TutorialMode.CLICK_SPELL_HEAL;
					ObjectReferences.topLeftAnchor.GetExtraPanel().ShowPauseButton();
					showCardsFaq = false;
					ObjectReferences.bottomAnchor.GetPanelPlayerSpells().HideSpellsFaqButton();
					ObjectReferences.cardsManager.HideSpellsFaqButton();
					
					ObjectReferences.centerAnchor.GetNguiHandController().GetTransform().SetParent(ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetTransform());
					ObjectReferences.centerAnchor.GetNguiHandController().GetMoveTo3D().MoveToStart(
						ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetSecondNguiSpell().GetTransform().localPosition.ModifyAddValues(20f, -55f, 0f),
						tutorialHandMoveSpeed, true);
					ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetSecondNguiSpell().EnableClicks();
					ObjectReferences.bottomAnchor.GetPanelPlayerSpells().GetSecondNguiSpell().Resume();
					
					// The main bot's player has to be resumed here so the heal spell can be used
					// while the battle stays paused.
					ObjectReferences.gameManager.GetMainBotController().GetPlayer().Resume();
					return;
				} else if (tutorialMode == TutorialMode.SHOT_SPELL_HEAL || tutorialMode == TutorialMode.CLICK_SPELL_FIRE
				           || tutorialMode == TutorialMode.SHOT_SPELL_FIRE)
				{
					return;
				}
			}

			PausePlayButtonClickAction();
		}
		public void ListenerSettingsButtonClick()
		{
			if (isTutorialActivateCardBuy)
			{
				return;
			}

			// Settings can be opened in the tutorial only during GO_TO_ENAMY; opening them also
			// pauses the game if it is running.
			if (IfTutorialMode() && tutorialMode != TutorialMode.GO_TO_ENAMY)
			{
				return;
			}

			if (!ObjectReferences.topAnchor.GetPanelSettings().IfActivated())
			{
				ObjectReferences.topAnchor.GetPanelSettings().Activate();
				ObjectReferences.topLeftAnchor.GetExtraPanel().HideSettingsButton();
			}
			
			if (!IfBattleGamePaused())
			{
				PausePlayButtonClickAction();
			}
		}
		public void ListenerGiveUpButtonClick()
		{
			((BattleScene.GameEngine) GameEngineBase.GetInstance()).LoadNextScene();
		}
		public void ListenerSpellFaqClickAction(NguiSpellInfoController spell)
		{
			// During the heal FAQ step only the fall heal bullet spell opens its FAQ.
			if (IfTutorialMode() && tutorialMode == TutorialMode.FAQ_FALL_BULLET_HEAL && spell.GetSpellType() != SpellTypes.SpellType.FALL_HEAL_BULLET)
			{
				return;
			}

			ObjectReferences.centerAnchor.DisableAllClicks();
			// The tutorial module receives the stored spell only after fader level 2 has fully
			// darkened, which takes 3 s.
			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().ActivateSceneFade(0.99f, 3f);
			fadeCameraNextTask = FadeCameraNextTask.TUTORIAL;
			tutorialNguiSpellInfoController = spell;
		}
		public void ListenerSettingsApplyButtonClick()
		{
			ObjectReferences.topLeftAnchor.GetExtraPanel().ShowSettingsButton();
			ObjectReferences.topAnchor.GetPanelSettings().Deactivate();
		}
		public void ListenerSettingsCancelButtonClick()
		{
			ObjectReferences.topLeftAnchor.GetExtraPanel().ShowSettingsButton();
			ObjectReferences.topAnchor.GetPanelSettings().Deactivate();
		}
		/// <summary>
		/// Neither fader is checked; fadeCameraNextTask alone decides. DEATH_MATCH creates both
		/// counters at 0, sends them to the center and subscribes to their task events. TUTORIAL
		/// and REWARDS unsubscribe this module first, and REWARDS counts the battle as played.
		/// </summary>
		public void ListenerNguiCameraFadeCompleted(CameraScreenFader script)
		{
			if (fadeCameraNextTask == GameModule.FadeCameraNextTask.DEATH_MATCH)
			{
				team1CountController = ObjectReferences.topLeftAnchor.GetPanelHumanoidCount().CreateTeamCountController(1);
				team2CountController = ObjectReferences.topLeftAnchor.GetPanelHumanoidCount().CreateTeamCountController(2);
				
				team1CountController.SetTeam(1);
				team1CountController.SetValue(0);
				team2CountController.SetTeam(2);
				team2CountController.SetValue(0);
				
				redirectToBattleFieldTask = RedirectToBattleFieldTask.MOVE_TEAM_COUNTS_TO_CENTER;
				team1CountController.MoveToCenter();
				team2CountController.MoveToCenter();
				
				team1CountController.OnTaskCompleteEvent += ListenerTeamCountControllerTaskCompletedEvent;
				team2CountController.OnTaskCompleteEvent += ListenerTeamCountControllerTaskCompletedEvent;
			} else if (fadeCameraNextTask == FadeCameraNextTask.TUTORIAL)
			{
				Deactivate();
				ObjectReferences.tutorialModule.Activate(tutorialNguiSpellInfoController);
			} else if (fadeCameraNextTask == FadeCameraNextTask.REWARDS)
			{
				Deactivate();
				GameEngineBase.GetInstance().GetSettings<MainMenuScene.CommonSettings>().IncreaseBattlesPlayedCount();
				ObjectReferences.rewardsModule.Activate(allyWin, wasDuel, team1LeftHumanoids, team2LeftHumanoids);
			}
		}
		
		private void ListenerDeathMatchFinished(bool allyWin, bool wasDuel, int team1LeftHumanoids, int team2LeftHumanoids)
		{
			// The parameters share the field names, so this. is needed to store them.
			this.allyWin = allyWin;
			this.wasDuel = wasDuel;
			this.team1LeftHumanoids = team1LeftHumanoids;
			this.team2LeftHumanoids = team2LeftHumanoids;

			ObjectReferences.nguiCameraController.GetCameraScreenFaderLevel2().ActivateSceneFade(0.91f, 0.3f);
			fadeCameraNextTask = FadeCameraNextTask.REWARDS;
			ObjectReferences.cameraController.StopTargetFollow();
		}
		
		/// <summary>
		/// Called whenever either counter finishes a task; a stage advances only when both counters
		/// report the current task done, so whichever finishes second moves the transition on.
		/// </summary>
		private void ListenerTeamCountControllerTaskCompletedEvent(TeamCountController script)
		{
			if (redirectToBattleFieldTask == RedirectToBattleFieldTask.MOVE_TEAM_COUNTS_TO_CENTER
				&& team1CountController.IfTaskCompleted(TeamCountController.Task.MOVE_TO_CENTEER)
				&& team2CountController.IfTaskCompleted(TeamCountController.Task.MOVE_TO_CENTEER))
			{
				
				redirectToBattleFieldTask = RedirectToBattleFieldTask.SET_TEAM_COUNTS_VALUES;
				
				int signsAddValue = ObjectReferences.topRightAnchor.GetSignsPanel().GetTotalSingsCount(1);
				// Each team gets 30 credits plus one per full 100 signs above 900. For example,
				// 1450 signs gives (1450 - 900) / 100 = 5 by integer division, so 35 credits,
				// while 900 or fewer gives 30.
				if (signsAddValue > 900)
				{
					signsAddValue = (signsAddValue - 900)/100;
				} else
				{
					signsAddValue = 0;
				}
				team1CountController.AddValue(30 + signsAddValue, true);
				
				signsAddValue = ObjectReferences.topRightAnchor.GetSignsPanel().GetTotalSingsCount(2);
				if (signsAddValue > 900)
				{
					signsAddValue = (signsAddValue - 900)/100;
				} else
				{
					signsAddValue = 0;
				}
				team2CountController.AddValue(30 + signsAddValue, true);
				
				// Each collector is sent to its own team's counter, using the counter's position
				// in the counter's parent space.
				foreach (PointsDeathMatchCollector tmpPointsDeathMatchCollector in pointsDeathMatchCollectorList)
				{
					if (tmpPointsDeathMatchCollector.IfAlly())
					{
						tmpPointsDeathMatchCollector.Activate(team1CountController.GetTransform().localPosition, 1000f, team1CountController.GetTransform().parent);
					} else
					{
						tmpPointsDeathMatchCollector.Activate(team2CountController.GetTransform().localPosition, 1000f, team2CountController.GetTransform().parent);
					}
				}
			} else if (redirectToBattleFieldTask == RedirectToBattleFieldTask.SET_TEAM_COUNTS_VALUES
			           	&& team1CountController.IfTaskCompleted(TeamCountController.Task.ADD_POINTS_WITH_ANIMATION)
			           	&& team2CountController.IfTaskCompleted(TeamCountController.Task.ADD_POINTS_WITH_ANIMATION))
			{
				
				redirectToBattleFieldTask = RedirectToBattleFieldTask.MOVE_TEAM_COUNTS_TO_TOP;
				team1CountController.MoveToTop();
				team2CountController.MoveToTop();
			} else if (redirectToBattleFieldTask == RedirectToBattleFieldTask.MOVE_TEAM_COUNTS_TO_TOP
				&& team1CountController.IfTaskCompleted(TeamCountController.Task.MOVE_TO_TOP)
				&& team2CountController.IfTaskCompleted(TeamCountController.Task.MOVE_TO_TOP))
			{
				redirectToBattleFieldTask = RedirectToBattleFieldTask.MOVE_TEAM_COUNTS_TO_TOP_COMPLETED;
				// Once both counters reach the top, the round timer panel is hidden and the death
				// match's countdown begins.
				ObjectReferences.topLeftAnchor.GetPanelGameTimer().Deactivate();
				ActivateDeathMatch();
			}
		}
	}
}
