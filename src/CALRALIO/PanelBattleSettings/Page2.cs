/*
 * Runs the second battle-settings page, a set of CardSettingsController cards where the mass
 * shield and mass speed increase spells can be unlocked and toggled. OpenBattleSettings unlocks a
 * card and hides its locked caption. SetBattleSettings selects or unselects the card from the
 * stored "true"/"false" string, and GetBattleSettings writes the selection back in the same form.
 * Card clicks are routed to a warning, a locked notice or the owner's callback, and Activate and
 * Deactivate slide the page through a MoveTo3DUI as the first page does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CALRALIO.Types.SpellTypes;
using static CALRALIO.Settings.OpenableSettings;
using CALRALIO.Core;
using CALRALIO.MainScene;

namespace CALRALIO.PanelBattleSettings {

    public class Page2 : MonoBehaviour {
        /// <summary>
        /// Tells ListenerMovingStop whether the finished slide was an activation or a deactivation.
        /// </summary>
        private enum Task { NONE, ACTIVATE, DEACTIVATE }

        #region variables

        /// <summary>
        /// Raised when a still-locked card is clicked.
        /// </summary>
        public System.Action OnClosedCardClickEvent;

        /// <summary>
        /// Receives the clicked card when it is neither required nor locked.
        /// </summary>
        public System.Action<CALRALIO.MainScene.CardSettingsController> OnCardSettingsControllerClickEvent;

        public System.Action OnPageActivated;

        [Header("Card close text")]
        [SerializeField] private GameObject closedTextIncreaseSpeed;
        [SerializeField] private GameObject closedTextIncreaseShield;

        [SerializeField] private CardSettingsController[] cards;

        [SerializeField] private AttentionController attentionController;

        private Task task;

        #region Move
        MoveTo3DUI hashMoveTo3D;

        private float moveSpeed = CommonSettings.moveSpeedPanelBattlePageChange;
        #endregion Move


        /// <summary>
        /// Spell settings unlocked on this page; only IfAllOpened reads the list.
        /// </summary>
        private List<BattleSettings> OpenBattleSettingsList = new List<BattleSettings>();

        #endregion variables

        #region CALRALIO.Core.MonoBehaviour
        void Awake () {
            GetMoveTo3D().OnMovingStop += ListenerMovingStop;
        }

        /// <summary>
        /// Every card gets the same handler, which receives the card that was clicked.
        /// </summary>
        void Start () {
            foreach (var card in cards) {
                card.OnClickEvent += ListenerCardClickEvent;
            }

        }
        #endregion CALRALIO.Core.MonoBehaviour

        #region methods

        public void Activate (int side) {
            task = Task.ACTIVATE;

            gameObject.SetActive(true);
            GetComponent<RectTransform>().anchoredPosition = new Vector3(1900 * side, 0);
            GetMoveTo3D().MoveToStart(new Vector3(0, 0), GetMoveSpeed(), true, false);
        }

        public void Deactivate (int side) {
            task = Task.DEACTIVATE;

            gameObject.SetActive(true);
            GetMoveTo3D().MoveToStart(new Vector3(1900 * side, 0), GetMoveSpeed(), true, false);
        }

        /// <summary>
        /// Each case needs a card of the matching spell type in cards. Without one, FirstOrDefault
        /// returns null and the UnClose call throws.
        /// </summary>
        public void OpenBattleSettings (BattleSettings battleSettings) {
            switch (battleSettings) {
                case BattleSettings.IncreaseShieldSpell:
                    OpenBattleSettingsList.Add(BattleSettings.IncreaseShieldSpell);
                    closedTextIncreaseShield.SetActive(false);
                    cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SHILD_INCREASE).UnClose();
                    break;
                case BattleSettings.IncreaseSpeedSpell:
                    OpenBattleSettingsList.Add(BattleSettings.IncreaseSpeedSpell);
                    closedTextIncreaseSpeed.SetActive(false);
                    cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SPEED_INCREASE).UnClose();
                    break;
            }
        }

        /// <summary>
        /// Any stored value other than exactly "true" unselects the card, including an empty string
        /// or a different letter case.
        /// </summary>
        public void SetBattleSettings (BattleSettings battleSettings) {
            string bS = ObjectReferences.openableSettings.GetBattleSettingValue(battleSettings);
        
            switch (battleSettings) {
                case BattleSettings.IncreaseShieldSpell:
                    if (bS == "true")
                        cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SHILD_INCREASE).Select();
                    else 
                        cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SHILD_INCREASE).UnSelect();
                    break;
                case BattleSettings.IncreaseSpeedSpell:
                    if (bS == "true")
                        cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SPEED_INCREASE).Select();
                    else
                        cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SPEED_INCREASE).UnSelect();
                    break;
            }
        }

        /// <summary>
        /// Settings other than the two spells give an empty string.
        /// </summary>
        public string GetBattleSettings (BattleSettings battleSettings) {
            string bS = String.Empty;
            
            switch (battleSettings) {
                case BattleSettings.IncreaseShieldSpell:
                    bS = cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SHILD_INCREASE).IfSelected() ? "true" : "false";
                    break;
                case BattleSettings.IncreaseSpeedSpell:
                    bS = cards.FirstOrDefault(c => c.spellType == SpellType.MASS_SPEED_INCREASE).IfSelected() ? "true" : "false";
                    break;
            }
            return bS;
        }

        /// <summary>
        /// True once both spell settings have been unlocked on this page.
        /// </summary>
        public bool IfAllOpened () {
            return (
                OpenBattleSettingsList.Contains(BattleSettings.IncreaseShieldSpell) &&
                OpenBattleSettingsList.Contains(BattleSettings.IncreaseSpeedSpell)
            );
        }
        #endregion methods          

        #region listeners

        private void ListenerMovingStop (MoveTo3DUI script) {
            if (task == Task.ACTIVATE) {
                if (OnPageActivated != null) {
                    OnPageActivated();
                }
            } else if (task == Task.DEACTIVATE) {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The order of checks matters. A required card shows the attention message even if it is
        /// also closed, and a closed card never reaches OnCardSettingsControllerClickEvent.
        /// </summary>
        private void ListenerCardClickEvent (CardSettingsController card) {
            if (card.IfRequired()) {
                attentionController.Show();
            } else if (card.IfClosed()) {
                if (OnClosedCardClickEvent != null) {
                    OnClosedCardClickEvent();
                }
            } else {
                if (OnCardSettingsControllerClickEvent != null) {
                    OnCardSettingsControllerClickEvent(card);
                }
            }
        }
        #endregion listeners

        public float GetMoveSpeed () {
            return this.moveSpeed;
        }

        /// <summary>
        /// Caches the MoveTo3DUI and adds one if missing, so the Awake subscription and the slides
        /// share the same mover.
        /// </summary>
        MoveTo3DUI GetMoveTo3D () {
            if (hashMoveTo3D == null) hashMoveTo3D = GetComponent<MoveTo3DUI>();
            if (hashMoveTo3D == null) hashMoveTo3D = gameObject.AddComponent<MoveTo3DUI>();
            return hashMoveTo3D;
        }
    }
}
