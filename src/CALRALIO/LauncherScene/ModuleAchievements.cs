/*
 * Achievements module that caches the main scene's interface canvas on enable and builds
 * achievements views from a prefab. The update, fixed update and save hooks do nothing.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.LauncherScene
{
    public class ModuleAchievements : ModuleBase
    {
        MainScene.CanvasInterface canvasInterface;

        protected override void EnableInherit(GameEngineToken token)
        {
            canvasInterface = GameEngineBase.GetInstance().GetCanvas<MainScene.CanvasInterface>();
        }

        protected override void DisableInherit(GameEngineToken token)
        {}

        protected override void UpdateInherit(GameEngineToken token)
        {
            
        }

        protected override void FixedUpdateInherit(GameEngineToken token)
        {
            
        }

        protected override void SaveInherit(GameEngineToken token)
        {

        }

        /// <summary>
        /// Relies on canvasInterface, which is set only in EnableInherit, so the module must be
        /// enabled first. It instantiates the prefab from ObjectReferences.achievementsSettings
        /// under the canvas at (0, 1300, 0) and returns its AchievementsView component.
        /// </summary>
        public MainScene.AchievementsView CreateAchievementsView()
        {
            var view = CALRALIO_Helper.Instantiate(
                                ObjectReferences.achievementsSettings.uiAchievementsView, 
                                canvasInterface.GetTransform(), 
                                new Vector3(0, 1300f));

            return view.GetComponent<MainScene.AchievementsView>();
        }
    }
}
