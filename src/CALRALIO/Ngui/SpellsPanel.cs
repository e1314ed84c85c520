/*
 * Builds spell info controllers under this panel and routes their clicks. Each controller is
 * instantiated from the common settings prefab at the given position. Its x is then taken from the
 * "CreateSpellPosition" entry of the bottom-right anchor, and it is subscribed to this panel's two
 * listeners. FAQ clicks are passed on to OnSpellFaqClick, while plain clicks only raise the points
 * alarm when the controller's IfEnable check is false.
 */
using System;
using UnityEngine;

namespace CALRALIO.Ngui
{
    public class SpellsPanel : Panel
    {
        public Action<NguiSpellInfoController> OnSpellFaqClick;
        public BuyProvementPopup buyProvementPopup;

        protected override void InitializeInherit()
        {
            buyProvementPopup.Initialize();
        }

        public NguiSpellInfoController CreateNguiSpellInfoController(Vector3 position)
        {
            var instance = Core.CALRALIO_Helper.Instantiate(Core.ObjectReferences.commonSettings.GetSpellNguiInfoPrefab(), GetTransform(), position);

            instance.position = instance.position.ModifyReplaceValues(x: Core.ObjectReferences.bottomRightAnchor.GetPanelPositionsHolder().GetPosition("CreateSpellPosition").x);

            var instanceController = instance.GetComponent<NguiSpellInfoController>();
            instanceController.OnFaqClickAction += ListenerSpellFaqClickAction;
            instanceController.OnClickAction += ListenerSpellClickAction;

            return instanceController;
        }

        public void ListenerSpellFaqClickAction(NguiSpellInfoController script)
        {
            // The delegate is null when nothing has subscribed, so this check avoids a
            // NullReferenceException.
            if (OnSpellFaqClick != null)
            {
                OnSpellFaqClick(script);
            }
        }

        public void ListenerSpellClickAction(NguiSpellInfoController script)
        {
            if (!script.IfEnable())
            {
                Core.ObjectReferences.bottomRightAnchor.GetPanelTeam1SingsCount().PointsAlarm();
            }
        }
    }
}
