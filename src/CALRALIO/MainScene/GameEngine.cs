/*
 * Sets up the main scene by naming the module and manager types for GameEngineBase and then
 * enabling them in a fixed order. EnableInherit turns on ads, in-app, achievements, scene loading,
 * connection checking and music, then sends the player either to team selection or straight into
 * ModuleGame. Team selection finishes in ModuleSelectTeamSelectCompleted, which either starts a
 * quick-match battle or enables ModuleGame. ModuleGame state is saved when the application loses
 * focus and before LoadBattleScene leaves for battle.
 */
using System.Collections.Generic;

namespace CALRALIO.MainScene
{
    using CALRALIO.Core;
    using CALRALIO.LauncherScene;
    using CALRALIO.MainMenuScene;
    using CALRALIO.Settings;
    using System;
    using UnityEngine;

    public class GameEngine : GameEngineBase
    {
        [Header("Ohter:")]
        [SerializeField]
        private CameraScreenFader[] cameraScreenFaders;

        /// <summary>
        /// moduleSelectTeam stays null unless the team-selection path runs, which DisableInherit
        /// checks before disabling it.
        /// </summary>
        ModuleSelectTeam moduleSelectTeam;
        ModuleGame moduleGame;
        ModuleLoadScene moduleLoadScene;
        PanelOpenSet panelOpenSet;

        protected override List<Type> GetModulesList() {
            return new List<Type> {
                typeof(ModuleSelectTeam),
                typeof(ModuleGame),

                typeof(ModuleLoadScene),
                typeof(ModuleAchievements),
                typeof(ModuleInApp),
                typeof(ModuleAdv),
            };
        }

        protected override List<Type> GetManagersList() {
            return new List<Type> {
                typeof(HumanoidManager),
                typeof(MapManager),
                typeof(AvatarManager),
                typeof(CardsManager),
                typeof(ManagerMusic),
                typeof(ManagerConnectionChecker),
            };
        }

        protected override void EnableInherit(GameEngineToken token) {
            var avatarManager = this.GetManager<AvatarManager>();
            avatarManager.OnMedalsButtonClickEvent += ListenerAvatarMedalsButtonClickEvent;

            var moduleAdv = this.GetModule<ModuleAdv>();
            moduleAdv.Enable(this.GetGameEngineToken());
            // An ad is shown only when the previous scene was the battle scene.
            if (SceneLoaderObject.GetInstance().prevSceneName == SceneLoaderObject.GetInstance().battleSceneName) {
                moduleAdv.ShowDefaultAd();
            }

            this.moduleGame = this.GetModule<ModuleGame>();
            this.GetModule<ModuleInApp>().Enable(this.GetGameEngineToken());
            this.GetModule<ModuleAchievements>().Enable(this.GetGameEngineToken());
            this.GetModule<ModuleLoadScene>().Enable(this.GetGameEngineToken());

            this.GetManager<ManagerConnectionChecker>().Enable();
            this.GetManager<ManagerConnectionChecker>().CheckConnectionWithGameDisableMode();
            this.GetManager<ManagerMusic>().Enable();
            // The last argument is a random integer from 0 to 169, since the int overload of
            // Random.Range excludes its upper bound.
            this.GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Background_atmospheric, true, 0.2f, UnityEngine.Random.Range(0, 170));

            // Team selection comes first for a quick-match tournament load or when no set is
            // selected; otherwise ModuleGame starts directly.
            if (SceneLoaderObject.GetInstance().loadTurnamentSceneFromQuickMatch || !ObjectReferences.avatarsSettings.IfHasSelectedSetId(true)) {
                if (!ObjectReferences.avatarsSettings.IfHasSelectedSetId(true)) {
                    // With no selected set, game prefs are reset and the avatars numberOfPlayers
                    // pref is seeded from the tournament settings before selection starts.
                    this.moduleGame.ResetPrefs();
                    PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.AVATARS, "numberOfPlayers"), ObjectReferences.openableSettings.GetTournamentSettingValue(OpenableSettings.TournamentSettings.NumberOfPlayers));
                }

                this.moduleSelectTeam = this.GetModule<ModuleSelectTeam>();
                // The handler removes itself on completion, so each subscription fires it once.
                this.moduleSelectTeam.OnSelectCompleted += ModuleSelectTeamSelectCompleted;
                this.moduleSelectTeam.Enable(this.GetGameEngineToken());
            }
            else {
                this.moduleGame.Enable(this.GetGameEngineToken());
            }
        }

        protected override void DisableInherit(GameEngineToken token) {
            if (this.moduleSelectTeam != null) {
                this.moduleSelectTeam.Disable(this.GetGameEngineToken());
            }
        }

        /// <summary>
        /// Saves only when focus is lost and ModuleGame exists and reports itself enabled;
        /// regaining focus does nothing.
        /// </summary>
        protected override void OnApplicationFocusInherit(bool focusStatus) {
            if (!focusStatus) {
                if (this.moduleGame != null && this.moduleGame.IfEnable()) {
                    this.moduleGame.Save(this.GetGameEngineToken());
                }
            }
        }

        public CameraScreenFader[] GetCameraScreenFaders() {
            return this.cameraScreenFaders;
        }

        public void LoadBattleScene(int allySet, int oppositeSet) {
            // Reuses the focus-lost path so ModuleGame is saved before the battle scene loads.
            this.OnApplicationFocusInherit(false);
            this.moduleLoadScene = this.GetModule<ModuleLoadScene>();
            this.moduleLoadScene.Enable(this.GetGameEngineToken());
            this.moduleLoadScene.TaskSubstrateLvl1Show();
            // Passes true as the first argument, whereas the quick-match path in
            // ModuleSelectTeamSelectCompleted passes false.
            this.moduleLoadScene.LoadBattleScene(true, allySet, oppositeSet);
        }

        void ListenerAvatarMedalsButtonClickEvent(AvatarController avatar) {
            var moduleAchievements = this.GetModule<ModuleAchievements>();
            moduleAchievements.Enable(this.GetGameEngineToken());

            var achievementsView = moduleAchievements.CreateAchievementsView();
            // Achievements are shown for the set id of the avatar whose medals button was clicked.
            achievementsView.Activate(avatar.GetSetId());
        }

        void ModuleSelectTeamSelectCompleted(int allySet) {
            this.moduleSelectTeam.OnSelectCompleted -= ModuleSelectTeamSelectCompleted;
            this.moduleSelectTeam.Disable(this.GetGameEngineToken());

            if (SceneLoaderObject.GetInstance().loadTurnamentSceneFromQuickMatch) {
                this.moduleLoadScene = this.GetModule<ModuleLoadScene>();
                this.moduleLoadScene.Enable(this.GetGameEngineToken());
                // Quick match: the chosen set is marked busy and saved as the main team, and the
                // opponent is a random special set picked with the ally set as input.
                ObjectReferences.avatarsSettings.MakeBusySet(allySet);
                ObjectReferences.avatarsSettings.SaveMainTeamSetId(allySet, false);
                this.moduleLoadScene.LoadBattleScene(false, allySet, ObjectReferences.avatarsSettings.GetRandomSpecialSetId(allySet));
            }
            else {
                this.moduleGame = this.GetModule<ModuleGame>();
                this.moduleGame.Enable(this.GetGameEngineToken());
            }
        }
    }
}
