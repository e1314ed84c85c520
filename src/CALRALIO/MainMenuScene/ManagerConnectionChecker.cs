/*
 * Asks an Android plugin class to check the internet connection. It does so only when the player
 * has bought neither the no-ads-and-no-internet nor the infinity product and has played at least 2
 * battles. EnableInherit resets the state and caches the two settings objects that CheckConnection
 * reads, so it must run before any check. While isChecked is false, a check counts as in progress
 * and further calls return early.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;

namespace CALRALIO.MainMenuScene {
	
	public class ManagerConnectionChecker : ManagerBase {


		private CALRALIO_Timer checkDelayTimer = new CALRALIO_Timer();

		private bool isConnectionExists;
		private bool isChecked;
		private int errorCode;
		private bool isCheckConnectionWithGameDisableMode;

		private CommonSettings commonSettings;
		private ModuleInAppSettings moduleInAppSettings;
		private InformView informView;


		public ManagerConnectionChecker() {}


		protected override void EnableInherit() {
			isConnectionExists = true;
			isChecked = true;
            isCheckConnectionWithGameDisableMode = false;
			errorCode = 0;
			informView = null;

			commonSettings = GameEngineBase.GetInstance().GetSettings<CommonSettings>();
			moduleInAppSettings = GameEngineBase.GetInstance().GetSettings<ModuleInAppSettings>();
		}

		protected override void DisableInherit() {} 

		protected override void UpdateInherit(GameEngineToken token) {}


		protected override void FixedUpdateInherit(GameEngineToken token) {
		}


		#region Public interface


        public void CheckConnectionWithGameDisableMode() {
            this.isCheckConnectionWithGameDisableMode = true;
            CheckConnection();
        }


		public void CheckConnection() {
			// Example: with 1 battle played the count is below 2, so the call returns without
			// contacting the plugin.
			if (!isChecked ||
				moduleInAppSettings.IfBoughtInApp(InAppViewController.InAppTypes.no_ads_and_no_internet) ||
				moduleInAppSettings.IfBoughtInApp(InAppViewController.InAppTypes.infinity) ||
                this.commonSettings.GetBattlesPlayedCount() < 2
			) {
				return;
			}
			this.isChecked = false;
            // The current Unity activity is read from the UnityPlayer class. It is passed to the
            // plugin's static checkConnection method with false as the second argument.
            AndroidJavaObject activity = null;
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {      
                activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            using (AndroidJavaClass internetConnectionCheck = new AndroidJavaClass("com.calralio.internetConnectionCheckLibrary.InternetConnectionCheck")) {
                internetConnectionCheck.CallStatic(
                    "checkConnection",
                    activity,
                    false
                );
            }
		}


		public bool IfConnectionExists() {
			return isConnectionExists;
		}

		public bool IfChecked() {
            return this.isChecked;
        }

        public int GetErrorCode() {
			return errorCode;
		}

		#endregion Public interface


		#region Listeners (Events)
		
		/// <summary>
		/// Retries the check and disables the apply button of the given view.
		/// </summary>
		private void ListenerInformViewClickAction(InformView informView) {
			CheckConnection();
			informView.DisableButtonApply();
		}

		#endregion Listeners (Events)
		

	}
}
