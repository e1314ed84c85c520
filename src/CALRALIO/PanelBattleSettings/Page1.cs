/*
 * Runs the first battle-settings page. Two three-step progress bars choose round time (60, 90 or
 * 120) and spells in hand (4, 5 or 6), and two card slots let the player cycle the first and
 * second card through the spells array. OpenBattleSettings unlocks individual settings.
 * SetBattleSettings loads each stored value from ObjectReferences.openableSettings into its
 * control, and GetBattleSettings reads the current choice back as a string in the same format.
 * Activate and Deactivate slide the page through a MoveTo3DUI component, and ListenerMovingStop
 * finishes each slide according to the stored task.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

using CALRALIO.Core;
using CALRALIO.MainScene;
using CALRALIO.Types.SpellTypes;
using static CALRALIO.Settings.OpenableSettings;

namespace CALRALIO.PanelBattleSettings {

    public class Page1 : MonoBehaviour {

        /// <summary>
        /// Records which slide is running so ListenerMovingStop knows whether to announce
        /// activation or hide the page; NONE does neither.
        /// </summary>
        private enum Task { NONE, ACTIVATE, DEACTIVATE }

        #region variables

        /// <summary>
        /// Raised when the player touches something still locked, either a progress bar's closed
        /// level or a card arrow while customization is closed.
        /// </summary>
        public System.Action OnClosedClicked;
        /// <summary>
        /// Raised when a slide started by Activate reaches its target.
        /// </summary>
        public System.Action OnPageActivated;

        [SerializeField] private MainScene.Progressbar progressbarGameTimer;

        [SerializeField] private MainScene.Progressbar progressbarNumberOfSpells;

        [SerializeField] private Text gameTimerText;

        [Header("card1")]
        [SerializeField] private Image card1;

        [SerializeField] private ButtonController card1PrevButton;

        [SerializeField] private ButtonController card1NextButton;

        [Header("card2")]
        [SerializeField] private Image card2;

        [SerializeField] private ButtonController card2PrevButton;

        [SerializeField] private ButtonController card2NextButton;

        [SerializeField] private GameObject cardsCloseTitle;

        /// <summary>
        /// Hand preview images. UpdateCardsNumber shows the first N of them, and entries 0 and 1
        /// mirror the first and second card, so the array needs at least six entries.
        /// </summary>
        public Image[] cards;
        /// <summary>
        /// Cycle order for both card slots. FindSpell, FindPrevSpell and FindNextSpell all index
        /// into it and assume it is not empty.
        /// </summary>
        public Spell[] spells;

        /// <summary>
        /// Seconds for each timer bar level, indexed by selected level. SetBattleSettings and
        /// GetBattleSettings hard-code the same mapping, so all three must change together.
        /// </summary>
        private int[] progressbarGameTimerValues = { 60, 90, 120 };

        /// <summary>
        /// Hand size for each spells bar level, indexed by selected level, with the same mapping
        /// repeated in SetBattleSettings and GetBattleSettings.
        /// </summary>
        private int[] progressNumberOfSpellsValues = { 4, 5, 6 };

        [System.Serializable]
        public class Spell {
            public string caption;
            public SpellType spellType;
            public Sprite sprite;
        }

        /// <summary>
        /// Current card choices. Each one is checked in IfCardAvailable while the other slot's
        /// arrows are used, so cycling skips the spell held by the opposite slot.
        /// </summary>
        private SpellType firstCard;
        private SpellType secondCard;

        private Task task;

        /// <summary>
        /// Settings unlocked on this page. Add does not check for duplicates, and GetBattleSettings
        /// and IfAllOpened only test membership.
        /// </summary>
        private List<BattleSettings> OpenBattleSettingsList = new List<BattleSettings>();

        /// <summary>
        /// While true, a card arrow click also raises OnClosedClicked, throttled by the timer
        /// below.
        /// </summary>
        private bool cardsCustomizationClosed = true;

        private CALRALIO.Core.CALRALIO_Timer cardsCustomizationClosedClickTimer = new CALRALIO.Core.CALRALIO_Timer();
        /// <summary>
        /// Seconds the timer must wait after a closed-card notice before another can fire, so rapid
        /// clicks give one notice per 4 seconds.
        /// </summary>
        private float cardsCustomizationClosedClickDelay = 4F;

        #region Move
        MoveTo3DUI hashMoveTo3D;

        private float moveSpeed = CommonSettings.moveSpeedPanelBattlePageChange;
        #endregion Move

        #endregion variables

        #region CALRALIO.Core.MonoBehaviour
        /// <summary>
        /// Subscribing in Awake means the handler exists before Activate or Deactivate starts a
        /// move.
        /// </summary>
        void Awake () {
            GetMoveTo3D().OnMovingStop += ListenerMovingStop;
        }

        void Start () {
            progressbarGameTimer.OnValueChanged += ListenerProgressbarGameTimerValueChanged;
            progressbarNumberOfSpells.OnValueChanged += ListenerProgressbarNumberOfSpellsValueChanged;

            progressbarGameTimer.OnClosedReached += ListenerProgressbarClosedReached;
            progressbarNumberOfSpells.OnClosedReached += ListenerProgressbarClosedReached;

            card1PrevButton.OnClickEvent += ListenerCard1PrevButton;
            card1NextButton.OnClickEvent += ListenerCard1NextButton;
            card2PrevButton.OnClickEvent += ListenerCard2PrevButton;
            card2NextButton.OnClickEvent += ListenerCard2NextButton;

            // Shows the seconds for the bar's initial level; later changes arrive through
            // ListenerProgressbarGameTimerValueChanged.
            gameTimerText.text = progressbarGameTimerValues[progressbarGameTimer.GetSelectedLevel()].ToString();

            firstCard = ObjectReferences.openableSettings.GetFirstCard();
            secondCard = ObjectReferences.openableSettings.GetSecondCard();

            // FindSpell falls back to spells[0] when the stored type is not in the array.
            card1.sprite = FindSpell(firstCard).sprite;
            card2.sprite = FindSpell(secondCard).sprite;

            UpdateCardsNumber();
        }
        #endregion CALRALIO.Core.MonoBehaviour

        #region methods

        /// <summary>
        /// Places the page at x = 1900 * side and slides it to the origin, so side -1 starts it at
        /// -1900. SetActive runs first so that a hidden page can animate.
        /// </summary>
        public void Activate (int side) {
            task = Task.ACTIVATE;

            gameObject.SetActive(true);
            GetComponent<RectTransform>().anchoredPosition = new Vector3(1900 * side, 0);
            GetMoveTo3D().MoveToStart(new Vector3(0, 0), GetMoveSpeed(), true, false);
        }

        /// <summary>
        /// Slides the page to 1900 * side while keeping it active; ListenerMovingStop hides it when
        /// the move ends.
        /// </summary>
        public void Deactivate (int side) {
            task = Task.DEACTIVATE;

            gameObject.SetActive(true);
            GetMoveTo3D().MoveToStart(new Vector3(1900 * side, 0), GetMoveSpeed(), true, false);
        }

        /// <summary>
        /// Unlocks one setting. A progress bar gets one more level opened, and a card slot gets its
        /// image and arrows reset to a white tint. Other enum values change nothing here apart from
        /// the final IfAllOpened check.
        /// </summary>
        public void OpenBattleSettings (BattleSettings battleSettings) {
            switch (battleSettings) {
                case BattleSettings.MaxNumberOfSpellsInHandLevel1:
                    OpenBattleSettingsList.Add(BattleSettings.MaxNumberOfSpellsInHandLevel1);
                    progressbarNumberOfSpells.IncreaseClosedLevel(1);
                    break;
                case BattleSettings.RoundTimeLevel1:
                    OpenBattleSettingsList.Add(BattleSettings.RoundTimeLevel1);
                    progressbarGameTimer.IncreaseClosedLevel(1);
                    break;
                case BattleSettings.FirstCardCustomizationLevel1:

                    OpenBattleSettingsList.Add(BattleSettings.FirstCardCustomizationLevel1);
                    card1.color = new Color(1f, 1f, 1f);
                    card1PrevButton.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                    card1NextButton.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                    break;
                case BattleSettings.SecondCardCustomizationLevel1:

                    OpenBattleSettingsList.Add(BattleSettings.SecondCardCustomizationLevel1);
                    card2.color = new Color(1f, 1f, 1f);
                    card2PrevButton.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                    card2NextButton.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                    break;
            }

            // The shared locked title is hidden only after all four settings of this page are
            // unlocked.
            if (IfAllOpened()) {
                cardsCloseTitle.SetActive(false);
            }
        }

        /// <summary>
        /// Pushes one stored string into its control. For example, "90" becomes timer level 1. A
        /// number not listed leaves level 0, and a non-numeric string makes int.Parse throw.
        /// </summary>
        public void SetBattleSettings (BattleSettings battleSettings) {
            string bS = ObjectReferences.openableSettings.GetBattleSettingValue(battleSettings);

            int selectedLevel = 0;
            switch (battleSettings) {
                case BattleSettings.MaxNumberOfSpellsInHandLevel1:
                    switch (int.Parse(bS)) {
                        case 4: selectedLevel = 0; break;
                        case 5: selectedLevel = 1; break;
                        case 6: selectedLevel = 2; break;
                    }
                    progressbarNumberOfSpells.SetSelectedLevel(selectedLevel);
                    break;
                case BattleSettings.RoundTimeLevel1:
                    switch (int.Parse(bS)) {
                        case 60: selectedLevel = 0; break;
                        case 90: selectedLevel = 1; break;
                        case 120: selectedLevel = 2; break;
                    }
                    progressbarGameTimer.SetSelectedLevel(selectedLevel);
                    break;
                case BattleSettings.FirstCardCustomizationLevel1:
                    // The stored card name is parsed into a SpellType, and the setter then
                    // resolves it through FindSpell.
                    SetFirstCard(CALRALIO_Helper.ParseEnum<SpellType>(bS));
                    break;
                case BattleSettings.SecondCardCustomizationLevel1:
                    SetSecondtCard(CALRALIO_Helper.ParseEnum<SpellType>(bS));
                    break;
            }
        }

        /// <summary>
        /// Inverse of SetBattleSettings; for example, timer level 2 yields "120". A card setting
        /// returns this page's choice only once it is unlocked here; otherwise the stored value is
        /// passed through. An unhandled setting or level gives an empty string.
        /// </summary>
        public string GetBattleSettings (BattleSettings battleSettings) {
            int selectedLevel; 
            string battleSettingValue = string.Empty;
            
            switch (battleSettings) {
                case BattleSettings.MaxNumberOfSpellsInHandLevel1:
                    selectedLevel = progressbarNumberOfSpells.GetSelectedLevel();
                    switch (selectedLevel) {
                        case 0: battleSettingValue = "4"; break;
                        case 1: battleSettingValue = "5"; break;
                        case 2: battleSettingValue = "6"; break;
                    }
                    break;
                case BattleSettings.RoundTimeLevel1:
                    selectedLevel = progressbarGameTimer.GetSelectedLevel();
                    switch (selectedLevel) {
                        case 0: battleSettingValue = "60"; break;
                        case 1: battleSettingValue = "90"; break;
                        case 2: battleSettingValue = "120"; break;
                    }
                    break;
                case BattleSettings.FirstCardCustomizationLevel1:
                    battleSettingValue = (OpenBattleSettingsList.Contains(battleSettings)
                        ? firstCard.ToString()
                        : ObjectReferences.openableSettings.GetBattleSettingValue(battleSettings)
                    );
                    break;
                case BattleSettings.SecondCardCustomizationLevel1:
                    battleSettingValue = (OpenBattleSettingsList.Contains(battleSettings)
                        ? secondCard.ToString()
                        : ObjectReferences.openableSettings.GetBattleSettingValue(battleSettings)
                    );
                    break;
            }
            return battleSettingValue;
        }

        /// <summary>
        /// True only when each of the four settings handled by OpenBattleSettings has been
        /// unlocked.
        /// </summary>
        public bool IfAllOpened () {
            return
                OpenBattleSettingsList.Contains(BattleSettings.MaxNumberOfSpellsInHandLevel1) &&
                OpenBattleSettingsList.Contains(BattleSettings.RoundTimeLevel1) &&
                OpenBattleSettingsList.Contains(BattleSettings.FirstCardCustomizationLevel1) &&
                OpenBattleSettingsList.Contains(BattleSettings.SecondCardCustomizationLevel1)
                ;
        }        
        #endregion methods          

        #region listeners

        /// <summary>
        /// Completes a slide. After Activate it raises OnPageActivated, and after Deactivate it
        /// hides the page that was kept visible for the slide.
        /// </summary>
        private void ListenerMovingStop (MoveTo3DUI script) {
            if (task == Task.ACTIVATE) {
                if (OnPageActivated != null) {
                    OnPageActivated();
                }
            } else if (task == Task.DEACTIVATE) {
                gameObject.SetActive(false);
            }
        }

        private void ListenerProgressbarGameTimerValueChanged (Progressbar script) {
            gameTimerText.text = progressbarGameTimerValues[script.GetSelectedLevel()].ToString();
        }

        private void ListenerProgressbarNumberOfSpellsValueChanged (Progressbar script) {
            UpdateCardsNumber();
        }

        /// <summary>
        /// Hides every preview card, then shows the first N again, where N is the value for the
        /// spells bar level; level 1 shows cards[0] through cards[4].
        /// </summary>
        private void UpdateCardsNumber () {
            int cardsNumber = progressNumberOfSpellsValues[progressbarNumberOfSpells.GetSelectedLevel()];
            foreach (Image card in cards) {
                card.gameObject.SetActive(false);
            }

            for (int i = 0; i < cardsNumber; i++) {
                cards[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Both bars share this handler, and touching a locked level is reported through
        /// OnClosedClicked.
        /// </summary>
        private void ListenerProgressbarClosedReached (Progressbar script) {
            if (OnClosedClicked != null) {
                OnClosedClicked();
            }
        }

        private void ListenerCard1PrevButton () {
            // Gives the locked-customization notice at most once per delay window; the Wait call
            // starts the window.
            if (cardsCustomizationClosed && cardsCustomizationClosedClickTimer.IfReady()) {
                cardsCustomizationClosedClickTimer.Wait(cardsCustomizationClosedClickDelay);

                if (OnClosedClicked != null) {
                    OnClosedClicked();
                }
            }

            // Steps backward through spells, wrapping at the start, until IfCardAvailable accepts
            // a spell.
            Spell spell = FindPrevSpell(firstCard);
            while (!IfCardAvailable(spell, secondCard)) {
                spell = FindPrevSpell(spell.spellType);
            }

            SetFirstCard(spell.spellType);
        }

        private void ListenerCard1NextButton () {
            if (cardsCustomizationClosed && cardsCustomizationClosedClickTimer.IfReady()) {
                cardsCustomizationClosedClickTimer.Wait(cardsCustomizationClosedClickDelay);

                if (OnClosedClicked != null) {
                    OnClosedClicked();
                }
            }

            // Steps forward through spells, wrapping at the end, until IfCardAvailable accepts a
            // spell.
            Spell spell = FindNextSpell(firstCard);
            while (!IfCardAvailable(spell, secondCard)) {
                spell = FindNextSpell(spell.spellType);
            }

            SetFirstCard(spell.spellType);
        }

        /// <summary>
        /// A spell is rejected when it equals the other slot's card (unless that card is NONE). It
        /// is also rejected when it is the mass shield or mass speed spell and the matching
        /// IncreaseShieldSpell or IncreaseSpeedSpell setting is not opened or its stored value is
        /// not "true". The ternary returns the negation of this condition.
        /// </summary>
        private bool IfCardAvailable (Spell spell, SpellType otherCard) {
            return (otherCard != SpellType.NONE && otherCard == spell.spellType
                || (spell.spellType == SpellType.MASS_SHILD_INCREASE 
                    && (!ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.IncreaseShieldSpell) 
                    || ObjectReferences.openableSettings.GetBattleSettingValue(BattleSettings.IncreaseShieldSpell) != "true"))
                || (spell.spellType == SpellType.MASS_SPEED_INCREASE
                    && (!ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.IncreaseSpeedSpell)
                    || ObjectReferences.openableSettings.GetBattleSettingValue(BattleSettings.IncreaseSpeedSpell) != "true"))
            ) ? false : true;
        }

        /// <summary>
        /// Takes the type from the Spell that FindSpell returns, so an unknown type becomes
        /// spells[0]. The slot image and the hand preview cards[0] are updated together.
        /// </summary>
        public void SetFirstCard(SpellType spellType) {
            Spell spell = FindSpell(spellType);

            firstCard = spell.spellType;
            card1.sprite = spell.sprite;

            cards[0].sprite = spell.sprite;
        }        

        private void ListenerCard2PrevButton () {
            if (cardsCustomizationClosed && cardsCustomizationClosedClickTimer.IfReady()) {
                cardsCustomizationClosedClickTimer.Wait(cardsCustomizationClosedClickDelay);

                if (OnClosedClicked != null) {
                    OnClosedClicked();
                }
            }

            // Same search as for card 1, but it avoids the first card.
            Spell spell = FindPrevSpell(secondCard);
            while (!IfCardAvailable(spell, firstCard)) {
                spell = FindPrevSpell(spell.spellType);
            }

            SetSecondtCard(spell.spellType);
        }

        private void ListenerCard2NextButton () {
            if (cardsCustomizationClosed && cardsCustomizationClosedClickTimer.IfReady()) {
                cardsCustomizationClosedClickTimer.Wait(cardsCustomizationClosedClickDelay);

                if (OnClosedClicked != null) {
                    OnClosedClicked();
                }
            }

            Spell spell = FindNextSpell(secondCard);
            while (!IfCardAvailable(spell, firstCard)) {
                spell = FindNextSpell(spell.spellType);
            }

            SetSecondtCard(spell.spellType);
        }

        /// <summary>
        /// Mirror of SetFirstCard for the second slot and the preview cards[1].
        /// </summary>
        public void SetSecondtCard (SpellType spellType) {
            Spell spell = FindSpell(spellType);

            secondCard = spell.spellType;
            card2.sprite = spell.sprite;

            cards[1].sprite = spell.sprite;
        }

        /// <summary>
        /// Finds the index of the type, or 0 if absent, then moves one back with wraparound; in a
        /// five-spell array, index 0 gives spells[4].
        /// </summary>
        private Spell FindPrevSpell (SpellType spellType) {
            int index = 0;
            for (int i = 0; i < spells.Length; i++) {
                if (spells[i].spellType == spellType) {
                    index = i;
                    break;
                }
            }

            index--;
            if (index < 0) {
                index = spells.Length - 1;
            }

            return spells[index];
        }

        /// <summary>
        /// Moves one forward with wraparound, so index 4 of five gives spells[0]. An absent type
        /// counts as index 0 and so returns spells[1].
        /// </summary>
        private Spell FindNextSpell (SpellType spellType) {
            int index = 0;
            for (int i = 0; i < spells.Length; i++) {
                if (spells[i].spellType == spellType) {
                    index = i;
                    break;
                }
            }

            index++;
            if (index == spells.Length) {
                index = 0;
            }

            return spells[index];
        }

        /// <summary>
        /// Linear lookup that returns the first Spell with this type, or spells[0] when none
        /// matches.
        /// </summary>
        private Spell FindSpell (SpellType spellType) {
            int index = 0;
            for (int i = 0; i < spells.Length; i++) {
                if (spells[i].spellType == spellType) {
                    index = i;
                    break;
                }
            }

            return spells[index];
        }

        #endregion listeners


        public float GetMoveSpeed () {
            return this.moveSpeed;
        }

        /// <summary>
        /// Caches the MoveTo3DUI and adds one if none is attached, so Awake, Activate and
        /// Deactivate all use the same mover.
        /// </summary>
        MoveTo3DUI GetMoveTo3D () {
            if (hashMoveTo3D == null) hashMoveTo3D = GetComponent<MoveTo3DUI>();
            if (hashMoveTo3D == null) hashMoveTo3D = gameObject.AddComponent<MoveTo3DUI>();
            return hashMoveTo3D;
        }
    }
}
