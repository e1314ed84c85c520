/*
 * Destroys its GameObject once the timer started with lifeTime in Awake reports ready. Update
 * polls it every frame, so changing lifeTime after Awake has no effect.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Patterns
{
    public class DestroyByTime : MonoBehaviour
    {
        public float lifeTime;
        CALRALIO_Timer lifeTimer;

        private void Awake()
        {
            lifeTimer = new CALRALIO_Timer().Wait(lifeTime);
        }

        private void Update()
        {
            if (lifeTimer.IfReady())
            {
                Destroy(gameObject);
            }
        }
    }
}
