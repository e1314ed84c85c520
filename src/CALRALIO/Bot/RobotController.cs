using UnityEngine;

namespace CALRALIO.Bot {
	/// <summary>
	/// The robot fighter: a bot whose engine part keeps turning while it lives. On display (team
	/// selection) the engine is stopped and held at a fixed rotation.
	/// </summary>
	public class RobotController : BotController {

		//resources

		public Transform engine;

		/// <summary>
		/// Degrees per second around each local axis.
		/// </summary>
		public Vector3 enginRotationSpeed = new Vector3 (0, 0, 360);

		private bool isEnginRotationActive;

		protected override void ActivateInherit (Vector3 position) {

			base.ActivateInherit (position);

			isEnginRotationActive = true;
		}

		protected override void UpdateInherit () {

			base.UpdateInherit ();

			if (isEnginRotationActive && engine != null && !IfDead ()) {

				engine.localRotation = engine.localRotation * Quaternion.Euler (enginRotationSpeed * Time.deltaTime);
			}
		}

		/// <summary>
		/// Stops the engine and sets it to the given local rotation until the next activation.
		/// </summary>
		public void DeactivateEnginRotation (Quaternion rotation) {

			isEnginRotationActive = false;

			if (engine != null) {
				engine.localRotation = rotation;
			}
		}
	}
}
