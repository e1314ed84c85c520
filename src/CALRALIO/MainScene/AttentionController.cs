/*
 * Plays a two-pulse fade on an icon and its text, then hides the object. Show starts the sequence
 * at alpha 0, and Update moves the icon's alpha toward a target each frame, copies it to the text
 * and steps through the Task states. The order is: fade in to 1, fade out to 0.5, fade in to 1
 * again, fade out to 0, then deactivate the object. Both colors are forced to white, so only alpha
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CALRALIO.MainScene
{
    public class AttentionController : MonoBehaviour
    {
        /// <summary>
        /// Phase of the fade sequence; NONE makes Update return at once.
        /// </summary>
        private enum Task
        {
            NONE,
            SHOW_STEP1,
            SHOW_STEP2,
            HIDE_HALF,
            HIDE_FULL,
        }


        [SerializeField]
        private Image   Icon;

        [SerializeField]
        private Text    text;

        private Task task = Task.NONE;

        /// <summary>
        /// Alpha change per second. At 1.5 a fade from 0 to 1 takes about 0.67 s, and the whole
        /// sequence takes about 2 s (0.67 + 0.33 + 0.33 + 0.67).
        /// </summary>
        private float speed = 1.5f;



        private void Update()
        {
            if (this.task == Task.NONE)
            {
                return;
            }

            if (this.task == Task.SHOW_STEP1 || this.task == Task.SHOW_STEP2)
            {
                // The icon's current alpha is the only record of progress; the text only mirrors
                // it.
                float a = Mathf.MoveTowards(this.Icon.color.a, 1f, this.speed * Time.deltaTime);

                this.Icon.color = new Color(1f, 1f, 1f, a);
                this.text.color = new Color(1f, 1f, 1f, a);

                if (a >= 1f)
                {
                    if (this.task == Task.SHOW_STEP1)
                    {
                        this.task = Task.HIDE_HALF;
                    }
                    else
                    {
                        this.task = Task.HIDE_FULL;
                    }
                }
                return;
            }

            if (this.task == Task.HIDE_HALF || this.task == Task.HIDE_FULL)
            {
                float a = Mathf.MoveTowards(this.Icon.color.a, 0f, this.speed * Time.deltaTime);

                this.Icon.color = new Color(1f, 1f, 1f, a);
                this.text.color = new Color(1f, 1f, 1f, a);

                if (this.task == Task.HIDE_HALF)
                {
                    // Turning back at half opacity makes the first pulse a partial dip rather than
                    // a full blink.
                    if (a <= 0.5f)
                    {
                        this.task = Task.SHOW_STEP2;
                    }
                }
                else if (this.task == Task.HIDE_FULL)
                {
                    if (a <= 0)
                    {
                        this.task = Task.NONE;
                        this.gameObject.SetActive(false);
                    }
                }
                
                return;
            }
        }


        public void Show()
        {
            this.task = Task.SHOW_STEP1;
            
            // If the object is already active, alpha is not reset, so the sequence restarts from
            // whatever alpha it had reached.
            if (this.gameObject.activeSelf == false)
            {
                this.gameObject.SetActive(true);
                this.Icon.color = new Color(1f, 1f, 1f, 0f);
                this.text.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }
}
