/*
 * Shows the main timer text and turns the panel on and off. Activate also sets whether the extra
 * info label is shown, and Deactivate leaves that label as it was.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
    public class MainTimerPanel : Panel
    {
        public UILabel timerLable;
        public UILabel ExtraInfoLabel;

        protected override void InitializeInherit()
        {

        }

        public void SetTimerLable(string value)
        {
            timerLable.text = value;
        }

        public void Activate(bool isExtraInfoLabel)
        {
            GetGameObject().SetActive(true);
            ExtraInfoLabel.gameObject.SetActive(isExtraInfoLabel);
        }

        public void Deactivate()
        {
            GetGameObject().SetActive(false);
        }
    }
}
