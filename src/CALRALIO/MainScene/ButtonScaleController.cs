/*
 * Animates a UI element's scale in response to pointer input and attention requests, and forwards
 * clicks. Each frame Update runs one scale branch, in priority order: shrink to 0.75 on press,
 * grow back to 1 on release, grow to 1.2 for attention, then normalize down to 1. Each branch
 * moves 0.5 per second and clamps at its target. Attention pulses come either from
 * AttractAttention or, after AttractAttentionAnimationStart, from a repeating timer.
 */
using CALRALIO.Core;
using CALRALIO.MainMenuScene;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CALRALIO.MainScene
{
    public class ButtonScaleController : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Action        OnClickEvent;

        private RectTransform hashRectTransform = null;

        private GameObject    hashGameObject    = null;

        /// <summary>
        /// Set by OnPointerUp; grows the scale back to 1 after a press.
        /// </summary>
        private bool          activateButton    = false;

        private bool          deactivateButton  = false;

        private bool          attractAttention  = false;

        /// <summary>
        /// Second half of an attention pulse; it is set only when the growth reaches 1.2.
        /// </summary>
        private bool          normalize         = false;

        private bool          attractAttentionAnimation = false;

        private CALRALIO_Timer   attractAttentionAnimationTimer = null;

        private float         attractAttentionAnimationDelay = 0f;


        private void Update()
        {
            if (this.deactivateButton)
            {
                // The step vector has zero z, so only x and y change, and only x is tested against
                // the limits.
                this.GetRectTransform().localScale -= new Vector3(0.5f, 0.5f) * Time.deltaTime;
                
                // At 0.5 per second, shrinking from 1 to 0.75 takes 0.5 s; any overshoot is
                // clamped to exactly 0.75.
                if (GetRectTransform().localScale.x <= 0.75f)
                {
                    this.GetRectTransform().localScale = new Vector3(0.75f, 0.75f, 1f);
                    this.deactivateButton = false;
                }
            }
            else if (this.activateButton)
            {
                this.GetRectTransform().localScale += new Vector3(0.5f, 0.5f) * Time.deltaTime;
                
                if (this.GetRectTransform().localScale.x >= 1f)
                {
                    this.GetRectTransform().localScale = new Vector3(1f, 1f, 1f);
                    this.activateButton = false;
                }
            }
            else if (this.attractAttention)
            {
                // Growing from 1 to 1.2 takes 0.4 s, and the normalize phase takes another 0.4 s.
                this.GetRectTransform().localScale += new Vector3(0.5f, 0.5f) * Time.deltaTime;

                if (this.GetRectTransform().localScale.x >= 1.2f)
                {
                    // z is set to 1.2 here and goes back to 1 when normalize finishes.
                    this.GetRectTransform().localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    this.attractAttention = false;
                    this.normalize = true;
                }
            }
            else if (this.normalize)
            {
                this.GetRectTransform().localScale -= new Vector3(0.5f, 0.5f) * Time.deltaTime;

                if (this.GetRectTransform().localScale.x <= 1f)
                {
                    this.GetRectTransform().localScale = new Vector3(1f, 1f, 1f);
                    this.normalize = false;
                }
            }

            /* Animation */
            if (this.attractAttentionAnimation)
            {
                // Each time the timer is ready, it is re-armed with the stored delay and a pulse
                // is requested. Pulses therefore repeat until AttractAttentionAnimationStop.
                if (this.attractAttentionAnimationTimer.IfReady())
                {
                    this.attractAttentionAnimationTimer.Wait(this.attractAttentionAnimationDelay);
                    this.attractAttention = true;
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.OnClickEvent != null)
            {
                this.OnClickEvent();
            }
            
            GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.ButtonClick_LightSwitchOn);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Cancels any pending attention growth so the press animation takes over.
            this.attractAttention = false;
            this.deactivateButton = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.attractAttention = false;
            this.activateButton = true;
        }

        public void AttractAttention()
        {
            this.attractAttention = true;
        }
        
        public void AttractAttentionAnimationStart(float delay)
        {
            this.attractAttentionAnimation = true;
            
            this.attractAttentionAnimationDelay = delay;
            // A new timer replaces any earlier one, which restarts the schedule.
            this.attractAttentionAnimationTimer = new CALRALIO_Timer();
        }
        
        public void AttractAttentionAnimationStop()
        {
            this.attractAttentionAnimation = false;
        }

        public RectTransform GetRectTransform()
        {
            return this.hashRectTransform ?? (this.hashRectTransform = this.GetComponent<RectTransform>());
        }
        
        public GameObject GetGameObject()
        {
            return this.hashGameObject ?? (this.hashGameObject = this.gameObject);
        }
    }
}
