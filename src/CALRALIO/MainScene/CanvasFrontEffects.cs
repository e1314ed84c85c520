/*
 * Front-effects canvas whose lifecycle hooks are empty; its one job is to hand out the
 * CameraScreenFader on its own GameObject.
 */
using CALRALIO.Core;
using UnityEngine;

namespace CALRALIO.MainScene
{
	public class CanvasFrontEffects : CanvasBase
	{
		#region Properties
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
			// The fader is found with GetComponent on the first call and then cached. If none is
			// attached, the lookup runs again on each later call and returns null.
			if (hashCameraScreenFader == null) {
				hashCameraScreenFader = GetComponent<CameraScreenFader> ();
			}
			return hashCameraScreenFader;
		}
		#endregion
	}
}
