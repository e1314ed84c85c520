/*
 * Battle-scene engine built on GameEngineBase. It declares ModuleLoadScene as its module and
 * ManagerMusic as its manager, and enables the music manager when the engine is enabled. In
 * LoadNextScene it shows the UI root and uses the load-scene module to go to either the tournament
 * scene or the main menu scene. DisableInherit disables the module reference that LoadNextScene
 * stores, so it depends on LoadNextScene having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.MainMenuScene;

namespace CALRALIO.BattleScene
{
    public class GameEngine : GameEngineBase
    {
        public GameObject uiRoot;

        private ModuleLoadScene moduleLoadScene;

        protected override List<System.Type> GetModulesList()
        {
            List<System.Type> list = new List<System.Type>
            {
                typeof(ModuleLoadScene)
            };
            return list;
        }

        protected override List<System.Type> GetManagersList()
        {
            List<System.Type> list = new List<System.Type>
            {
				typeof(ManagerMusic)
			};
            return list;
        }

        protected override void EnableInherit(GameEngineToken token)
        {
            GetManager<ManagerMusic>().Enable();
        }

        protected override void DisableInherit(GameEngineToken token)
        {
            moduleLoadScene.Disable(GetGameEngineToken());
        }

        protected override void OnApplicationFocusInherit(bool focusStatus)
        {
            if (!focusStatus)
            {
            }
        }
        
        public void LoadNextScene()
        {
            uiRoot.SetActive(true);
            moduleLoadScene = GetModule<ModuleLoadScene>();
            moduleLoadScene.Enable(GetGameEngineToken());
            moduleLoadScene.TaskSubstrateLvl1Show();
            // The flag on the scene-loader singleton decides the destination; the false argument
            // is passed to the tournament load unchanged.
            if (SceneLoaderObject.GetInstance().loadBattleSceneFromTurnament)
            {
                moduleLoadScene.LoadTournamentScene(false);
            }
            else
            {
                moduleLoadScene.LoadMainMenuScene();
            }
        }
    }
}
