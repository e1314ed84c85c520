/*
 * Displays an integer timer value as label text and can hide the whole panel; no code here shows
 * the panel again.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
    public class PanelGameTimer : Panel
    {
        public UILabel timerLable;

        protected override void InitializeInherit()
        {

        }

        public void SetValue(int value)
        {
            timerLable.text = value.ToString();
        }

        public void Deactivate()
        {
            GetGameObject().SetActive(false);
        }
    }
}
