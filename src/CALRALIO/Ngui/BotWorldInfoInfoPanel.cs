/*
 * Creates bot world-info widgets: each call instantiates the bot prefab from the common settings
 * under this panel's transform at the zero vector and returns the prefab's
 * NguiBotWorldInfoController.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
    public class BotWorldInfoInfoPanel : Panel
    {

        protected override void InitializeInherit()
        {

        }

        public NguiBotWorldInfoController CreateNguiBotWorldInfoController()
        {
            return CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetBotNguiWorldInfoPrefab(), GetTransform(), new Vector3()).GetComponent<NguiBotWorldInfoController>();
        }
    }
}
