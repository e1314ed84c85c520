/*
 * Sets the name of an inspector-assigned NGUI sprite, which chooses the atlas image it shows.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
    public class NguiAchievementController : MonoBehaviour
    {
        [SerializeField]
        private UISprite sprite;

        public void SetSprite(string value)
        {

            sprite.spriteName = value;
        }
    }
}
