/*
 * Runs the team selection scene. On enable it poses five humanoids with AI off, slides two view
 * cameras in, clears the fade and shows the avatar set at currentSetIndex. The prev and next
 * buttons cycle that index and reskin the humanoids; a locked set shows the open panel in place of
 * the play and difficulty controls. Pressing play moves task to FADE_CAMERA_FOR_DEACTIVATE, and
 * the main camera's fade completion then moves it to DEACTIVATE. FixedUpdateInherit waits for both
 * cameras to pass x=1011 before it applies difficulty and raises OnSelectCompleted.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Bot;
using CALRALIO.Settings;
using CALRALIO.LauncherScene;
using CALRALIO.Achivments;

namespace CALRALIO.MainScene
{
	public class ModuleSelectTeam : ModuleBase
	{
		/// <summary>
		/// Raised from FixedUpdateInherit with the chosen avatar's id, not its index in the set
		/// list.
		/// </summary>
		public event Action<int> OnSelectCompleted;

		/// <summary>
		/// Steps of the exit sequence started by the play button; it stays NONE while the player is
		/// still choosing.
		/// </summary>
		enum Task
		{
			NONE,
			FADE_CAMERA_FOR_DEACTIVATE,
			DEACTIVATE
		}

		HumanoidManager humanoidManager;
		PanelSelectTeam panelSelectTeam;
		PanelOpenSet panelOpenSet;
		PanelDifficulty panelDifficulty;
		SettingsCommon settingsCommon;
		List<HumanoidController> humanoidControllerList;
		/// <summary>
		/// Index into the avatar sets, kept within 0 to GetSetsCount() - 1 by the prev and next
		/// listeners, which wrap at both ends.
		/// </summary>
		int currentSetIndex;
		Task task;

		protected override void EnableInherit (GameEngineToken token)
		{
			// State is reset on each enable, so a fresh humanoid list is filled below and
			// selection restarts at the first set.
			humanoidControllerList = new List<HumanoidController> ();
			currentSetIndex = 0;
			task = Task.NONE;

			humanoidManager = GameEngineBase.GetInstance ().GetManager<HumanoidManager> ();
			panelSelectTeam = GameEngineBase.GetInstance ().GetPanel<PanelSelectTeam> ();
			panelOpenSet = GameEngineBase.GetInstance ().GetPanel<PanelOpenSet> ();
			panelDifficulty = GameEngineBase.GetInstance ().GetPanel<PanelDifficulty> ();
			panelOpenSet.OnButtonBuyClick += ListenerPanelOpenSetButtonBuyClick;
			panelOpenSet.OnButtonOpenClick += ListenerPanelOpenSetButtonOpenClick;
			GameEngineBase.GetInstance ().OnInAppPurchaseCompletedAction += ListenerInAppPurchaseCompletedAction;

			if (ObjectReferences.commonSettings.IfFirstLaunch ()) {
				panelDifficulty.SetDifficult (PrefsKeys.Difficult.Easy);
				panelDifficulty.DisableButton (PrefsKeys.Difficult.Normal);
			}

			settingsCommon = GameEngineBase.GetInstance ().GetSettings<SettingsCommon> ();
			humanoidManager.Enable ();
			panelDifficulty.Enable ();

			settingsCommon.GetMainCamera ().gameObject.SetActive (true);
			settingsCommon.GetFrontViewCamera ().gameObject.SetActive (true);
			settingsCommon.GetBackViewCamera ().gameObject.SetActive (true);
			// Only the main camera's fader drives the exit sequence; the faders reached through
			// CamerasFadeAction are not listened to.
			settingsCommon.GetMainCamera ().GetComponent<CameraScreenFader> ().OnCameraFadeActivateCompleted += ListenerCameraFadeActivateCompleted;

			#region Humanoids
			HumanoidController controller;

			// Each humanoid is placed near x=1000 at a fixed yaw with its AI off, so it holds its
			// pose. The player and general also carry their UI canvases on their "sticky:Hips"
			// bone.
			controller = humanoidManager.CreatePlayer ();
			controller.Activate (new Vector3 (1000f, 0f, 7.766395f));
			controller.GetTransform ().rotation = Quaternion.Euler (0f, 180f, 0f);
			controller.DeactivateHumanoidAi ();
			humanoidControllerList.Add (controller);
			settingsCommon.GetCanvasPlayer ().SetParent (controller.GetTransform ().FindChildByName ("sticky:Hips"));

			controller = humanoidManager.CreateGeneral ();
			controller.Activate (new Vector3 (999.2556f, 0f, 8.721125f));
			controller.GetTransform ().rotation = Quaternion.Euler (0f, 180f, 0f);
			controller.DeactivateHumanoidAi ();
			humanoidControllerList.Add (controller);
			settingsCommon.GetCanvasGeneral ().SetParent (controller.GetTransform ().FindChildByName ("sticky:Hips"));

			controller = humanoidManager.CreateSolder ();
			controller.Activate (new Vector3 (1001f, 0f, 9.86f));
			controller.GetTransform ().rotation = Quaternion.Euler (0f, 180f, 0f);
			controller.DeactivateHumanoidAi ();
			humanoidControllerList.Add (controller);

			// The cast below requires CreateRobotSupport to return a RobotSupportController, and
			// the RobotController cast further down has the same need; any other type throws
			// InvalidCastException.
			controller = humanoidManager.CreateRobotSupport ();
			controller.Activate (new Vector3 (998.298f, 0f, 8.651898f));
			controller.GetTransform ().rotation = Quaternion.Euler (0f, 130.3f, 0f);
			((RobotSupportController)controller).GetMainModel ().localRotation = Quaternion.Euler (0f, 0f, 0f);
			controller.DeactivateHumanoidAi ();
			humanoidControllerList.Add (controller);

			controller = humanoidManager.CreateRobot ();
			controller.Activate (new Vector3 (1001.877f, 0f, 8.565f));
			((RobotController)controller).DeactivateEnginRotation (Quaternion.Euler (-61, 0, 0));
			controller.GetTransform ().rotation = Quaternion.Euler (0f, -118f, 0f);
			controller.DeactivateHumanoidAi ();
			humanoidControllerList.Add (controller);
			#endregion

			// Both view cameras start at x=1012 and glide to x=1000 while keeping their depth:
			// 5.75 for the front camera and 11.18 for the back one.
			settingsCommon.GetFrontViewCamera ().GetTransform ().localPosition = new Vector3 (1012f, 4.48f, 5.75f);
			settingsCommon.GetBackViewCamera ().GetTransform ().localPosition = new Vector3 (1012f, 4.48f, 11.18f);
			settingsCommon.GetFrontViewCamera ().MoveToStart (new Vector3 (1000, 4.48f, 5.75f), 1, false, true);
			settingsCommon.GetFrontViewCamera ().DisableStrictMode ();
			settingsCommon.GetBackViewCamera ().MoveToStart (new Vector3 (1000, 4.48f, 11.18f), 1, false, true);
			settingsCommon.GetBackViewCamera ().DisableStrictMode ();
			panelSelectTeam.OnPrevButtonClickEvent += ListenerSelectTeamPrevButtonClickEvent;
			panelSelectTeam.OnNextButtonClickEvent += ListenerSelectTeamNextButtonClickEvent;
			panelSelectTeam.OnPlayButtonClickEvent += ListenerSelectTeamPlayButtonClickEvent;
			panelSelectTeam.Enable ();

			// Passing false clears the fade on every fader to reveal the scene;
			// UpdateHumanoidMaterials then shows set 0.
			CamerasFadeAction (false);
			UpdateHumanoidMaterials ();
		}

		protected override void DisableInherit (GameEngineToken token)
		{
			GameEngineBase.GetInstance ().OnInAppPurchaseCompletedAction -= ListenerInAppPurchaseCompletedAction;
			settingsCommon.GetMainCamera ().GetComponent<CameraScreenFader> ().OnCameraFadeActivateCompleted -= ListenerCameraFadeActivateCompleted;
			settingsCommon.GetMainCamera ().gameObject.SetActive (false);
			// Camera glides are stopped before their objects are deactivated, and the humanoids
			// and all three panels are disabled along with them.
			settingsCommon.GetFrontViewCamera ().MoveToStop ();
			settingsCommon.GetFrontViewCamera ().gameObject.SetActive (false);
			settingsCommon.GetBackViewCamera ().MoveToStop ();
			settingsCommon.GetBackViewCamera ().gameObject.SetActive (false);
			humanoidManager.Disable ();
			panelOpenSet.Disable ();
			panelDifficulty.Disable ();
			panelSelectTeam.Disable ();
		}

		protected override void UpdateInherit (GameEngineToken token)
		{

		}

		protected override void FixedUpdateInherit (GameEngineToken token)
		{
			// Example: after play the cameras glide from x=1000 toward 1012.5, so this check
			// passes once both exceed 1011, before they reach the target. Nothing here resets
			// task, so the check repeats on each fixed step until the module is disabled.
			if (task == Task.DEACTIVATE) {
				if (settingsCommon.GetBackViewCamera ().GetTransform ().localPosition.x > 1011f)
					if (settingsCommon.GetFrontViewCamera ().GetTransform ().localPosition.x > 1011f) {
						
						ObjectReferences.difficultSettings.SetDifficultySettings (panelDifficulty.GetDifficult ());
						if (OnSelectCompleted != null) {
							OnSelectCompleted.Invoke (ObjectReferences.avatarsSettings.GetAvatarByIndex (currentSetIndex).id);
						}
					}
			}
		}

		protected override void SaveInherit (GameEngineToken token)
		{

		}

		/// <summary>
		/// true fades toward 0.99 and false clears the fade. Either way, each fader the engine
		/// holds is changed, and so is the interface canvas's fader.
		/// </summary>
		void CamerasFadeAction (bool activateOrDeactivate)
		{
			foreach (var item in ((GameEngine)GameEngineBase.GetInstance()).GetCameraScreenFaders()) {
				if (activateOrDeactivate) {
					item.ActivateSceneFade (0.99f, 1);
				} else {
					item.DeactivateSceneFade (1);
				}
			}

			CanvasInterface canvasInterface = GameEngineBase.GetInstance ().GetCanvas<CanvasInterface> ();
			if (activateOrDeactivate) {
				canvasInterface.GetCameraScreenFader ().ActivateSceneFade (0.99f, 1);
			} else {
				canvasInterface.GetCameraScreenFader ().DeactivateSceneFade (1); 
			}
		}

		#region Listeners
		/// <summary>
		/// The purchase type is not checked: any completed purchase unlocks avatars 6 and 7 and
		/// brings back the play and difficulty controls.
		/// </summary>
		void ListenerInAppPurchaseCompletedAction (MainMenuScene.InAppViewController.InAppTypes inAppTypes)
		{
			panelOpenSet.Disable ();
			panelDifficulty.Enable ();
			panelSelectTeam.EnaablePlayButton ();
			ObjectReferences.avatarsSettings.GetAvatarById (6).Enable ();
			ObjectReferences.avatarsSettings.GetAvatarById (7).Enable ();
		}

		void ListenerPanelOpenSetButtonBuyClick ()
		{
			// This only starts the store flow; the unlock itself arrives later through
			// ListenerInAppPurchaseCompletedAction.
			GameEngineBase.GetInstance ().GetModule<LauncherScene.ModuleInApp>().Activate (MainMenuScene.InAppViewController.InAppTypes.
				tournament_settings);
		}

		void ListenerPanelOpenSetButtonOpenClick ()
		{
			// Opening costs 20 points and applies only to avatars 6 and 7 while their set is still
			// closed; with fewer points or any other avatar nothing changes. Example: 25 points on
			// closed set 6 leaves 5 points, enables the avatar and shows the tournament settings
			// achievement.
			if (PointsObject.GetInstance ().GetPoints () >= 20) {
				bool opened = false;
				AvatarsSettings.Avatar avatar = ObjectReferences.avatarsSettings.GetAvatarByIndex (currentSetIndex);
				if (avatar.id == 6) {
					if (!ObjectReferences.openableSettings.IfOpenedTournamentSetting (OpenableSettings.TournamentSettings.AvatarSet6)) {
						ObjectReferences.openableSettings.OpenTournamentSetting (OpenableSettings.TournamentSettings.AvatarSet6);
						avatar.Enable ();
						opened = true;
					}
				} else if (avatar.id == 7 && !ObjectReferences.openableSettings.IfOpenedTournamentSetting (OpenableSettings.TournamentSettings.AvatarSet7)) {
					ObjectReferences.openableSettings.OpenTournamentSetting (OpenableSettings.TournamentSettings.AvatarSet7);
					avatar.Enable ();
					opened = true;
				}
				if (opened) {
					PointsObject.GetInstance ().ReducePoints (20);
					panelOpenSet.Disable ();
					panelDifficulty.Enable ();
					panelSelectTeam.EnaablePlayButton ();
					GameEngineBase.GetInstance ().GetModule<LauncherScene.ModuleAchievements>().CreateAchievementsView (). 
						Activate (new List<AchievementsSettings.Achievement> (){ ObjectReferences.achievementsSettings.GetAchivment 
						(AchievementsSettings.AchievementType.S_TurnamentSettings) }, true);
				}
			}
		}

		void ListenerCameraFadeActivateCompleted (CameraScreenFader script)
		{
			// Completions in any other state are ignored, so only the fade started by the play
			// button moves the sequence forward.
			if (task == Task.FADE_CAMERA_FOR_DEACTIVATE) {
				task = Task.DEACTIVATE;
			}
		}

		void ListenerSelectTeamPrevButtonClickEvent ()
		{
			currentSetIndex--;
			// Example with 4 sets: stepping back from 0 wraps to 3.
			if (currentSetIndex < 0)
				currentSetIndex = ObjectReferences.avatarsSettings.GetSetsCount () - 1;
			UpdateHumanoidMaterials ();
		}

		void ListenerSelectTeamNextButtonClickEvent ()
		{
			currentSetIndex++;
			// Example with 4 sets: stepping forward from 3 wraps to 0.
			if (currentSetIndex >= ObjectReferences.avatarsSettings.GetSetsCount ())
				currentSetIndex = 0;
			UpdateHumanoidMaterials ();
		}

		void UpdateHumanoidMaterials ()
		{
			AvatarsSettings.Avatar avatar = ObjectReferences.avatarsSettings.GetAvatarByIndex (currentSetIndex);
			settingsCommon.GetCanvasPlayerAvatar ().sprite = avatar.forBattle;

			// A locked set hides play and difficulty and offers the open panel in their place.
			if (avatar.IfEnable ()) {
				panelSelectTeam.EnaablePlayButton ();
				panelOpenSet.Disable ();
				panelDifficulty.Enable ();
			} else {
				panelSelectTeam.DisablePlayButton ();
				panelOpenSet.Enable ();
				panelDifficulty.Disable ();
			}

			// Each humanoid gets the material for its own object type and the avatar id, so all
			// five switch to the chosen set together.
			foreach (var item in humanoidControllerList) {
				item.SetMaterial (humanoidManager.GetMaterial (item.GetGameObjectType (), avatar.id));
			}
		}

		void ListenerSelectTeamPlayButtonClickEvent ()
		{
			// The choice is saved as the main team only when this scene was not reached from a
			// quick match.
			if (!SceneLoaderObject.GetInstance ().loadTurnamentSceneFromQuickMatch)
				ObjectReferences.avatarsSettings.SaveMainTeamSetId (ObjectReferences.avatarsSettings.GetAvatarByIndex (currentSetIndex).id, true);
			
			panelSelectTeam.Disable ();
			// task is set before the fade starts so that the completion listener, which checks for
			// this state, counts that fade.
			task = Task.FADE_CAMERA_FOR_DEACTIVATE;
			CamerasFadeAction (true);
			panelOpenSet.Disable ();
			panelDifficulty.Disable ();
			// The cameras now glide past x=1011 toward 1012.5, and FixedUpdateInherit waits on
			// that threshold to finish.
			settingsCommon.GetFrontViewCamera ().MoveToStart (new Vector3 (1012.5f, 4.48f, 5.75f), 20, false, false);
			settingsCommon.GetFrontViewCamera ().DisableStrictMode ();
			settingsCommon.GetBackViewCamera ().MoveToStart (new Vector3 (1012.5f, 4.48f, 11.18f), 20, false, false);
			settingsCommon.GetBackViewCamera ().DisableStrictMode ();
		}
		#endregion
	}
}
