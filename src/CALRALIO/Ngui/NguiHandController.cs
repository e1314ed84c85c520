/*
 * Moves a tutorial hand pointer between two fixed local positions using MoveTo3D, and raises
 * OnMoveToFinished each time a move stops. Activate resets the sprite's alpha to 0, and Update
 * then fades it in. ActivateClickAnimation starts a timer that FixedUpdate uses to switch between
 * the "Hand" and "HandClick" sprites every 0.75 timer units to look like clicking.
 * DeactivateClickState and SetToDefault stop the animation.
 */
using System;
using CALRALIO.Core;
using UnityEngine;

namespace CALRALIO.Ngui
{
    public class NguiHandController : MonoBehaviour
    {
        public Action OnMoveToFinished;
        
        public UISprite handSprite;

        private MoveTo3D hashMoveTo3D;

        private GameObject hashGameObject;
        private Transform hashTransform;

        private CALRALIO_Timer clickAnimationTimer;
        /// <summary>
        /// True while the "HandClick" sprite is shown by the animation. Each time the timer fires,
        /// the sprite is switched and the flag is flipped.
        /// </summary>
        private bool handClickState;

        private bool showHandFromAlpha;

        private void Awake()
        {
            // Subscribing in Awake means the listener is in place before any Task move can start.
            GetMoveTo3D().OnMovingStop += ListenerMoveToStop;
        }

        private void Update()
        {
            if (showHandFromAlpha)
            {
                // Alpha rises by 2 per second, so a fade from 0 takes about half a second. The
                // last frame may push it slightly above 1, and then the fade stops.
                handSprite.color = new Color(1, 1, 1, handSprite.color.a + Time.deltaTime*2);
                if (handSprite.color.a >= 1)
                {
                    showHandFromAlpha = false;
                }
            }
        }

        private void FixedUpdate()
        {
            if (clickAnimationTimer != null && clickAnimationTimer.IfReady())
            {
                if (handClickState)
                {
                    handSprite.spriteName = "Hand";
                    // The same timer is rearmed, so the switching continues until
                    // DeactivateClickState sets it to null.
                    clickAnimationTimer.Wait(0.75f);
                }
                else
                {
                    handSprite.spriteName = "HandClick";
                    clickAnimationTimer.Wait(0.75f);
                }
                handClickState = !handClickState;
            }
        }


        public void TaskMoveToCard(float moveSpeed)
        {
            GetMoveTo3D().MoveToStart(new Vector3(492, 5), moveSpeed, true, false);
        }

        public void TaskMoveToDefault(float moveSpeed)
        {
            GetMoveTo3D().MoveToStart(new Vector3(70, 658), moveSpeed, true, false);
        }


        public void SetToDefault()
        {
            // Sets the position directly without MoveTo3D, and also stops any click animation.
            GetTransform().localPosition = new Vector3(70, 658);
            DeactivateClickState();
        }

        public void ActivateClickAnimation()
        {
            // Starts in the clicked state, so the first timer tick switches back to "Hand".
            handClickState = true;
            handSprite.spriteName = "HandClick";
            clickAnimationTimer = new CALRALIO_Timer().Wait(0.75f);
        }

        public void ActivateClickState()
        {
            // Changes only the sprite. If the animation timer is running, its next switch
            // overwrites this.
            handSprite.spriteName = "HandClick";
        }

        public void DeactivateClickState()
        {
            handClickState = false;
            // Setting the timer to null stops the switching in FixedUpdate.
            clickAnimationTimer = null;
            handSprite.spriteName = "Hand";
        }

        public void Activate(bool showFromAlpha)
        {
            GetGameObject().SetActive(true);

           
            // Alpha starts at 0 each time, and Update fades it in because of the flag set next.
            handSprite.color = new Color(1, 1, 1, 0);

            showHandFromAlpha = true;
        }

        public void Deactivate()
        {
            GetGameObject().SetActive(false);
        }

        private void ListenerMoveToStop(MoveTo3D script)
        {
            if (OnMoveToFinished != null)
            {
                OnMoveToFinished.Invoke();
            }
        }

        public MoveTo3D GetMoveTo3D()
        {
           if (hashMoveTo3D == null) hashMoveTo3D = GetComponent<MoveTo3D>();
           if (hashMoveTo3D == null) hashMoveTo3D = gameObject.AddComponent<MoveTo3D>();
           return hashMoveTo3D;
        }

        public GameObject GetGameObject()
        {
            return hashGameObject ?? (hashGameObject = gameObject);
        }

        public Transform GetTransform()
        {
            return hashTransform ?? (hashTransform = transform);
        }

        public Vector3 GetLocalPosition()
        {
            return GetTransform().localPosition;
        }

    }
}
