/*
 * Flashes a Text between red and white after Alarm is called, switching every 0.2 seconds in
 * FixedUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
    public class TextAlarmController : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        private bool isAlarm;
        private CALRALIO_Timer alarmTimer;
        private int alarmCount;

        /// <summary>
        /// Each tick flips the color and counts the flip. The alarm stops on a white flip once six
        /// flips have passed, so a text starting non-red ends white after three red flashes.
        /// </summary>
        private void FixedUpdate()
        {
            if (isAlarm && alarmTimer.IfReady())
            {
                alarmTimer.Wait(0.2f);
                alarmCount++;
                if (text.color != new Color(1, 0, 0))
                {
                    text.color = new Color(1, 0, 0);
                }
                else
                {
                    text.color = new Color(1, 1, 1);
                    if (alarmCount >= 6)
                    {
                        isAlarm = false;
                    }
                }
            }
        }

        public void Alarm()
        {
            isAlarm = true;
            alarmCount = 0;
            // FixedUpdate reads alarmTimer only while isAlarm is set, so the timer is never used
            // before Alarm creates it. A repeated call restarts the count.
            alarmTimer = new CALRALIO_Timer();
        }
    }
}
