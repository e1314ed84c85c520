/*
 * Holds the purchase view prefab and records purchases in preferences. Each purchase type maps to
 * its own key, built from the IN_APP_PURCHASE class and the enum name, whose value becomes the
 * string bought once saved.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;

namespace CALRALIO.LauncherScene{
    public class ModuleInAppSettings : ManagerSettingsBase{

        [SerializeField]
        RectTransform inAppViewPrefab;

        protected override void InitializeInherit(GameEngineToken token)
        {
        }

        public RectTransform GetInAppViewPrefab(){
            return inAppViewPrefab;
        }

        public void SaveBoughtInApp(InAppViewController.InAppTypes inAppTypes){
            PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.IN_APP_PURCHASE, inAppTypes.ToString()), "bought");
        }
        public bool IfBoughtInApp(InAppViewController.InAppTypes inAppTypes){
            string key= PrefsKeys.GetKey(PrefsKeys.ClassType.IN_APP_PURCHASE, inAppTypes.ToString());
            // A missing key reads as an empty string, so a type that was never bought returns
            // false.
            return PrefsObject.GetInstance().GetPref<string>(key,string.Empty)== "bought";
        }
    }
}
