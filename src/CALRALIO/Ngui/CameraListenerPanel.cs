/*
 * Wraps a ListenerButton for the camera view. Initialize hands the button the NGUI camera it needs
 * for its touch raycasts and relays each button click as OnShotButtonClickAction, while IfPressed
 * and GetTouchPosition pass straight through to the button. Initialize must run before any touch
 * query, because finding the finger depends on that camera.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.CameraModule;

namespace CALRALIO.Ngui
{
    public class CameraListenerPanel : Panel
    {
        public ListenerButton listenerButton;
        public delegate void ShotButtonClickAction();
        public event ShotButtonClickAction OnShotButtonClickAction;

        private NguiCameraController nguiCameraController;

        protected override void InitializeInherit()
        {
            listenerButton.OnMouseClickAtion += ListenerMouseClickAtion;
            nguiCameraController = ObjectReferences.nguiCameraController;
            listenerButton.SetCamera(nguiCameraController.GetCamera());
        }

        private void ListenerMouseClickAtion()
        {
            if (OnShotButtonClickAction != null)
            {
                OnShotButtonClickAction();
            }
        }

        public bool IfPressed()
        {
            return listenerButton.IfPressed();
        }

        public Vector2 GetTouchPosition(bool afterRelease)
        {
            return listenerButton.GetTouchPosition(afterRelease);
        }
    }
}
