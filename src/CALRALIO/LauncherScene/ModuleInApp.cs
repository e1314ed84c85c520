/*
 * Opens the in-app purchase view. On enable it caches the purchase settings and the interface
 * canvas. Activate then instantiates the view prefab under that canvas and hands it the purchase
 * type to offer, so the module must be enabled before Activate is called.
 */
using UnityEngine;
using CALRALIO.MainMenuScene;
using CALRALIO.MainScene;
using CALRALIO.Core;

namespace CALRALIO.LauncherScene{
    public class ModuleInApp: ModuleBase{

        ModuleInAppSettings moduleInAppSettings;
        CanvasInterface canvasInterface;
        InAppViewController inAppViewController;

        protected override void EnableInherit(GameEngineToken token)
        {
            moduleInAppSettings= GameEngineBase.GetInstance().GetSettings<ModuleInAppSettings>();
            canvasInterface= GameEngineBase.GetInstance().GetCanvas<CanvasInterface>();
        }

        protected override void DisableInherit(GameEngineToken token)
        {
        }

        protected override void UpdateInherit(GameEngineToken token)
        {
        }

        protected override void FixedUpdateInherit(GameEngineToken token)
        {
        }
        protected override void SaveInherit (Core.GameEngineToken token)
        {
        }
        /** API **/

        public void Activate(InAppViewController.InAppTypes inAppTypes){
            // The view is placed at y 1350, the same off-screen position its Deactivate moves back
            // to, and slides in from there to the centre.
            Transform t = CALRALIO_Helper.Instantiate(moduleInAppSettings.GetInAppViewPrefab(), canvasInterface.GetTransform(), new Vector2(0, 1350));
            // Only the most recently opened view is kept in this field; a second Activate replaces
            // the reference.
            inAppViewController = t.GetComponent<InAppViewController>();
            inAppViewController.Activate(inAppTypes);
        }

    }

}
