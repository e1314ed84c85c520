/*
 * Sets up the main menu scene. The two list overrides name the module and manager types that
 * GetModule and GetManager later return. EnableInherit enables them in a fixed order, plays an ad
 * after a battle, fades the scene in, starts background music and hooks the quick-match event. The
 * quick-match listener is what starts a scene load. moduleLoadScene is only assigned inside that
 * listener, so DisableInherit and the focus-loss save act on it only after a quick match was
 * started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;

namespace CALRALIO.MainMenuScene {

    public class GameEngine : GameEngineBase {

        private ModuleLoadScene moduleLoadScene;
        private ModuleMainMenu moduleMainMenu;
        private PanelSceneFader panelSceneFader;
        private CALRALIO.MainScene.PanelBattleSettings panelBattleSettings;


        public GameEngine() {}


        protected override List<Type> GetModulesList() {
            return new List<Type>() {
                typeof(ModuleLoadScene),
                typeof(ModuleMainMenu),
                typeof(ModuleInApp),
                typeof(ModuleAchievements),
                typeof(ModuleAdv),
            };
        }


        protected override List<Type> GetManagersList() {
            return new List<Type>() {
                typeof(ManagerMusic),
                typeof(ManagerConnectionChecker),
            };
        }


        protected override void EnableInherit(GameEngineToken token) {
            ModuleAdv moduleAdv = GetModule<ModuleAdv>();
            moduleAdv.Enable(GetGameEngineToken());
            // An ad is shown only when the previous scene was the battle scene, that is when the
            // player comes back from a battle.
            if (SceneLoaderObject.GetInstance().prevSceneName == SceneLoaderObject.GetInstance().battleSceneName) {
                moduleAdv.ShowDefaultAd();
            }

            this.panelSceneFader = GetPanel<PanelSceneFader>();
            this.panelBattleSettings = GetPanel<CALRALIO.MainScene.PanelBattleSettings>();

            // Fades the scene fader out with 0.3 as its duration argument, so the menu becomes
            // visible.
            this.panelSceneFader.GetSceneFader().DeactivateSceneFade(0.3f);

            this.moduleMainMenu = GetModule<ModuleMainMenu>();
            GetModule<ModuleInApp>().Enable(GetGameEngineToken());
            GetModule<ModuleAchievements>().Enable(GetGameEngineToken());
            GetModule<ModuleLoadScene>().Enable(GetGameEngineToken());
            GetManager<ManagerConnectionChecker>().Enable();
            GetManager<ManagerConnectionChecker>().CheckConnectionWithGameDisableMode();
            GetManager<ManagerMusic>().Enable();
            // Loops the atmospheric track at volume 0.2 from a random start offset. Random.Range
            // with ints excludes the maximum, so the offset is 0 to 169.
            GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Background_atmospheric, true, 0.2f, UnityEngine.Random.Range(0, 170));
            this.moduleMainMenu.Enable(token);
            this.moduleMainMenu.OnButtonQuickMatchClick += ListenerButtonQuickMatchClickAction;
            
            // The pref defaults to 0 when missing. On a first launch the battle settings panel is
            // therefore hidden and the main menu tutorial starts.
            if (PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 0) == 0) {
                panelBattleSettings.GetGameObject().SetActive(false);
                this.moduleMainMenu.EnableTutorialFirstLaunch();
            }
        }


        protected override void DisableInherit(GameEngineToken token) {
            if (moduleLoadScene != null) {
                moduleLoadScene.Disable(this.GetGameEngineToken());
            }
        }

        protected override void OnApplicationFocusInherit(bool focusStatus) {
            // Only on focus loss, each of the two modules is saved if it exists and is enabled.
            if (!focusStatus) {
                if (moduleLoadScene != null && moduleLoadScene.IfEnable()) {
                    moduleLoadScene.Save(this.GetGameEngineToken());
                }
                if (moduleMainMenu != null && moduleMainMenu.IfEnable()) {
                    moduleMainMenu.Save(this.GetGameEngineToken());
                }
            }
        }

        #region Listeners

        private void ListenerButtonQuickMatchClickAction(bool forceSelectTeam) {
            this.moduleLoadScene = GetModule<ModuleLoadScene>();
            this.moduleLoadScene.Enable(GetGameEngineToken());
            this.moduleLoadScene.TaskSubstrateLvl1Show();
            // The tournament scene is loaded with true when there is no selected set for the false
            // variant, or when team selection is forced. Otherwise the main team set is marked
            // busy and the battle scene loads with that set and a random special set chosen for
            // it.
            if (!ObjectReferences.avatarsSettings.IfHasSelectedSetId(false) || forceSelectTeam) {
                this.moduleLoadScene.LoadTournamentScene(true);
            } else {
                int setId = ObjectReferences.avatarsSettings.GetMainTeamSetId(false);
                ObjectReferences.avatarsSettings.MakeBusySet(setId);
                this.moduleLoadScene.LoadBattleScene(false, setId, ObjectReferences.avatarsSettings.GetRandomSpecialSetId(setId));
            }
        }
        #endregion Listeners

    }
}
