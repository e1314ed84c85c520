/*
 * Shows one of several slider panels at a time and slides the whole view with a MoveTo3DUI.
 * ActivateSlider enables only the panel at the given index and moves the view to (0, -10), and the
 * close button moves it to (0, 1200). The state field lets each action run only once until the
 * other one has run.
 */
using UnityEngine;

namespace CALRALIO.MainScene
{
    public class SliderController : MonoBehaviour
    {
        private enum State
        {
            ACTIVE, DEACTIVATE
        }

        [SerializeField]
        private ButtonController closeButton;
        [SerializeField]
        private Transform[] sliders;

        private State state = State.DEACTIVATE;

        private MoveTo3DUI hashMoveTo3D;

        private void Awake()
        {
            foreach (var item in sliders)
            {
                item.gameObject.SetActive(false);
            }
            closeButton.OnClickEvent += ListenerButtonCloseClickEvent;
        }

        public void ActivateSlider(int index)
        {
            // Ignored while already showing, so switching panels requires a close first.
            if (state == State.ACTIVE) return;
            // An index outside the array leaves every panel hidden but still slides the view in.
            for (var i = 0; i < sliders.Length; i++)
            {
                if (i == index)
                {
                    sliders[i].gameObject.SetActive(true);
                }
                else
                {
                    sliders[i].gameObject.SetActive(false);
                }
            }
            GetMoveTo3D().MoveToStart(new Vector3(0, -10), 10, true, true);
            state = State.ACTIVE;
        }

        private void ListenerButtonCloseClickEvent()
        {
            if (state != State.ACTIVE) return;
            state = State.DEACTIVATE;
            GetMoveTo3D().MoveToStart(new Vector3(0, 1200), 10, true, true);
        }

        /// <summary>
        /// Finds the MoveTo3DUI on this object, adds one if there is none, and caches it in
        /// hashMoveTo3D.
        /// </summary>
        public MoveTo3DUI GetMoveTo3D()
        {
            if (hashMoveTo3D != null) return hashMoveTo3D;
            hashMoveTo3D = GetComponent<MoveTo3DUI>();
            if (hashMoveTo3D == null) hashMoveTo3D = gameObject.AddComponent<MoveTo3DUI>();
            return hashMoveTo3D;
        }
    }
}
