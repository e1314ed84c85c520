/*
 * Main menu panel. InitializeInherit wires the menu buttons, and each click becomes one
 * OnButtonClick call carrying a ButtonType, so the owner handles menu actions in one place. Clicks
 * on the present and earn-achievement buttons are dropped while their cooldown controllers report
 * disabled. Purchase buttons are hidden after a completed purchase, through a GameEngineBase
 * action added in InitializeInherit and removed in DestroyInherit, or on request through
 * DisablePurchaseButtons. ProcessSomeButtons and EnableTutorialFirstLaunch reshape the layout.
 */
using System;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainScene;

namespace CALRALIO 
{
    namespace MainMenuScene
    {
        public class PanelMainMenu : PanelBase
        {
            /// <summary>
            /// Single callback for all menu buttons; the ButtonType argument tells which button was
            /// clicked.
            /// </summary>
            public Action<ButtonType>             OnButtonClick;

            [SerializeField]
            ButtonController                      buttonShowBattleSettings;
            [SerializeField]
            ButtonScaleController                 buttonTournametNew;
            [SerializeField]
            ButtonScaleController                 buttonSelectTeam;
            [SerializeField]
            ButtonScaleController                 buttonTournamet;
            [SerializeField]
            ButtonScaleController                 buttonQuickBattle;
            [SerializeField]
            ButtonScaleController                 buttonAchievements;
            [SerializeField]
            ButtonScaleController                 buttonPresent;
            /// <summary>
            /// The in-app buttons handle their own clicks and are not wired here.
            /// </summary>
            [SerializeField]
            InAppButtonController                 inAppNoAds;
            [SerializeField]
            InAppButtonController                 inAppInfinity;

            [Header("Earn Achievement")]
            [SerializeField]
            ButtonScaleController                 buttonEarnAchievement;
            [SerializeField]
            ButtonEarnAchievementController       buttonEarnAchievementController;
            [SerializeField]
            ButtonPresentController               buttonPresentController;





            protected override void InitializeInherit(GameEngineToken token)
            {
                buttonShowBattleSettings.OnClickEvent               += ListenerButtonShowBattleSettingsClick;
                buttonTournametNew.OnClickEvent                     += ListenerButtonTournametNewClick;
                buttonTournamet.OnClickEvent                        += ListenerButtonTournametClick;
                buttonQuickBattle.OnClickEvent                      += ListenerButtonQuickBattleClick;
                buttonAchievements.OnClickEvent                     += ListenerButtonAchievementsClick;
                buttonPresent.OnClickEvent                          += ListenerButtonPresentClick;

                buttonEarnAchievement.OnClickEvent                  += ListenerButtonEarnAchievementClick;
                buttonSelectTeam.OnClickEvent                       += ListenerButtoneSelectTeamClick;

                // Paired with the removal in DestroyInherit so the engine stops calling this panel
                // once it is destroyed.
                GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction += ListenerInAppPurchaseCompletedAction;
            }



            protected override void DestroyInherit(GameEngineToken token)
            {
                GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction -= ListenerInAppPurchaseCompletedAction;
            }



            protected override void EnableInherit()
            {
            }



            protected override void DisableInherit()
            {
            }





            /// <summary>
            /// With a flag set, the main button moves to x = -250 to share its row with the extra
            /// button; without it, the main button is centred and the extra button is hidden.
            /// Buttons hidden here are not shown again.
            /// </summary>
            public void ProcessSomeButtons(bool newTournamentMatch, bool quickMatchSelectTeam)
            {
                if(newTournamentMatch)
                {
                    buttonTournamet.GetRectTransform().anchoredPosition = new Vector2(-250f, -5f);
                }
                else
                {
                    buttonTournamet.GetRectTransform().anchoredPosition = new Vector2(0f, -5f);
                    buttonTournametNew.GetGameObject().SetActive(false);
                }

                if(quickMatchSelectTeam)
                {
                    buttonQuickBattle.GetRectTransform().anchoredPosition = new Vector2(-250f, -195f);
                }
                else
                {
                    buttonQuickBattle.GetRectTransform().anchoredPosition = new Vector2(0f, -195f);
                    buttonSelectTeam.GetGameObject().SetActive(false);
                }
            }



            /// <summary>
            /// Leaves only quick battle and select team visible for the first-launch tutorial.
            /// </summary>
            public void EnableTutorialFirstLaunch()
            {
                buttonShowBattleSettings.GetGameObject().SetActive(false);
                buttonTournametNew.GetGameObject().SetActive(false);
                buttonTournamet.GetGameObject().SetActive(false);
                buttonAchievements.GetGameObject().SetActive(false);
                buttonPresent.GetGameObject().SetActive(false);
                buttonEarnAchievement.GetGameObject().SetActive(false);

                inAppNoAds.GetGameObject().SetActive(false);
                inAppInfinity.GetGameObject().SetActive(false);
            }



            /// <summary>
            /// infinity hides both purchase buttons, no_ads_and_no_internet hides only the no-ads
            /// one, and other types change nothing.
            /// </summary>
            public void DisablePurchaseButtons(InAppViewController.InAppTypes inAppTypes)
            {
                switch(inAppTypes)
                {
                    case InAppViewController.InAppTypes.infinity:
                        inAppNoAds.GetGameObject().SetActive(false);
                        inAppInfinity.GetGameObject().SetActive(false);
                        break;

                    case InAppViewController.InAppTypes.no_ads_and_no_internet:
                        inAppNoAds.GetGameObject().SetActive(false);
                        break;
                }
            }



            public ButtonScaleController GetButtonAchievements()
            {
                return buttonAchievements;
            }



            void ListenerButtonShowBattleSettingsClick()
            {
                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonShowBattleSettings);
                }
            }



            void ListenerButtonTournametNewClick()
            {
                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonTournametNew);
                }
            }



            void ListenerButtonTournametClick()
            {
                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonTournamet);
                }
            }



            void ListenerButtonQuickBattleClick()
            {
                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonQuickBattle);
                }
            }



            void ListenerButtonAchievementsClick()
            {
                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonAchievements);
                }
            }



            void ListenerButtoneSelectTeamClick()
            {
                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonSelectTeam);
                }
            }



            void ListenerButtonPresentClick()
            {
                // A click during the cooldown is ignored.
                if(buttonPresentController.IfButtonEnable() == false)
                {
                    return;
                }

                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonPresent);
                }
            }



            void ListenerButtonEarnAchievementClick()
            {
                // A click during the cooldown is ignored.
                if(buttonEarnAchievementController.IfButtonEnable() == false)
                {
                    return;
                }

                if(OnButtonClick != null)
                {
                    OnButtonClick(ButtonType.buttonEarnAchievement);
                }
            }



            public ButtonEarnAchievementController GetButtonEarnAchievementController()
            {
                return buttonEarnAchievementController;
            }



            public ButtonPresentController GetButtonPresentController()
            {
                return buttonPresentController;
            }





            /// <summary>
            /// Uses the same mapping as DisablePurchaseButtons, applied when the engine reports a
            /// completed purchase.
            /// </summary>
            void ListenerInAppPurchaseCompletedAction(InAppViewController.InAppTypes inAppTypes)
            {
                switch(inAppTypes)
                {
                    case InAppViewController.InAppTypes.no_ads_and_no_internet:
                        inAppNoAds.GetGameObject().SetActive(false);
                        break;

                    case InAppViewController.InAppTypes.infinity:
                        inAppNoAds.GetGameObject().SetActive(false);
                        inAppInfinity.GetGameObject().SetActive(false);
                        break;
                }
            }





            /// <summary>
            /// The values are fixed explicitly, from 0 to 7.
            /// </summary>
            public enum ButtonType
            {
                buttonShowBattleSettings = 0, 
                buttonTournametNew       = 1, 
                buttonTournamet          = 2, 
                buttonQuickBattle        = 3, 
                buttonAchievements       = 4, 
                buttonPresent            = 5, 
                buttonEarnAchievement    = 6, 
                buttonSelectTeam         = 7,
            } 
        }
    }
}
