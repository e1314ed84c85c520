/*
 * Drives a level selector bar. values holds one entry per level with its scroll X position and
 * texts, closeLevel marks how many levels count as open, and selectedLevel is the one shown. Arrow
 * clicks move selectedLevel among the open levels and raise OnClosedReached when right is pressed
 * at the last open level. UpdateScrollPosition moves the scroll marker, resizes the active
 * foreground and raises OnValueChanged, while UpdateState tints the texts and sizes the passive
 * foreground. Awake and IncreaseClosedLevel both load the defaults on first use, so an early
 * IncreaseClosedLevel adds to the defaults instead of being overwritten.
 */
using UnityEngine;
using CALRALIO.Core;
using System;
using UnityEngine.UI;

namespace CALRALIO.MainScene
{
    public class Progressbar : MonoBehaviour
    {
        [System.Serializable]
        public class ValuesHolder
        {
            public float scrollPositionX;
            public Text[] text;
        }

        public Action<Progressbar> OnValueChanged;
        public Action<Progressbar> OnClosedReached;

        [SerializeField]
        private RectTransform foregroundActive;
        [SerializeField]
        private RectTransform foregroundPassive;
        [SerializeField]
        private Transform scroll;
        [SerializeField]
        private ButtonController arrowLeft;
        [SerializeField]
        private ButtonController arrowRight;
        [SerializeField]
        [Header("Values")]
        private int defaultClosed;
        [SerializeField]
        private int defaultSelected;
        [SerializeField]
        private Text closedText;
        [SerializeField]
        private ValuesHolder[] values;
        [Header("Active Progress Bar")]
        [SerializeField]
        private float extraXbeforeClosedValue;
        [SerializeField]
        private float maxActivePosX;

        private Color disabledColor = new Color(0.35f, 0.35f, 0.35f);
        private Color enabledColor = Color.white;

        /// <summary>
        /// Guards the one-time load of defaultClosed and defaultSelected, which is shared by Awake
        /// and IncreaseClosedLevel, whichever runs first.
        /// </summary>
        private bool levelInitialized;

        /// <summary>
        /// Entries with an index below this value are shown enabled. Reaching values.Length hides
        /// the passive bar and the closed text.
        /// </summary>
        private int closeLevel = 0;
        private int selectedLevel = 0;

        private void Awake()
        {
            arrowLeft.OnClickEvent += ArrowLeftClickEvent;
            arrowRight.OnClickEvent += ArrowRightClickEvent;
            // Runs before the defaults load, using selectedLevel's earlier value. UpdateState
            // repeats it afterwards with the defaults, and values must not be empty.
            UpdateScrollPosition();
            if (!levelInitialized)
            {
                levelInitialized = true;
                closeLevel = defaultClosed;
                selectedLevel = defaultSelected;
            }
            UpdateState();
        }

        public void IncreaseClosedLevel(int value)
        {
            if (!levelInitialized)
            {
                levelInitialized = true;
                closeLevel = defaultClosed;
                selectedLevel = defaultSelected;
            }
            // There is no upper bound here; UpdateState treats any value at or above values.Length
            // as all levels open.
            closeLevel += value;
            UpdateState();
        }

        public void UpdateState()
        {
            // While some levels are still closed, the passive bar width is maxActivePosX minus the
            // first closed level's X, plus 90. For example, 800 and 300 give 590.
            if (closeLevel < values.Length)
            {
                closedText.color = disabledColor;
                foregroundPassive.sizeDelta = new Vector2(maxActivePosX - values[closeLevel].scrollPositionX + 90f, foregroundActive.sizeDelta.y) ;
            }
            else
            {
                // With all levels open, the passive bar and closed text are hidden.
                foregroundPassive.gameObject.SetActive(false);
                closedText.gameObject.SetActive(false);
            }

            for (var i = 0; i < values.Length; i++)
            {
                var holder = values[i];

                // With closeLevel 2, entries 0 and 1 get enabledColor and the rest get
                // disabledColor.
                var newColor = i < closeLevel ? enabledColor : disabledColor;
                for (var e = 0; e < holder.text.Length; e++)
                {
                    holder.text[e].color = newColor;
                }
            }
            UpdateScrollPosition();
        }

        public int GetSelectedLevel()
        {
            return selectedLevel;
        }

        /// <summary>
        /// There is no range check, so a value outside values throws when UpdateScrollPosition
        /// indexes the array.
        /// </summary>
        public void SetSelectedLevel(int value)
        {
            selectedLevel = value;
            UpdateScrollPosition();
        }

        private void ArrowLeftClickEvent()
        {
            // Left stops at level 0.
            if (selectedLevel > 0)
            {
                selectedLevel--;
                UpdateScrollPosition();
            }
        }

        private void ArrowRightClickEvent()
        {
            // Right advances only while the next level is below closeLevel and inside values. For
            // example, with closeLevel 3 and five values, 0 goes to 1 and then 2; at 2 it raises
            // OnClosedReached instead, but not at the last entry.
            if (selectedLevel < closeLevel - 1)
            {
                if (selectedLevel < values.Length - 1)
                {
                    selectedLevel++;
                    UpdateScrollPosition();
                }
            }
            else
            {
                if (selectedLevel < values.Length - 1 && OnClosedReached != null)
                {
                    OnClosedReached(this);
                }
            }
        }

        /// <summary>
        /// The active bar width has three cases, and the last-entry check comes first. At the last
        /// entry the bar fills to maxActivePosX. At the last open level it extends past the marker
        /// by extraXbeforeClosedValue. Otherwise it stops 20 short, so a marker at 300 gives 280.
        /// </summary>
        private void UpdateScrollPosition()
        {
            var holder = values[selectedLevel];

            scroll.localPosition = new Vector2(holder.scrollPositionX, scroll.localPosition.y);

            if (selectedLevel == values.Length - 1)
            {
                foregroundActive.sizeDelta = new Vector2(maxActivePosX, foregroundActive.sizeDelta.y);
            } else if (selectedLevel == closeLevel - 1)
            {
                foregroundActive.sizeDelta = new Vector2(scroll.localPosition.x + extraXbeforeClosedValue, foregroundActive.sizeDelta.y);
            }
            else
            {
                foregroundActive.sizeDelta = new Vector2(scroll.localPosition.x - 20f, foregroundActive.sizeDelta.y);
            }

            // Raised on every call, including those from Awake, UpdateState and SetSelectedLevel,
            // not only on arrow clicks.
            if (OnValueChanged != null)
            {
                OnValueChanged(this);
            }
        }
    }
}
