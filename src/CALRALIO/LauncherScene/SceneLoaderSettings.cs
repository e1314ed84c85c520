/*
 * Supplies the loader panel prefab that the scene loading module instantiates under the interface
 * canvas; it needs no initialization of its own.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.LauncherScene{

    public class SceneLoaderSettings : ManagerSettingsBase{

        [SerializeField]
        RectTransform panelSceneLoaderPrefab;

        protected override void InitializeInherit(GameEngineToken token)
        {
        }

        public RectTransform GetPanelSceneLoaderPrefab(){
            return panelSceneLoaderPrefab;
        }

    }

}
