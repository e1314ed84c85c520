/*
 * Shows a two-button question panel built on PanelBase. Activate enables the panel, stores the
 * callback, localizes the text and slides the panel from (0, 1190) down to the origin. Apply runs
 * the callback and then disables the panel, while cancel disables it without running the callback.
 * DisableInherit clears the callback and slides the panel back up, and the finished hide slide
 * deactivates the game object instead of destroying it, so the same panel can be shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
    public class QuestionView : PanelBase
    {
        public delegate void QuestionViewDelegate();

        [SerializeField]
        private MoveTo3DUI moveTo3D;
        [SerializeField]
        private ButtonScaleController buttonCancel;
        [SerializeField]
        private ButtonScaleController buttonApply;
        [SerializeField]
        private Text descriptionText;

        private enum Task
        {
            NONE, SHOW, HIDE
        }

        private Task task;
        private QuestionViewDelegate callback;

        private float moveSpeed = CommonSettings.moveSpeedQuestionView;

        /// <summary>
        /// Listeners are wired in PanelBase's initialization hook rather than in Awake or Start.
        /// </summary>
        protected override void InitializeInherit(GameEngineToken token)
        {
            moveTo3D.OnMovingStop += ListenerMovingStop;
            buttonCancel.OnClickEvent += ListenerButtonCancelClick;
            buttonApply.OnClickEvent += ListenerButtonPlayClick;
        }

        protected override void DestroyInherit(GameEngineToken token)
        {

        }

        protected override void EnableInherit() { }

        protected override void DisableInherit()
        {
            task = Task.HIDE;
            // Cleared on disable, so a later apply cannot run a callback left from an earlier
            // question.
            callback = null;
            moveTo3D.MoveToStart(new Vector3(0, 1190f), GetMoveSpeed(), true, false);
        }

        public void Activate(string description, QuestionViewDelegate callback)
        {
            Enable();
            this.callback = callback;
            descriptionText.text = HelperLocalization.GetInstance().GetLocalizationTextValue(description);
            task = Task.SHOW;
            GetGameObject().SetActive(true);
            // Resets to the hidden position first, so every show slides in from (0, 1190), even if
            // the last hide had not finished.
            moveTo3D.GetTransform().anchoredPosition = new Vector3(0, 1190);
            moveTo3D.MoveToStart(new Vector3(), GetMoveSpeed(), true, false);
        }

        public float GetMoveSpeed()
        {
            return moveSpeed;
        }

        private void ListenerButtonCancelClick()
        {
            Disable();
        }

        private void ListenerButtonPlayClick()
        {
            if (callback != null)
            {
                // The callback runs before Disable, because DisableInherit sets it to null.
                callback();
            }
            Disable();
        }

        private void ListenerMovingStop(MoveTo3DUI moveTo3D)
        {
            if (task == Task.HIDE)
            {
                // Deactivates rather than destroys, unlike InformView, so later Activate calls
                // reuse this panel.
                GetGameObject().SetActive(false);
            }
        }
    }
}
