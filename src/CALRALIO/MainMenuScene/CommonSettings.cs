/*
 * Holds the inform view prefab and a persistent count of played battles, kept in preferences under
 * a COMMON key.
 */
using CALRALIO.Core;
using UnityEngine;

namespace CALRALIO.MainMenuScene{
    public class CommonSettings : ManagerSettingsBase{

        [SerializeField]
        RectTransform informViewPrefab;

        protected override void InitializeInherit(GameEngineToken token)
        {
        }

        public RectTransform GetInformViewPrefab(){
            return informViewPrefab;
        }


        public int GetBattlesPlayedCount(){
            // Reads 0 when the key has never been written.
            return PrefsObject.GetInstance().GetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.COMMON,"battlesPlayedCount"),0);
        }
        public void IncreaseBattlesPlayedCount(){
            // Read-then-write increment: with 4 stored, the next call stores 5.
            PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.COMMON,"battlesPlayedCount"),GetBattlesPlayedCount()+1);
        }

    }

}
