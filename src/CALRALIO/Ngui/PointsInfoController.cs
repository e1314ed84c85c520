/*
 * A pooled floating label shows a number in a team colour over a world position, then hides itself
 * after a fixed wait. Activate fills the label, shows the object, starts the timer and places the
 * label. While it is active, each camera move recomputes the screen position from the stored
 * target, and FixedUpdate hides it once the timer is ready. Pause and Resume only freeze the
 * timer.
 */
using UnityEngine;
using CALRALIO.Core;
using PoolManager = CALRALIO.Core.PoolManager;

namespace CALRALIO.Ngui
{
	public class PointsInfoController : MonoBehaviour , PoolManager.IPoolObject
	{

		private bool isActive;
		/// <summary>
		/// Created once and reused, since each Activate restarts it with Wait.
		/// </summary>
		private readonly CALRALIO_Timer deactivateTimer;

		private Vector3 targetPosition;

		private UILabel hashUiLable;
		private Transform hashTransform;
		private GameObject hashGameObject;

		/// <summary>
		/// The camera move subscription is made while the component is enabled and removed
		/// when it is disabled or destroyed.
		/// </summary>
		public PointsInfoController()
		{
			deactivateTimer = new CALRALIO_Timer();
		}

		void OnEnable()
		{
			// The subscription is made only when a camera controller is set; an object enabled
			// before then does not follow camera moves until it is enabled again.
			if (ObjectReferences.cameraController != null) {
				ObjectReferences.cameraController.OnCameraMoveAction += ListenerCameraMoveAction;
			}
		}

		void OnDisable()
		{
			if (ObjectReferences.cameraController != null) {
				ObjectReferences.cameraController.OnCameraMoveAction -= ListenerCameraMoveAction;
			}
		}

		private UILabel GetUiLabel()
		{
			if (hashUiLable == null)
			{
				hashUiLable = GetGameObject().GetComponentInChildren<UILabel>();
			}
			return hashUiLable;
		}

		public void Activate(int damage, bool positive, Vector3 targetPosition, Color teamColor)
		{
			isActive = true;
			GetUiLabel().text = damage.ToString();
			GetUiLabel().gradientTop = teamColor;
			GetGameObject().SetActive(true);
			// The label hides 1.5 timer units after activation, counted by FixedUpdate.
			deactivateTimer.Wait(1.5f);

			this.targetPosition = targetPosition;
			UpdateNguiInfoPosition();
		}

		public void Deactivate()
		{
			isActive = false;
			GetGameObject().SetActive(false);
		}
		void FixedUpdate(){
			if (deactivateTimer.IfReady()) {
				Deactivate();
			}
		}
		public void Pause() {
			deactivateTimer.Pause();
		}

		public void Resume() {
			deactivateTimer.Resume();
		}

		void ListenerCameraMoveAction (Vector3 position)
		{
			// Skips repositioning once Deactivate has cleared isActive.
			if (!PoolIfObjectActive()) {
				return;
			}
			UpdateNguiInfoPosition();
		}

		void UpdateNguiInfoPosition ()
		{
			// The label is placed 50 units left of the target's NGUI screen point.
			GetTransform().localPosition = CALRALIO_Helper.NguiWorldToScreenPoint(GetGameObject(), targetPosition).ModifyAddValues(x: -50);
		}

		#region SET/GET/IF

		public Transform GetTransform() {
			if (hashTransform == null) {
				hashTransform = transform;
			}
			return hashTransform;
		}

		public GameObject GetGameObject() {
			if (hashGameObject == null) {
				hashGameObject = gameObject;
			}
			return hashGameObject;
		}

		public bool PoolIfObjectActive()
		{
			return isActive;
		}

		#endregion
	}

}
