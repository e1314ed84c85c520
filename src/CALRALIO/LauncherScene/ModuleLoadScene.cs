/*
 * Drives asynchronous scene loading behind a loader panel. LoadScene creates the panel on first
 * use, raises OnBeforeLoadStart and starts the load with activation held back, and each Update
 * then feeds the load progress into the panel's bar. When progress reaches 0.9, the bar is told to
 * fill to 1 and the state moves to LAUNCH_SCENE. Once the bar is full, the panel shows its second
 * substrate, and that callback (or a hidden progress bar) raises OnBeforeLoadComplete and lets the
 * scene activate. Each of the three named loaders records its parameters in SceneLoaderObject
 * before loading that object's scene name.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainScene;

namespace CALRALIO.LauncherScene{
    public class ModuleLoadScene: ModuleBase{

        /// <summary>
        /// NONE before any load, LOAD_SCENE while progress is forwarded, LAUNCH_SCENE once loading
        /// is ready and activation is pending.
        /// </summary>
        enum Task{
            NONE,
            LOAD_SCENE,
            LAUNCH_SCENE,
        }

        public System.Action OnBeforeLoadStart;//when loader or another visual complete all prepear, and will launch loader
        public System.Action OnBeforeLoadComplete;//when loader or another visual will hide and nead to clear memory and prepear to completeload scene


        CanvasInterface canvasInterface;
        SceneLoaderSettings sceneLoaderSettings;
        AsyncOperation async=null;
        Task task= Task.NONE;

        bool requestTaskSubstrateLvl1Show=false;//this needs if we call TaskSubstrateLvl1Show before we active Panell Scene Loader

        PanelSceneLoaderController panelSceneLoaderController;

        protected override void EnableInherit(GameEngineToken token)
        {
            canvasInterface= GameEngineBase.GetInstance().GetCanvas<CanvasInterface>();
            sceneLoaderSettings= GameEngineBase.GetInstance().GetSettings<SceneLoaderSettings>();
        }

        protected override void DisableInherit(GameEngineToken token)
        {
        }

        protected override void UpdateInherit(GameEngineToken token)
        {
            // An async load with scene activation off stops at a progress of 0.9, which is why 0.9
            // counts as ready. For example, progress 0.45 sets the bar target to 0.45, while 0.9
            // sets it to 1 and ends forwarding.
            if(task== Task.LOAD_SCENE){
                if (!async.isDone)
	                {
	                    if(async.progress>=0.9f){
	                        panelSceneLoaderController.TaskFill(1);
	                        task= Task.LAUNCH_SCENE;
	                    }else{
	                        panelSceneLoaderController.TaskFill(async.progress);
	                    }
	                }
            }
        }

        protected override void FixedUpdateInherit(GameEngineToken token)
        {
        }

        protected override void SaveInherit (Core.GameEngineToken token)
        {
        }
        /** API **/

        public void LoadScene(string sceneName)
        {
            // The panel is reused across loads, so its callbacks are subscribed only once, when it
            // is created.
            if(panelSceneLoaderController==null){
                Transform t= CALRALIO_Helper.Instantiate(sceneLoaderSettings.GetPanelSceneLoaderPrefab(), canvasInterface.GetTransform());
                panelSceneLoaderController= t.GetComponent<PanelSceneLoaderController>();
                panelSceneLoaderController.TaskShowProgressBar();

                // Applies a first-substrate request made before the panel existed, at 0.8 rather
                // than the default full opacity.
                if(requestTaskSubstrateLvl1Show){
                    requestTaskSubstrateLvl1Show= false;
                    panelSceneLoaderController.TaskSubstrateLvl1Show(0.8f);
                }

                panelSceneLoaderController.OnFilledAction+= ListenerProgressbarFilledAction;
                panelSceneLoaderController.OnProgressbarHidedAction+= ListenerProgressbarHidedAction;
                panelSceneLoaderController.OnSubstrateLvl2ShowAction+= ListenerSubstrateLvl2ShowAction;
            }

            task= Task.LOAD_SCENE;
            if(OnBeforeLoadStart!=null)
                OnBeforeLoadStart();
            GameEngineBase.GetInstance().OnApplicationFocus(false);

            // The load starts at once; activation is switched off right after, so the new scene
            // waits until a loader callback allows it.
            async = Application.LoadLevelAsync(sceneName);
            async.allowSceneActivation= false;
        }

        public void LoadMainMenuScene(){
            SceneLoaderObject.GetInstance().LoadMainMenuScene();
            // Records the transition in SceneLoaderObject first, then loads the scene name it
            // holds; the battle and tournament loaders follow the same order.
            LoadScene(SceneLoaderObject.GetInstance().mainMenuSceneName);
        }

        public void LoadBattleScene(bool fromTurnament, int allySet, int oppositeSet){
            SceneLoaderObject.GetInstance().LoadBattleScene(fromTurnament, allySet, oppositeSet);
            LoadScene(SceneLoaderObject.GetInstance().battleSceneName);
        }

        public void LoadTournamentScene(bool fromQuickMatch){
            SceneLoaderObject.GetInstance().LoadTurnamentScene(fromQuickMatch);
            LoadScene(SceneLoaderObject.GetInstance().tournamentSceneName);
        }

        /** PanelSceneLoder callbacks **/
        void ListenerProgressbarFilledAction(){
            // Filled fires each time the bar reaches a target, so this also checks that the target
            // is 1 and the scene is ready.
            if(panelSceneLoaderController.GetrProgressbarValue()==1){
                // The target 1 is set in the same Update that switches to LAUNCH_SCENE, so the
                // second substrate starts only once the load is ready.
                if(task== Task.LAUNCH_SCENE){
                    panelSceneLoaderController.TaskSubstrateLvl2Show();
                }
            }
        }

        void ListenerProgressbarHidedAction ()
        {
            // Both this and the substrate callback can release the scene; each acts only in
            // LAUNCH_SCENE.
            if(task== Task.LAUNCH_SCENE){
                if(OnBeforeLoadComplete!=null)
                    OnBeforeLoadComplete();
                // Allowing activation lets Unity finish the load and switch to the new scene.
                async.allowSceneActivation= true;
            }
        }

        void ListenerSubstrateLvl2ShowAction ()
        {
            if(task== Task.LAUNCH_SCENE){
                if(OnBeforeLoadComplete!=null)
                    OnBeforeLoadComplete();
                async.allowSceneActivation= true;
            }
        }

        public void TaskSubstrateLvl1Show(){
            // Without a panel the request is remembered and later applied at 0.8 by LoadScene;
            // with one, the substrate is shown at full opacity.
            if(panelSceneLoaderController==null){
                requestTaskSubstrateLvl1Show= true;
            }else{
                panelSceneLoaderController.TaskSubstrateLvl1Show();
            }
        }
    }

}
