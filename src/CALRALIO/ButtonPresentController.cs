/*
 * Runs a cooldown for the present button. Start reads the seconds left from commonSettings, where
 * a negative value means the button is ready; otherwise it dims the background and counts down in
 * FixedUpdate. When the timer fires, Enable restores the button. SetNextTime starts a 30-minute
 * cooldown, and PanelMainMenu checks IfButtonEnable before it acts on a click.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;

namespace CALRALIO
{
    namespace MainMenuScene
    {
        public class ButtonPresentController : MonoBehaviour
        {
            [SerializeField]
            Image                                 Background;
            [SerializeField]
            Text                                  timer;

            bool                                  isEnable;
            /// <summary>
            /// Null means no countdown is running.
            /// </summary>
            CALRALIO_Timer                           secondsLeftTimer;





            void Start()
            {                                                                   
                int secondslLeft                  = ObjectReferences.commonSettings.GetSecondLeftForPresent();
                if(secondslLeft < 0)
                {
                    isEnable                      = true;
                }
                else
                {
                    Disable();
                    secondsLeftTimer              = new CALRALIO_Timer().Wait(secondslLeft);
                    UpdateTimer();
                }
            }



            void FixedUpdate()
            {
                if(secondsLeftTimer != null)
                {
                    if(secondsLeftTimer.IfReady())
                    {
                        // Clearing the timer first keeps Enable from being repeated on later
                        // frames.
                        secondsLeftTimer          = null;
                        Enable();
                    }
                    else
                    {
                        UpdateTimer();
                    }
                }
            }



            /// <summary>
            /// Shows the remaining time without zero padding. Example: 65 s is shown as "1:5".
            /// </summary>
            void UpdateTimer()
            {
                int min                           = secondsLeftTimer.GetLeftTimeInS() / 60;
                int sec                           = secondsLeftTimer.GetLeftTimeInS() - (min * 60);
                timer.text                        = min + ":" + sec;
            }



            public bool IfButtonEnable()
            {
                return isEnable;
            }





            /// <summary>
            /// Stores 30 minutes in commonSettings and runs a local 1800 s timer.
            /// </summary>
            public void SetNextTime()
            {
                int min                           = 30;
                int sec                           = 0;
                ObjectReferences.commonSettings.SetSecondLeftForPresent(min, sec);
                secondsLeftTimer                  = new CALRALIO_Timer().Wait((60 * min) + sec);  // 60 seconds * minutes
                Disable();
                UpdateTimer();
            }





            /// <summary>
            /// Only the background is dimmed, to alpha 0.3, and the countdown label is shown.
            /// </summary>
            void Disable()
            {
                isEnable                          = false;
                timer.gameObject.SetActive(true);

                Background.color                  = new Color(1f, 1f, 1f, 0.3f);
            }



            void Enable()
            {
                isEnable                          = true;
                timer.gameObject.SetActive(false);

                Background.color                  = new Color(1f, 1f, 1f, 1f);
            }
        }
    }
}
