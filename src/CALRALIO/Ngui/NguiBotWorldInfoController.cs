/*
 * Drives a bot's world overlay: a health slider and a rank sprite, plus switching the whole object
 * on and off. Activate and Show do the same thing, and so do Deactivate and Hide. Nothing here
 * hides the rank sprite once SetRank has shown it.
 */
using CALRALIO.Core;
using UnityEngine;


namespace CALRALIO.Ngui
{
    public class NguiBotWorldInfoController : MonoBehaviour
    {
        public UISlider healthSlider;
        public UISprite uiSpriteRank;
        

        private GameObject hashGameObject;
        private Transform hashTransform;

        public void SetName(string value)
        {
            
        }

        public void SetRank(string rank,Color color)
        {
            // An empty rank returns early and leaves the rank sprite as it was, visible or hidden.
            if (rank == string.Empty)
            {
                return;
            }

            uiSpriteRank.gameObject.SetActive(true);
            uiSpriteRank.spriteName = rank;
            uiSpriteRank.color = color;
        }

        public void SetHealth(float value)
        {
            // The value is passed straight to the slider; NGUI sliders take values from 0 to 1.
            healthSlider.value = value;
        }


        public void Activate()
        {
            GetGameObject().SetActive(true);
        }

        public void Deactivate()
        {
            GetGameObject().SetActive(false);
        }

        public void Show()
        {
            GetGameObject().SetActive(true);
        }

        public void Hide()
        {
            GetGameObject().SetActive(false);
        }

        public GameObject GetGameObject()
        {
            return hashGameObject ?? (hashGameObject = gameObject);
        }

        public Transform GetTransform()
        {
            return hashTransform ?? (hashTransform = transform);
        }
    }
}
