/*
 * Holds references set in the inspector and exposes each through a getter. These are the main
 * camera, the front and back view cameras moved by MoveTo3D, and prefabs and canvases for move-to
 * points and team selection. Initialization does nothing, so each field stays exactly as set in
 * the scene.
 */
using CALRALIO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace CALRALIO.MainScene
{
	public class SettingsCommon : ManagerSettingsBase 
	{
		#region Common
		[SerializeField]
		Transform mainCamera;

		/// <summary>
		/// ModuleSelectTeam moves this camera and the back view camera, and reads their x positions
		/// to tell when the exit glide has gone far enough.
		/// </summary>
		[SerializeField]
		MoveTo3D frontViewCamera;
		#endregion

		#region Back view camera
		[SerializeField]
		MoveTo3D backViewCamera;
		#endregion

		#region MoveToPoint
		[SerializeField]
		Transform moveToPointPrefab;

		[SerializeField]
		Transform moveToPointBridge;

		[SerializeField]
		Transform moveToPointLablePrefab;
		#endregion

		#region SelectTeam
		[SerializeField]
		Transform avatarPrefab;

		[SerializeField]
		Transform avatarStatisticsPrefab;

		[SerializeField]
		Transform cardPrefab;

		[SerializeField]
		Transform progressbarPrefab;

		/// <summary>
		/// ModuleSelectTeam reparents the general's and player's canvases onto those humanoids'
		/// hips bones.
		/// </summary>
		[SerializeField]
		[Header("Select TEam Module")]
		RectTransform canvasGeneral;

		[SerializeField]
		RectTransform canvasPlayer;

		/// <summary>
		/// Its sprite is replaced with the current avatar's battle image whenever the selected set
		/// changes.
		/// </summary>
		[SerializeField]
		Image canvasPlayerAvatar;
		#endregion

		#region Override
		protected override void InitializeInherit (GameEngineToken token)
		{

		}
		#endregion

		#region Method
		/// <summary>
		/// Returned as a Transform, so callers use its GameObject to toggle it and GetComponent to
		/// reach its fader.
		/// </summary>
		public Transform GetMainCamera ()
		{
			return mainCamera;
		}

		public MoveTo3D GetFrontViewCamera ()
		{
			return frontViewCamera;
		}

		public MoveTo3D GetBackViewCamera ()
		{
			return backViewCamera;
		}

		public Transform GetMoveToPointBridgePrefab ()
		{
			return moveToPointBridge;
		}

		public Transform GetMoveToPointPrefab ()
		{
			return moveToPointPrefab;
		}

		public Transform GetMoveToPointLablePrefab ()
		{
			return moveToPointLablePrefab;
		}

		public Transform GetAvatarPrefab ()
		{
			return avatarPrefab;
		}

		public Transform GetAvatarStatisticsPrefab ()
		{
			return avatarStatisticsPrefab;
		}

		public Transform GetCardPrefab ()
		{
			return cardPrefab;
		}

		public Transform GetProgressbarPrefab ()
		{
			return progressbarPrefab;
		}

		public RectTransform GetCanvasGeneral ()
		{
			return canvasGeneral;
		}

		public RectTransform GetCanvasPlayer ()
		{
			return canvasPlayer;
		}

		public Image GetCanvasPlayerAvatar ()
		{
			return canvasPlayerAvatar;
		}
		#endregion
	}
}
