/*
 * Battle settings page that passes difficulty through to its PanelDifficulty and handles the
 * music, sounds and restore-purchases buttons. Button listeners are wired in Awake. Each music or
 * sound toggle asks ManagerMusic to flip the setting, then recolors both icons from
 * ManagerMusicSettings so the two stay in step.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;
using CALRALIO.MainScene;

namespace CALRALIO.PanelBattleSettings
{
	public class CommonPage1 : MonoBehaviour 
	{
		#region Properties
		[SerializeField]
		PanelDifficulty panelDifficulty;

		[SerializeField]
		ButtonScaleController buttonMusic;

		[SerializeField]
		Image buttonMusicIcon;

		[SerializeField]
		ButtonScaleController buttonSounds;

		[SerializeField]
		Image buttonSoundsIcon;

		[SerializeField]
		[Header("purchases")]
		ButtonScaleController buttonRestorePurchases;
		#endregion

		#region Mono
		void Awake ()
		{
			// Listeners are added once in Awake and never removed, so they last as long as this
			// component.
			buttonRestorePurchases.OnClickEvent += ListenerRestorePurchasesClickEvent;
			buttonMusic.OnClickEvent += ListenerButtonMusiClickEvent;
			buttonSounds.OnClickEvent += ListenerButtonSoundsClickEvent;
		}
		#endregion

		#region Methods
		public PrefsKeys.Difficult GetDifficult ()
		{
			return panelDifficulty.GetDifficult ();
		}

		public void SetDifficult(PrefsKeys.Difficult difficult)
		{
			panelDifficulty.SetDifficult (difficult);
		}

		/// <summary>
		/// Green marks an enabled channel and white a disabled one; call this after any change made
		/// elsewhere so the icons match.
		/// </summary>
		public void UpdateSoundButtons ()
		{
			ManagerMusicSettings managerMusicSettings = GameEngineBase.GetInstance ().GetSettings<ManagerMusicSettings> ();
			buttonMusicIcon.color = managerMusicSettings.IfMusicEnabled () ? Color.green : Color.white;
			buttonSoundsIcon.color = managerMusicSettings.IfSoundsEnabled () ? Color.green : Color.white;
		}
		#endregion

		#region Listeners
		void ListenerButtonMusiClickEvent ()
		{
			GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().MusicChangeActive ();
			UpdateSoundButtons ();
		}

		void ListenerButtonSoundsClickEvent ()
		{
			GameEngineBase.GetInstance ().GetManager<ManagerMusic> ().SoundsChangeActive ();
			UpdateSoundButtons ();
		}

		void ListenerRestorePurchasesClickEvent ()
		{
			// The billing object is found with FindObjectOfType on every click rather than kept in
			// a field.
			GooglePlayInAppBilling googlePlayInAppBilling = FindObjectOfType<GooglePlayInAppBilling> ();
			googlePlayInAppBilling.RestorePurchases ();
		}
		#endregion
	}
}
