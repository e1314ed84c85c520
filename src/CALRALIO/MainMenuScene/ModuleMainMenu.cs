/*
 * Turns main menu button clicks into actions and sets up the menu when enabled. Quick battle and
 * select team are not handled here; they are passed on through OnButtonQuickMatchClick with false
 * or true. The battle settings panel slides in and out, and panelBattleSettingsShown tracks
 * whether it is open. The tournament, achievement, ad and present buttons act directly through
 * other modules and panels. EnableInherit caches the panels and settings that the listeners use,
 * so it must run before any click arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.Achivments;
using CALRALIO.MainScene;


namespace CALRALIO.MainMenuScene {

	public class ModuleMainMenu : ModuleBase {

        public Action<bool> OnButtonQuickMatchClick;


        private PanelMainMenu panelMainMenu;

        private ModuleInAppSettings moduleInAppSettings;

		private CALRALIO.MainScene.PanelBattleSettings panelBattleSettings;
		private bool panelBattleSettingsShown;


		public ModuleMainMenu() {}

		
		protected override void EnableInherit(GameEngineToken token) {
            this.panelMainMenu = GameEngineBase.GetInstance().GetPanel<PanelMainMenu>();

            this.moduleInAppSettings = GameEngineBase.GetInstance().GetSettings<ModuleInAppSettings>();
			
			this.panelBattleSettings = GameEngineBase.GetInstance().GetPanel<CALRALIO.MainScene.PanelBattleSettings>();

			this.panelMainMenu.OnButtonClick += ListenerPanelMainMenuButtonClick;

			// Passes whether a selected set exists for the true and for the false variant, in that
			// order.
			panelMainMenu.ProcessSomeButtons(
                ObjectReferences.avatarsSettings.IfHasSelectedSetId(true),
                ObjectReferences.avatarsSettings.IfHasSelectedSetId(false)
			);

			this.panelBattleSettings.OnButtonCancelClickAction += ListenerPanelBattleSettingsCancelButtonClickAction;
			this.panelBattleSettings.OnButtonApplyClickAction += ListenerPanelBattleSettingsApplyButtonClickAction;
			this.panelBattleSettings.OnButtonChangeSettingsTypeClickAction += ListenerPanelBattleSettingsChangeSettingsTypeButtonClickAction;
			// Only one product's purchase buttons are disabled. Infinity is checked first, and
			// no-ads-and-no-internet is checked only when infinity is not bought.
			if (this.moduleInAppSettings.IfBoughtInApp(InAppViewController.InAppTypes.infinity)) {
				this.panelMainMenu.DisablePurchaseButtons(InAppViewController.InAppTypes.infinity);
			} else {
				if (this.moduleInAppSettings.IfBoughtInApp(InAppViewController.InAppTypes.no_ads_and_no_internet)) {
					this.panelMainMenu.DisablePurchaseButtons(InAppViewController.InAppTypes.no_ads_and_no_internet);
				}
			}

			// With -1 as the argument, the achievements button is hidden when the check finds
			// none.
			if (!ObjectReferences.achievementsSettings.IfHasAchivments(-1)) {
				panelMainMenu.GetButtonAchievements().gameObject.SetActive(false);
			}
		}


		protected override void DisableInherit(GameEngineToken token) {}

		protected override void UpdateInherit(GameEngineToken token) {}

		protected override void FixedUpdateInherit(GameEngineToken token) {
		}

		protected override void SaveInherit(GameEngineToken token) {}
		

		#region Public interface

		public void EnableTutorialFirstLaunch() {
			panelMainMenu.EnableTutorialFirstLaunch();
		}

		#endregion Public interface

		
		#region Listeners
		

		private void ListenerPanelMainMenuButtonClick(PanelMainMenu.ButtonType buttonType) {
            if (buttonType == PanelMainMenu.ButtonType.buttonQuickBattle) {
                // With no subscriber the click does nothing. GameEngine subscribes to this event
                // and starts the scene load.
                if (OnButtonQuickMatchClick != null) {
                    this.OnButtonQuickMatchClick(false);
                }
            }
            else if (buttonType == PanelMainMenu.ButtonType.buttonSelectTeam) {
                if (OnButtonQuickMatchClick != null) {
                    this.OnButtonQuickMatchClick(true);
                }
            }
            else if (buttonType == PanelMainMenu.ButtonType.buttonShowBattleSettings) {
				// Opening loads the settings from prefs, refreshes the open and pay buttons,
				// blocks other clicks and moves the panel to x 20. The cancel and apply handlers
				// move it back to x -1858.
				panelBattleSettingsShown = true;
				panelBattleSettings.SetSettingsFromPrefs();
				panelBattleSettings.UpdateOpenAndPayButtons();
				panelBattleSettings.EnableBlockAllClicks();
				panelBattleSettings.GetMoveTo3D().MoveToStart(new Vector2(20f, 0f), panelBattleSettings.GetMoveSpeed());
            }
            else if (buttonType == PanelMainMenu.ButtonType.buttonAchievements) {
                GameEngineBase.GetInstance().GetModule<ModuleAchievements>().CreateAchievementsView().Activate(-1);
            }
			else if (buttonType == PanelMainMenu.ButtonType.buttonTournamet) {
				GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().TaskSubstrateLvl1Show();
				GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().LoadTournamentScene(false);
			}
			else if (buttonType == PanelMainMenu.ButtonType.buttonTournametNew) {
				// The saved tournament team pref is deleted only after the player confirms, and
				// the tournament scene then loads without it.
				GameEngineBase.GetInstance().GetPanel<QuestionView>().Activate(
					"Restart tournament?", () => {
                        PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "turnamentMyTeam"));
                        GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().TaskSubstrateLvl1Show();
                        GameEngineBase.GetInstance().GetModule<ModuleLoadScene>().LoadTournamentScene(false);
					}
				);
			}
			else if (buttonType == PanelMainMenu.ButtonType.buttonEarnAchievement) {
				GameEngineBase.GetInstance().GetPanel<QuestionView>().Activate(
					"Watch ads to get reward?", () => {
						GameEngineBase.GetInstance().GetModule<ModuleAdv>().ShowRewardedAd();
					}
				);
			}
			else if (buttonType == PanelMainMenu.ButtonType.buttonPresent) {
				AchievementsSettings.AchievementType[] achievementTypes = new AchievementsSettings.AchievementType[] {
					AchievementsSettings.AchievementType.O_Medal1,
					AchievementsSettings.AchievementType.O_Medal2,
					AchievementsSettings.AchievementType.O_Medal3,
					AchievementsSettings.AchievementType.O_Medal4
				};
				List<AchievementsSettings.Achievement> achievements = new List<AchievementsSettings.Achievement>();
				// Random.Range with ints excludes the maximum, so the index is 0 to 3. One of the
				// four medals is picked, saved for the main player and shown.
				achievements.Add(ObjectReferences.achievementsSettings.GetAchivment(achievementTypes[UnityEngine.Random.Range(0, achievementTypes.Length)]));
                ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer(achievements);
				AchievementsView achievementsView = GameEngineBase.GetInstance().GetModule<ModuleAchievements>().CreateAchievementsView();
				achievementsView.Activate(achievements, true);
				// Each present also adds 3 points, shows them in the view and sets the present
				// button's next time.
				int points = 3;
				PointsObject.GetInstance().AddPoints(points);
				achievementsView.ShowAddPointsLable(points);
				panelMainMenu.GetButtonPresentController().SetNextTime();
			}
        }

		private void ListenerPanelBattleSettingsCancelButtonClickAction() {
			panelBattleSettingsShown = false;
			panelBattleSettings.DisableBlockAllClicks();
			panelBattleSettings.GetMoveTo3D().MoveToStart(new Vector2(-1858f, 0f), panelBattleSettings.GetMoveSpeed());
		}

		/// <summary>
		/// Apply hides the panel the same way cancel does.
		/// </summary>
		private void ListenerPanelBattleSettingsApplyButtonClickAction() {
			panelBattleSettingsShown = false;
			panelBattleSettings.DisableBlockAllClicks();
			panelBattleSettings.GetMoveTo3D().MoveToStart(new Vector2(-1858f, 0f), panelBattleSettings.GetMoveSpeed());
		}

		private void ListenerPanelBattleSettingsChangeSettingsTypeButtonClickAction() {
			// Opens the panel only when it is not already shown, and does not refresh the open and
			// pay buttons. A click while the panel is open does nothing.
			if (!panelBattleSettingsShown) {
				panelBattleSettingsShown = true;
				panelBattleSettings.SetSettingsFromPrefs();
				panelBattleSettings.EnableBlockAllClicks();
				panelBattleSettings.GetMoveTo3D().MoveToStart(new Vector2(20f, 0f), panelBattleSettings.GetMoveSpeed());
			}
		}

		#endregion Listeners
	}

}
