/*
 * Runs a "next" button: Activate shows the panel, slides the button to (0, 100) and starts its
 * attention animation. Deactivate slides it to (0, -100) and stops the animation. Clicks are
 * passed to OnNextButtonClick.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;

namespace CALRALIO.Ngui
{
    public class PanelRewardsClose : Panel {
	    public System.Action OnNextButtonClick;
	
	    [SerializeField]
	    private ButtonNguiScaleController nextButton;
	    private MoveTo3D nextButtonMoveTo3D;

		protected override void InitializeInherit ()
		{
			nextButton.OnClickAction += ListenerNextButtonClick;
			// Reuses a MoveTo3D already on the button or adds one, so Activate and Deactivate have
			// a mover to use.
			nextButtonMoveTo3D = nextButton.GetComponent<MoveTo3D>();
			if (nextButtonMoveTo3D == null)
				nextButtonMoveTo3D = nextButton.gameObject.AddComponent<MoveTo3D>();
        }

		public void Activate()
		{
			GetGameObject ().SetActive (true);
			nextButtonMoveTo3D.MoveToStart (new Vector3 (0, 100), 400);
			nextButton.AttractAttentionAnimationStart (5);
		}

		public void Deactivate()
		{
			// The panel's GameObject stays active here; only the button moves and its animation
			// stops.
			nextButtonMoveTo3D.MoveToStart (new Vector3 (0, -100), 400);
			nextButton.AttractAttentionAnimationStop ();
		}
		
		private void ListenerNextButtonClick(ButtonNguiScaleController script)
		{
			if (OnNextButtonClick != null)
				OnNextButtonClick ();
		}
    }
}
