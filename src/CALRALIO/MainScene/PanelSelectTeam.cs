/*
 * Controls a team-selection panel whose previous, next and play buttons slide in and out through
 * MoveTo3DUI components. InitializeInherit wires the click listeners and places the buttons at
 * their hidden positions. EnableInherit activates the panel and slides the buttons in;
 * DisableInherit slides them out, and the panel deactivates itself when the previous button's move
 * stops while DISABLED. While enabled, two timers drive ButtonScaleController attention pulses on
 * the buttons. Clicks are re-raised as the three public events, the play click only while the play
 * button is marked enabled.
 */
using CALRALIO.Core.UI;
using CALRALIO.Core;
using UnityEngine;
using System;

namespace CALRALIO.MainScene
{
    public class PanelSelectTeam : PanelBase
    {
        /// <summary>
        /// Guards Enable and Disable against repeat calls; the initial NONE lets the first call of
        /// either one run.
        /// </summary>
        private enum State
        {
            NONE,
            ENABLED,
            DISABLED
        }

        [SerializeField]
        private CALRALIO.Core.UI.UIButton prevButton;

        [SerializeField]
        private CALRALIO.Core.UI.UIButton nextButton;

        [SerializeField]
        private CALRALIO.Core.UI.UIButton playButton;

        private MoveTo3DUI hashPrevButtonMoveTo3D = null;

        private MoveTo3DUI hashNextButtonMoveTo3D = null;

        private MoveTo3DUI hashPlayButtonMoveTo3D = null;

        private State state = State.NONE;

        /// <summary>
        /// Null until the first EnableInherit, which keeps FixedUpdate idle before then.
        /// </summary>
        private CALRALIO_Timer buttonsAttractAttentionTimer = null;
        
        private CALRALIO_Timer playButtonsAttractAttentionTimer = null;

        /// <summary>
        /// Delay for the previous/next attention timer; clicking either button re-arms it.
        /// </summary>
        private float buttonsAttractAttentionDelay = 7f;
        
        /// <summary>
        /// Delay for the play-only timer. Because it is longer, it fires on its own only if
        /// prev/next clicks keep re-arming the shorter timer.
        /// </summary>
        private float playButtonsAttractAttentionDelay = 15f;

        private bool isPlayButtonEnable = false;
        
        

        public event Action OnPrevButtonClickEvent;

        public event Action OnNextButtonClickEvent;

        public event Action OnPlayButtonClickEvent;



        protected override void InitializeInherit(GameEngineToken token)
        {
            this.prevButton.OnButtonClickEvent += this.ListenerPrevButtonClickEvent;
            this.nextButton.OnButtonClickEvent += this.ListenerNextButtonClickEvent;
            this.playButton.OnButtonClickEvent += this.ListenerPlayButtonClickEvent;
            
            var prevButtonRectTransform = this.prevButton.GetComponent<RectTransform>();
            // The buttons start hidden: previous at x -200 and next at x 200, mirrored from their
            // shown positions. The play button sits low, at (0, -290).
            prevButtonRectTransform.anchoredPosition = new Vector3(-200f, prevButtonRectTransform.anchoredPosition.y);
            
            var nextButtonRectTransform = this.nextButton.GetComponent<RectTransform>();
            nextButtonRectTransform.anchoredPosition = new Vector3(200f, nextButtonRectTransform.anchoredPosition.y);
            
            var playButtonRectTransform = this.playButton.GetComponent<RectTransform>();
            playButtonRectTransform.anchoredPosition = new Vector3(0, -290);

            // Only the previous button's move end is watched. All three moves use the same 400
            // value, so this one event marks the end of the slide.
            this.GetPrevButtonMoveTo3D().OnMovingStop  += this.ListenerPrevButtonMovingStopEvent;
        }

        private void FixedUpdate()
        {
            // Either timer being ready triggers a play-button pulse; previous and next pulse only
            // when their own timer is the ready one.
            if (this.buttonsAttractAttentionTimer != null && this.buttonsAttractAttentionTimer.IfReady() || this.playButtonsAttractAttentionTimer != null && this.playButtonsAttractAttentionTimer.IfReady())
            {
                this.playButton.GetComponent<ButtonScaleController>().AttractAttention();

                if(this.buttonsAttractAttentionTimer != null && this.buttonsAttractAttentionTimer.IfReady())
                {
                    this.prevButton.GetComponent<ButtonScaleController>().AttractAttention();
                    this.nextButton.GetComponent<ButtonScaleController>().AttractAttention();
                }

                // Both timers restart together. With delays 7 and 15 and no clicks, the shorter
                // timer fires each time and the play timer never fires alone.
                this.buttonsAttractAttentionTimer     = new CALRALIO_Timer().Wait(this.buttonsAttractAttentionDelay);

                this.playButtonsAttractAttentionTimer = new CALRALIO_Timer().Wait(this.playButtonsAttractAttentionDelay);
            }
        }

        protected override void DestroyInherit(GameEngineToken token)
        {
            this.prevButton.OnButtonClickEvent -= this.ListenerPrevButtonClickEvent;
            this.nextButton.OnButtonClickEvent -= this.ListenerNextButtonClickEvent;
            this.playButton.OnButtonClickEvent -= this.ListenerPlayButtonClickEvent;
        }

        protected override void EnableInherit()
        {
            if (this.state == State.ENABLED)
            {
                return;
            }
            this.state = State.ENABLED;

            // The timers are created fresh on each enable, so the attention pulses count from the
            // moment the panel appears.
            this.buttonsAttractAttentionTimer = new CALRALIO_Timer().Wait(this.buttonsAttractAttentionDelay);

            this.playButtonsAttractAttentionTimer = new CALRALIO_Timer().Wait(this.playButtonsAttractAttentionDelay);

            // The panel is activated before the moves start so the MoveTo3DUI components on the
            // buttons can run.
            this.GetGameObject().SetActive(true);

            this.isPlayButtonEnable = true;

            float time = 400f;

            // Flips the x signs from the hidden layout (prev -200 to 200, next 200 to -200) and
            // keeps each y; the play button rises to (0, 110).
            this.GetPrevButtonMoveTo3D().MoveToStart(new Vector2(200f, this.GetPrevButtonMoveTo3D().GetTransform().anchoredPosition.y), time, true);
            this.GetNextButtonMoveTo3D().MoveToStart(new Vector2(-200f, this.GetNextButtonMoveTo3D().GetTransform().anchoredPosition.y), time, true);

            this.GetPlayButtonMoveTo3D().MoveToStart(new Vector2(0f, 110f), time, true);
        }

        protected override void DisableInherit()
        {
            if (this.state == State.DISABLED)
            {
                return;
            }
            this.state = State.DISABLED;
            
            this.isPlayButtonEnable = false;

            float time = 400f;

            // The hidden positions reset y to 0, unlike the enable moves, which keep the current
            // y.
            this.GetPrevButtonMoveTo3D().MoveToStart(new Vector2(-200f, 0f), time, true);
            this.GetNextButtonMoveTo3D().MoveToStart(new Vector2(200f, 0f), time, true);
            
            this.GetPlayButtonMoveTo3D().MoveToStart(new Vector2(0f, -290f), time, true);
        }

        /// <summary>
        /// Slides only the play button back in and lets its clicks through again; the other buttons
        /// are not affected.
        /// </summary>
        public void EnaablePlayButton()
        {
            this.isPlayButtonEnable = true;
            
            float time = 400f;
            this.GetPlayButtonMoveTo3D().MoveToStart(new Vector2(0f, 110f), time, true);
        }

        public void DisablePlayButton()
        {
            this.isPlayButtonEnable = false;
            
            float time = 400f;
            this.GetPlayButtonMoveTo3D().MoveToStart(new Vector2(0f, -290f), time, true);
        }

        private void ListenerPrevButtonClickEvent()
        {
            // Re-arming the shorter timer on navigation postpones the previous/next pulse while
            // the player is browsing.
            if(this.buttonsAttractAttentionTimer != null)
                this.buttonsAttractAttentionTimer.Wait(this.buttonsAttractAttentionDelay);

            if (this.OnPrevButtonClickEvent != null)
            {
                this.OnPrevButtonClickEvent();
            }
        }

        private void ListenerNextButtonClickEvent()
        {
            if (this.buttonsAttractAttentionTimer != null)
                this.buttonsAttractAttentionTimer.Wait(this.buttonsAttractAttentionDelay);

            if (this.OnNextButtonClickEvent != null)
            {
                this.OnNextButtonClickEvent();
            }
        }

        private void ListenerPlayButtonClickEvent()
        {
            // Clicks are ignored while the play button is hidden or sliding out.
            if (this.isPlayButtonEnable == false)
            {
                return;
            }

            if (this.OnPlayButtonClickEvent != null)
            {
                this.OnPlayButtonClickEvent();
            }
        }

        private void ListenerPrevButtonMovingStopEvent(MoveTo3DUI script)
        {
            // Runs at the end of every move of the previous button, so this state check keeps the
            // panel active after a slide-in.
            if (this.state == State.DISABLED)
            {
                this.GetGameObject().SetActive(false);
            }
        }

        /// <summary>
        /// Returns the cached MoveTo3DUI. If the button has none, it finds one on the button or
        /// adds one, so a component is always returned.
        /// </summary>
        public MoveTo3DUI GetPrevButtonMoveTo3D()
        {
            if (this.hashPrevButtonMoveTo3D == null) this.hashPrevButtonMoveTo3D = this.prevButton.GetComponent<MoveTo3DUI>();
            if (this.hashPrevButtonMoveTo3D == null) this.hashPrevButtonMoveTo3D = this.prevButton.gameObject.AddComponent<MoveTo3DUI>();
            return this.hashPrevButtonMoveTo3D;
        }

        public MoveTo3DUI GetNextButtonMoveTo3D()
        {
            if (this.hashNextButtonMoveTo3D == null) this.hashNextButtonMoveTo3D = this.nextButton.GetComponent<MoveTo3DUI>();
            if (this.hashNextButtonMoveTo3D == null) this.hashNextButtonMoveTo3D = this.nextButton.gameObject.AddComponent<MoveTo3DUI>();
            return this.hashNextButtonMoveTo3D;
        }

        public MoveTo3DUI GetPlayButtonMoveTo3D()
        {
            if (this.hashPlayButtonMoveTo3D == null) this.hashPlayButtonMoveTo3D = this.playButton.GetComponent<MoveTo3DUI>();
            if (this.hashPlayButtonMoveTo3D == null) this.hashPlayButtonMoveTo3D = this.playButton.gameObject.AddComponent<MoveTo3DUI>();
            return this.hashPlayButtonMoveTo3D;
        }
    }
}
