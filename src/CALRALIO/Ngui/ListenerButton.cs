/*
 * Turns NGUI press and click messages on a collider into a pressed flag, a click event and the
 * screen position of the finger that pressed it. On press it uses activeCamera to find which touch
 * hit this object, so SetCamera must be called first.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
    public class ListenerButton : MonoBehaviour
    {
        public event MouseAtion OnMouseClickAtion;

        private Camera activeCamera;
        private bool isPressed;
        private int fingerId = -1;

        private void OnPress()
        {
            if (isPressed == false)
            {
                isPressed = true;
                fingerId = FindFingerId();
            }
            else
            {
                isPressed = false;
                fingerId = -1;
            }
        }

        private void OnClick()
        {
            bool mamuMove = true;
            if (mamuMove == true)
            {
                if (OnMouseClickAtion != null)
                {
                    OnMouseClickAtion();
                }
            }
        }

        /// <summary>
        /// Casts a ray of up to 50 units from each touch and returns the fingerId of the first
        /// touch whose hit collider belongs to this game object. With no touches, as with mouse
        /// input, it returns -1.
        /// </summary>
        private int FindFingerId()
        {
            int result = -1;
            foreach (Touch touch in Input.touches)
            {
                Ray ray = activeCamera.ScreenPointToRay(touch.position);
                RaycastHit rayHits;
                if (Physics.Raycast(ray, out rayHits, 50) && null != rayHits.collider && rayHits.collider.gameObject == gameObject)
                {
                    return touch.fingerId;
                }
            }

            return result;
        }

        public bool IfPressed()
        {
            return isPressed;
        }

        public ListenerButton SetCamera(Camera camera)
        {
            activeCamera = camera;
            return this;
        }

        /// <summary>
        /// The finger lookup is retried if the press did not find one. Ended touches are skipped
        /// unless afterRelease is true, and canceled touches are always skipped; with no match the
        /// zero vector is returned.
        /// </summary>
        public Vector2 GetTouchPosition(bool afterRelease)
        {
            if (fingerId == -1)
            {
                fingerId = FindFingerId();
            }

            Vector2 result = new Vector2();
            foreach (Touch touch in Input.touches)
            {
                if (afterRelease == false && touch.phase == TouchPhase.Ended)
                {
                    continue;
                }

                if (touch.phase != TouchPhase.Canceled && touch.fingerId == fingerId)
                {
                    return touch.position;
                }
            }
            return result;
        }

        public delegate void MouseAtion();
    }
}
