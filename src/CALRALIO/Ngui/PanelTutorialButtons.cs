using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
    /// <summary>
    /// Shows or hides the tutorial buttons panel, passes back-button clicks to OnBackButtonClick,
    /// and can ask the back button to draw attention.
    /// </summary>
    public class PanelTutorialButtons : Panel {
		public System.Action OnBackButtonClick;

        public ButtonNguiScaleController backButton;

		protected override void InitializeInherit() {
			// If OnBackButtonClick is null when a click arrives, the click does nothing.
			backButton.OnClickAction += ListenerBackButtonClick;
        }
		
		private void ListenerBackButtonClick(ButtonNguiScaleController script)
		{
			if (OnBackButtonClick != null)
				OnBackButtonClick ();
		}

        public void Activate(NguiSpellInfoController spell) {
			GetGameObject ().SetActive (true);
        }

        public void Deactivate() {
			GetGameObject ().SetActive (false);
        }

		public void BackButtonAttractAttention()
		{
			backButton.AttractAttention ();
		}
    }
}
