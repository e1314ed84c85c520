/*
 * Animates a button's scale in response to NGUI press and click messages, and can also run a
 * repeating pulse. Press and release set flags that Update uses to shrink the transform to
 * deactivateScale and to grow it back to 1. A click plays a sound and calls OnClickAction. Update
 * runs only one scale phase per frame, checking shrink, grow, pulse up and pulse down in that
 * order, so a press takes over from a pulse that is running.
 */
using System;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;

namespace CALRALIO.Ngui
{
    public class ButtonNguiScaleController : MonoBehaviour
    {
        public Action<ButtonNguiScaleController> OnClickAction;

        private Transform hashTransform;
        private bool activateButton;
        private bool deactivateButton;
        private bool attractAttention;
        private bool normalize;
        private bool attractAttentionAnimation;
        private float deactivateScale = 0.75f;
        private CALRALIO_Timer attractAttentionAnimationTimer;
        private float attractAttentionAnimationDelay;
        private bool isPressed;

        /// <summary>
        /// NGUI sends this message on both press and release, but the method reads no state
        /// argument and alternates on isPressed instead. The first call counts as a press and
        /// shrinks the button, and the next counts as a release and grows it back; either one
        /// cancels a pending pulse.
        /// </summary>
        private void OnPress()
        {
            if (!isPressed)
            {
                attractAttention = false;
                deactivateButton = true;
            }
            else
            {
                attractAttention = false;
                activateButton = true;
            }

            isPressed = !isPressed;
        }

        private void OnClick()
        {
            GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.ButtonClick_LightSwitchOn);
            if (OnClickAction != null)
            {
                OnClickAction(this);
            }
        }

        /// <summary>
        /// Scale changes by 0.5 per second on x and y only. For example, shrinking from 1 to the
        /// default 0.75 takes 0.5 s, and a pulse rises from 1 to 1.2 in 0.4 s before normalize
        /// brings it back in another 0.4 s. Each phase snaps to its target on the frame it passes
        /// it.
        /// </summary>
        private void Update()
        {
            if (deactivateButton == true)
            {
                GetTransform().localScale -= new Vector3(0.5f, 0.5f) * Time.deltaTime;
                if (GetTransform().localScale.x <= deactivateScale)
                {
                    GetTransform().localScale = new Vector3(deactivateScale, deactivateScale, 1);
                    deactivateButton = false;
                }
            }
            else if (activateButton == true)
            {
                GetTransform().localScale += new Vector3(0.5f, 0.5f) * Time.deltaTime;
                if (GetTransform().localScale.x >= 1)
                {
                    GetTransform().localScale = new Vector3(1, 1, 1);
                    activateButton = false;
                }
            }
            else if (attractAttention == true)
            {
                GetTransform().localScale += new Vector3(0.5f, 0.5f) * Time.deltaTime;
                if (GetTransform().localScale.x >= 1.2f)
                {
                    GetTransform().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    attractAttention = false;
                    normalize = true;
                }
            }
            else if (normalize == true)
            {
                GetTransform().localScale -= new Vector3(0.5f, 0.5f) * Time.deltaTime;
                if (GetTransform().localScale.x <= 1)
                {
                    GetTransform().localScale = new Vector3(1, 1, 1);
                    normalize = false;
                }
            }

            // The timer is read only while attractAttentionAnimation is set, and the one method
            // that sets it also creates the timer, so the timer exists here. Each time the timer
            // is ready, it is re-armed with the stored delay and one pulse starts.
            if (attractAttentionAnimation == true)
            {
                if (attractAttentionAnimationTimer.IfReady() == true)
                {
                    attractAttentionAnimationTimer.Wait(attractAttentionAnimationDelay);
                    attractAttention = true;
                }
            }
        }

        public void SetDeactivateScale(float value)
        {
            deactivateScale = value;
        }

        public void AttractAttention()
        {
            attractAttention = true;
        }

        public void AttractAttentionAnimationStart(float delay)
        {
            attractAttentionAnimation = true;
            attractAttentionAnimationDelay = delay;
            attractAttentionAnimationTimer = new CALRALIO_Timer();
        }

        /// <summary>
        /// This stops new pulses only; a pulse already under way still finishes through the
        /// attractAttention and normalize phases.
        /// </summary>
        public void AttractAttentionAnimationStop()
        {
            attractAttentionAnimation = false;
        }

        private Transform GetTransform()
        {
            if (null == hashTransform)
            {
                hashTransform = GetComponent<Transform>();
            }

            return hashTransform;
        }
    }
}
