/*
 * Connects the in-game control buttons to panel events and slides some of the buttons on and off
 * screen. Initialize subscribes the restart, settings and give-up buttons through NGUI onClick
 * lists, and the pause button through its OnClickAction. Each listener then raises the matching
 * event if anything has subscribed. The Show and Hide methods move a button to a fixed local x
 * while keeping its current y, and the pause button switches between a pause look and a pulsing
 * resume look.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
    public class ExtraPanel : Panel
    {
        public delegate void ButtonClickAction();
        public UIButton restartButton;
        public ButtonNguiScaleController pauseButton;
        public UIButton settingsButton;
        public UIButton giveUpButton;
        public UISprite pauseBackground;
        public event ButtonClickAction OnRestartButtonClick;
        public event ButtonClickAction OnPauseButtonClick;
        public event ButtonClickAction OnSettingsButtonClick;
        public event ButtonClickAction OnGiveUpButtonClick;

        protected override void InitializeInherit()
        {
            // Each call adds another handler to every button, so running Initialize twice makes
            // every event fire twice per click.
            restartButton.onClick.Add(new EventDelegate(ListenerRestartButtonClick));
            pauseButton.OnClickAction += ListenerPauseButtonClick;
            settingsButton.onClick.Add(new EventDelegate(ListenerSettingsButtonClick));
            giveUpButton.onClick.Add(new EventDelegate(ListenerGiveUpButtonClick));
        }

        public void ListenerGiveUpButtonClick()
        {
            if (OnGiveUpButtonClick != null)
            {
                OnGiveUpButtonClick();
            }
        }

        public void ListenerRestartButtonClick()
        {
            if (OnRestartButtonClick != null)
            {
                OnRestartButtonClick();
            }
        }

        public void ListenerPauseButtonClick(ButtonNguiScaleController script)
        {
            if (OnPauseButtonClick != null)
            {
                OnPauseButtonClick();
            }
        }

        public void ListenerSettingsButtonClick()
        {
            if (OnSettingsButtonClick != null)
            {
                OnSettingsButtonClick();
            }
        }

        public void ShowGiveUpButton()
        {
            MoveTo3D moveToScript = giveUpButton.GetComponent<MoveTo3D>();
            // The button moves only along x: the give-up button goes to x 90 to show and to -224
            // to hide, keeping whatever y it has now.
            moveToScript.MoveToStart(new Vector3(90, moveToScript.GetTransform().localPosition.y), 1000, true, false);
        }

        public void HideGiveUpButton()
        {
            MoveTo3D moveToScript = giveUpButton.GetComponent<MoveTo3D>();
            moveToScript.MoveToStart(new Vector3(-224, moveToScript.GetTransform().localPosition.y), 1000, true, false);
        }

        public void ShowSettingsButton()
        {
            MoveTo3D moveToScript = settingsButton.GetComponent<MoveTo3D>();
            moveToScript.MoveToStart(new Vector3(15, moveToScript.GetTransform().localPosition.y), 1000, true, false);
        }

        public void HideSettingsButton()
        {
            MoveTo3D moveToScript = settingsButton.GetComponent<MoveTo3D>();
            moveToScript.MoveToStart(new Vector3(-131, moveToScript.GetTransform().localPosition.y), 1000, true, false);
        }

        public void ShowResumeButton()
        {
            pauseBackground.spriteName = "ButtonPlay";

            // In tutorial mode only the sprite changes; otherwise the pause button pulses every 2
            // seconds until ShowPauseButton stops it.
            if (ObjectReferences.gameModule.IfTutorialMode() == false)
            {
                pauseButton.AttractAttentionAnimationStart(2.0f);
            }
        }

        public void ShowPauseButton()
        {
            pauseBackground.spriteName = "ButtonPause";
            pauseButton.AttractAttentionAnimationStop();
        }
    }
}
