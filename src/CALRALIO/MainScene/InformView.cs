/*
 * Shows a message panel that slides to the origin through MoveTo3DUI when activated and slides up
 * to (0, 1190) when disabled. Activate localizes the text, sets the font size and decides whether
 * the apply button also hides the panel. The task field records the current slide so that, when a
 * move stops, only the hide slide destroys the game object. OnClickAction is raised on every apply
 * click, before any hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
    public class InformView : MonoBehaviour
    {
        public Action<InformView> OnClickAction;

        [SerializeField]
        private MoveTo3DUI moveTo3D;
        [SerializeField]
        private ButtonScaleController buttonApply;
        [SerializeField]
        private Text descriptionText;

        private enum Task
        {
            NONE, SHOW, HIDE
        }

        private Task task;

        /// <summary>
        /// When false, apply clicks only raise OnClickAction, and the panel stays until Disable is
        /// called.
        /// </summary>
        private bool disableOnButtonClick;

        private float moveSpeed = CommonSettings.moveSpeedInformView;

        /// <summary>
        /// Awake runs no later than the SetActive(true) in Activate, so both listeners are in place
        /// before the first slide.
        /// </summary>
        private void Awake()
        {
            moveTo3D.OnMovingStop += ListenerMovingStop;
            buttonApply.OnClickEvent += ListenerButtonPlayClick;
        }

        public void Disable()
        {
            // HIDE must be set before the move starts so that its stop event leads to destruction.
            task = Task.HIDE;
            moveTo3D.MoveToStart(new Vector3(0, 1190f), GetMoveSpeed(), true, false);
        }

        public void Activate(string description, int fontSize, bool disableOnButtonClick)
        {
            descriptionText.text = HelperLocalization.GetInstance().GetLocalizationTextValue(description);
            descriptionText.fontSize = fontSize;
            this.disableOnButtonClick = disableOnButtonClick;
            task = Task.SHOW;
            gameObject.SetActive(true);
            moveTo3D.MoveToStart(new Vector3(), GetMoveSpeed(), true, false);
        }

        /// <summary>
        /// Hiding the apply button also removes the only path to OnClickAction and to click-driven
        /// hiding.
        /// </summary>
        public void DisableButtonApply()
        {
            buttonApply.GetGameObject().SetActive(false);
        }

        public float GetMoveSpeed()
        {
            return moveSpeed;
        }

        public void EnableButtonApply()
        {
            buttonApply.GetGameObject().SetActive(true);
        }

        private void ListenerButtonPlayClick()
        {
            if(OnClickAction != null)
            {
                OnClickAction(this);
            }
            if (!disableOnButtonClick) return;
            Disable();
        }

        private void ListenerMovingStop(MoveTo3DUI moveTo3D)
        {
            // The show slide also ends here, but only HIDE leads to destruction.
            if (task == Task.HIDE)
            {
                Destroy(gameObject);
            }
        }
    }
}
