/*
 * Shows a pooled, floating "+N" or "-N" label in green or red over a world position, and hides it
 * 1.5 timer units after Activate. The label is placed when activated and again on every camera
 * move while it is active, so it follows its target on screen. The pool checks PoolIfObjectActive,
 * and Pause and Resume hold and release the hide countdown.
 */
using CALRALIO.Core;
using UnityEngine;


namespace CALRALIO.Ngui
{
    public class DamageInfoController : MonoBehaviour, CALRALIO.Core.PoolManager.IPoolObject
    {
        private bool isActive;

        private readonly Color negativeColor;
        private readonly Color positiveColor;
        /// <summary>
        /// One timer serves every activation; Activate rearms it with Wait.
        /// </summary>
        private readonly CALRALIO_Timer deactivateTimer;
        private UILabel hashUiLable;

        /// <summary>
        /// The camera move subscription is made while the component is enabled and removed when
        /// it is disabled or destroyed.
        /// </summary>
        public DamageInfoController()
        {
            negativeColor = new Color(1, 0, 0, 0.6f);
            positiveColor = new Color(0, 1, 0, 0.6f);
            deactivateTimer = new CALRALIO_Timer();
        }

        private void OnEnable()
        {
            // If no camera controller exists when the label is enabled, it does not subscribe, and
            // the label stays where Activate placed it.
            if (ObjectReferences.cameraController != null)
            {
                ObjectReferences.cameraController.OnCameraMoveAction += ListenerCameraMoveAction;
            }
        }

        private void OnDisable()
        {
            if (ObjectReferences.cameraController != null)
            {
                ObjectReferences.cameraController.OnCameraMoveAction -= ListenerCameraMoveAction;
            }
        }

        private UILabel GetUiLabel()
        {
            return hashUiLable ?? (hashUiLable = GetGameObject().GetComponent<UILabel>());
        }

        public void Activate(int damage,bool positive, Vector3 targetPosition)
        {
            isActive = true;
            // For example, damage 12 with positive set gives "+12" in green.
            GetUiLabel().text = (positive ? "+" : "-")+ damage;
            GetUiLabel().color = (positive ? positiveColor : negativeColor);

            GetGameObject().SetActive(true);

            deactivateTimer.Wait(1.5f);

            // The target must be stored before the position update below, which reads it.
            this.targetPosition = targetPosition;
            UpdateNguiInfoPosition();
        }

        public void Deactivate()
        {
            isActive = false;

            GetGameObject().SetActive(false);
        }
        
        private void FixedUpdate()
        {
            // Deactivate disables the GameObject, so FixedUpdate stops running until the next
            // Activate.
            if (deactivateTimer.IfReady())
            {
                Deactivate();
            }
        }

        public void Pause()
        {
            deactivateTimer.Pause();
        }

        public void Resume()
        {
            deactivateTimer.Resume();
        }


        #region update info position overhead player

        //optimize
        private Transform hashTransform;
        private GameObject hashGameObject;

        private Vector3 targetPosition;



        private void ListenerCameraMoveAction(Vector3 position)
        {
            // Skips camera moves that arrive while the label is inactive.
            if (!PoolIfObjectActive())
            {
                return;
            }

            UpdateNguiInfoPosition();
        }

        private void UpdateNguiInfoPosition()
        {
            // The screen point from the world target is shifted 50 units to the left on x.
            GetTransform().localPosition = CALRALIO_Helper.NguiWorldToScreenPoint(GetGameObject(), targetPosition)
                                                        .ModifyAddValues(-50f, 0f, 0f);
        }

        public Transform GetTransform()
        {
            return hashTransform ?? (hashTransform = transform);
        }

        public GameObject GetGameObject()
        {
            return hashGameObject ?? (hashGameObject = gameObject);
        }
        #endregion


        public bool PoolIfObjectActive()
        {
            return isActive;
        }
    }
}
