/*
 * Shows one pooled kill-feed entry. Activate places it at a local position, sets its text and top
 * gradient colour, tints the icon according to the kill status, and starts a life timer. Update
 * deactivates the entry when the timer is ready. Deactivate hides the object and raises
 * OnDeactivateEvent so the owner can react, and the pool reads PoolIfObjectActive.
 */
using CALRALIO.Core;
using UnityEngine;


using PoolManager = CALRALIO.Core.PoolManager;

namespace CALRALIO.Ngui
{
    public class NguiKillInfo : MonoBehaviour, PoolManager.IPoolObject
    {
        public delegate void NguiKillInfoDelegate(NguiKillInfo script);

        public event NguiKillInfoDelegate OnDeactivateEvent;

        public UILabel label;
        public UISprite icon;

        private bool isActive;
        private CALRALIO_Timer lifeTimer;

        private Transform hashTransform;
        private GameObject hashGameObject;


        private void Update()
        {
            if (lifeTimer != null && lifeTimer.IfReady())
            {
                Deactivate();
                // Clearing the timer makes sure the expiry is handled only once for each Activate.
                lifeTimer = null;
            }
        }

        public void Activate(float lifeTime, Color color, Vector3 localPosition, string text, KillInfoPanel.KillInfoStatus killInfoStatus)
        {
            isActive = true;
            lifeTimer = new CALRALIO_Timer().Wait(lifeTime);

            GetTransform().localPosition = localPosition;
            // A status other than these three leaves the icon colour as it was from the entry's
            // previous use.
            switch (killInfoStatus)
            {
                case KillInfoPanel.KillInfoStatus.STATE_0:
                    icon.color = new Color(1,1,1);
                    break;
                case KillInfoPanel.KillInfoStatus.STATE_1:
                    icon.color = new Color(1, 0.6f, 0.6f);
                    break;
                case KillInfoPanel.KillInfoStatus.STATE_2:
                    icon.color = new Color(1, 0, 0);
                    break;

            }
            // Only the top gradient colour is set; the bottom colour is left as it was.
            label.gradientTop = color;
            label.text = text;

            GetGameObject().SetActive(true);
        }

        /// <summary>
        /// Public, so the entry can also be removed early. OnDeactivateEvent is raised on every
        /// call, even if the entry is already inactive.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            GetGameObject().SetActive(false);

            if (OnDeactivateEvent != null)
            {
                OnDeactivateEvent.Invoke(this);
            }
        }

        public Transform GetTransform()
        {
            return hashTransform ?? (hashTransform = transform);
        }

        public GameObject GetGameObject()
        {
            return hashGameObject ?? (hashGameObject = gameObject);
        }

        public bool PoolIfObjectActive()
        {
            return isActive;
        }
    }
}
