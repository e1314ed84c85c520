/*
 * Turns the Unity EventSystem pointer down, up and click callbacks on this object into three
 * parameterless C# events, dropping the event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CALRALIO.Core.UI
{
    public class UIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public event ButtonDelegate OnButtonDownEvent;
        public event ButtonDelegate OnButtonUpEvent;
        public event ButtonDelegate OnButtonClickEvent;

        public delegate void ButtonDelegate();

        public void OnPointerDown(PointerEventData eventData)
        {
            // The null check skips the call when nothing is subscribed; the same pattern guards
            // the other two handlers.
            if (this.OnButtonDownEvent != null)
                OnButtonDownEvent();
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (this.OnButtonClickEvent != null)
                OnButtonClickEvent();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.OnButtonUpEvent != null)
                OnButtonUpEvent();
        }
    }
}
