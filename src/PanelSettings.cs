/*
 * Slides a settings panel in to y -341 and out to y 241 using MoveTo3D, at a speed taken from
 * CommonSettings. It also lets the player toggle music and sound, colouring each icon green when
 * that option is on and white when it is off. Apply and cancel clicks are passed on to
 * OnApplyButtonClick and OnCancelButtonClick.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;
using CALRALIO.Ngui;

public class PanelSettings : Panel {
    public System.Action OnApplyButtonClick;
    public System.Action OnCancelButtonClick;

    [SerializeField]
    private UIButton applyButton;
    [SerializeField]
    private UIButton cancelButton;

    [SerializeField]
    [Header("Sounds")]
    private UIButton soundsButton;
    [SerializeField]
    private UISprite buttonSoundsIcon;
    [SerializeField]
    private UIButton musicButton;
    [SerializeField]
    private UISprite buttonMusicIcon;

    private MoveTo3D hashMoveTo3D;
    private bool isActive;
    /// <summary>
    /// Copied from CommonSettings.moveSpeedBattleScenePanelSettings when the component is
    /// constructed.
    /// </summary>
    private float moveSpeed = CommonSettings.moveSpeedBattleScenePanelSettings;

    #region GET / SET

		public float GetMoveSpeed() {
			return moveSpeed;
		}

		/// <summary>
		/// Caches the mover on first use, reusing a MoveTo3D already on the object or adding a new
		/// one.
		/// </summary>
		public MoveTo3D GetMoveTo3D() {
			return hashMoveTo3D ??
				(hashMoveTo3D = gameObject.GetComponent<MoveTo3D>() ??
					(gameObject.AddComponent<MoveTo3D>()));
		}

		#endregion

		protected override void InitializeInherit() {
			applyButton.onClick.Add (new EventDelegate (ListenerApplyButtonClickEvent));
			cancelButton.onClick.Add (new EventDelegate (ListenerCancelButtonClickEvent));
			soundsButton.onClick.Add (new EventDelegate (ListenerButtonSoundsClickEvent));
			musicButton.onClick.Add (new EventDelegate (ListenerButtonMusiClickEvent));
		}

		public bool IfActivated() {
		    return isActive;
		}

		public void Activate() {
		    isActive = true;

			// Refreshes the icons before showing the panel, so they match settings that may have
			// been changed elsewhere.
			UpdateSoundButtons ();

			GetGameObject ().SetActive (true);
			GetMoveTo3D ().MoveToStart (new Vector3 (GetTransform ().localPosition.x, -341), GetMoveSpeed (), true, false);
		}

		/// <summary>
		/// isActive turns false at once, before the slide-out finishes. The GameObject is kept
		/// active so the movement stays visible.
		/// </summary>
		public void Deactivate() {
		    isActive = false;
			GetGameObject ().SetActive (true);
			GetMoveTo3D ().MoveToStart (new Vector3 (GetTransform ().localPosition.x, 241), GetMoveSpeed (), true, false);
		}

		/// <summary>
		/// Reads the current music and sound flags; it runs on Activate and after every toggle.
		/// </summary>
		public void UpdateSoundButtons(){
			ManagerMusicSettings managerMusicSettings = GameEngineBase.GetInstance ().GetSettings<ManagerMusicSettings>();
				
			buttonMusicIcon.color = managerMusicSettings.IfMusicEnabled () ? Color.green : Color.white;
			buttonSoundsIcon.color = managerMusicSettings.IfSoundsEnabled () ? Color.green : Color.white;
		}

		private void ListenerButtonMusiClickEvent() {
			// Toggles the setting first, then refreshes, so the icon shows the new state.
			GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().MusicChangeActive ();
			UpdateSoundButtons ();
		}

		private void ListenerButtonSoundsClickEvent() {
			GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().SoundsChangeActive ();
			UpdateSoundButtons ();
		}

		private void ListenerApplyButtonClickEvent()
		{
			if (OnApplyButtonClick != null)
				OnApplyButtonClick ();
		}

		private void ListenerCancelButtonClickEvent()
		{
			if (OnCancelButtonClick != null)
				OnCancelButtonClick ();
		}
}
