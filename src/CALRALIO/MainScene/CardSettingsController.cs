/*
 * Represents one selectable card entry with an icon and a checkbox. It relays its
 * ButtonController's click to OnClickEvent, passing itself as the argument. Selection is kept in
 * the checkbox sprite and the closed state in a public field.
 */
using CALRALIO.Core;
using CALRALIO.Types;
using SpellTypes = CALRALIO.Types.SpellTypes;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CALRALIO.MainScene
{
    public class CardSettingsController : MonoBehaviour
    {
        public Action<CardSettingsController>   OnClickEvent;

        [SerializeField]
        private Image                           icon;

        [SerializeField]
        private Image                           checkBox;

        public bool                             required    = false;

        public SpellTypes.SpellType             spellType;

        public bool                             closed      = false;


        /// <summary>
        /// Needs a ButtonController on the same object; the subscription is made once, here.
        /// </summary>
        private void Awake()
        {
            ButtonController buttonController = this.GetComponent<ButtonController>();
            
            buttonController.OnClickEvent += this.ListenerClickEvent;
        }
        
        private void ListenerClickEvent()
        {
            if(this.OnClickEvent != null)
            {
                this.OnClickEvent(this);
            }
        }

        public bool IfRequired()
        {
            return this.required;
        }

        public bool IfClosed()
        {
            return this.closed;
        }
        
        public void UnClose()
        {
            // Restores full white on both the icon and the checkbox.
            this.icon.color = new Color(1f, 1f, 1f);
            
            this.checkBox.color = new Color(1f, 1f, 1f);

            this.closed = false;
        }
        
        public bool IfSelected()
        {
            // Selection is read from the sprite's asset name, so any sprite not named
            // "CheckBoxUnchecked" counts as selected.
            return this.checkBox.sprite.name != "CheckBoxUnchecked";
        }

        public void UnSelect()
        {
            this.checkBox.sprite = ObjectReferences.commonSettings.checkBoxUncheckedSprite;
        }

        public void Select()
        {
            this.checkBox.sprite = ObjectReferences.commonSettings.checkBoxSprite;
        }
    }
}
