/*
 * Interface canvas whose lifecycle hooks are empty. It serves the CameraScreenFader that
 * ModuleSelectTeam fades together with the engine's faders.
 */
using CALRALIO.Core;
using UnityEngine;

namespace CALRALIO.MainScene
{
	public class CanvasInterface : CanvasBase
	{
		#region Properties
		/// <summary>
		/// This can be set in the inspector; if left empty, GetCameraScreenFader fills it from the
		/// same GameObject on its first call.
		/// </summary>
		[SerializeField]
		CameraScreenFader hashCameraScreenFader;
		#endregion

		#region Override
		protected override void InitializeInherit (GameEngineToken token)
		{

		} 

		protected override void DestroyInherit (GameEngineToken token)
		{

		}

		protected override void EnableInherit (GameEngineToken token)
		{

		}

		protected override void DisableInherit (GameEngineToken token)
		{

		}
		#endregion

		#region Methods
		public CameraScreenFader GetCameraScreenFader ()
		{
			if (hashCameraScreenFader == null) {
				hashCameraScreenFader = GetComponent<CameraScreenFader> ();
			}
			return hashCameraScreenFader;
		}
		#endregion
	}
}
