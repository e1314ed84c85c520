/*
 * Gives a UI element a press-and-release size animation and a click callback. Awake records the
 * default size of either the assigned modifyRectTransform or its own rect, and hands that target
 * to a RectTransformModifier on the same object. Pointer down and up only set flags, and
 * FixedUpdate turns those flags into shrink and restore calls on the modifier. A click invokes
 * OnClickEvent and then plays the button-click sound. Without a RectTransformModifier, the size
 * animation is skipped but clicks still work.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Types;
using UnityEngine.EventSystems;
using CALRALIO.Core.UI;
using CALRALIO.MainMenuScene;
using System;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
    public class ButtonController : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Action                   OnClickEvent;

        [SerializeField]
        private RectTransform           modifyRectTransform;

        private bool                    activateButton   = false;

        private bool                    deactivateButton = false;

        private RectTransformModifier   hashRectTransformModifier   = null;

        private RectTransform           hashRectTransform           = null;
        
        private GameObject              hashGameObject              = null;

        private float defaultWidth;

        private float defaultheight;

        private float scaleChangeForce;



        

        /// <summary>
        /// Example: with a modify target of 200 by 100, the pressed size is 160 by 80 (factor 0.8).
        /// When the button's own rect is used, the factor is 0.6, giving 120 by 60.
        /// </summary>
        private void Awake()
        {
            if (this.GetRectTransformModifier())
            {
                if (this.modifyRectTransform != null)
                {
                    this.defaultWidth = this.modifyRectTransform.sizeDelta.x;
                    this.defaultheight = this.modifyRectTransform.sizeDelta.y;
                    
                    this.GetRectTransformModifier().SetUiSprite(this.modifyRectTransform);
                    this.scaleChangeForce = 0.8f;
                }
                else
                {
                    this.defaultWidth = this.GetRectTransform().sizeDelta.x;
                    this.defaultheight = this.GetRectTransform().sizeDelta.y;
                    
                    this.GetRectTransformModifier().SetUiSprite(this.GetRectTransform());
                    this.scaleChangeForce = 0.6f;
                }
            }
        }

        private void FixedUpdate()
        {
            // A pending shrink is checked first. If down and up arrive within one physics step,
            // the shrink starts and the restore waits for a later step.
            if (this.deactivateButton)
            {
                this.deactivateButton = false;
                this.GetRectTransformModifier().Deactivate(this.defaultWidth * this.scaleChangeForce, this.defaultheight * this.scaleChangeForce, 4, 1f);
            }
            else if (this.activateButton)
            {
                // The restore waits until the modifier reports that its current animation has
                // finished, so a quick release does not cut the shrink short.
                if (this.GetRectTransformModifier().IfFinished())
                {
                    this.activateButton = false;
                    this.GetRectTransformModifier().Activate(this.defaultWidth, this.defaultheight, 2, 1f);
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.OnClickEvent != null)
            {
                this.OnClickEvent();
            }
            
            // The sound plays after the callback, even when no handler is attached.
            GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.ButtonClick_LightSwitchOn);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.GetRectTransformModifier())
            {
                this.deactivateButton = true;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.GetRectTransformModifier())
            {
                this.activateButton = true;
            }
        }

        /// <summary>
        /// Looks up the modifier once and caches it; later calls reuse the cached reference.
        /// </summary>
        private RectTransformModifier GetRectTransformModifier()
        {
            return this.hashRectTransformModifier ?? (this.hashRectTransformModifier = this.GetComponent<RectTransformModifier>());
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
