/*
 * Animated purchase dialog that offers one chosen purchase type on its first button and the
 * infinity purchase on its second. Activate slides it in from y 1350 to the centre, listens for
 * completed purchases and shows the description for the chosen type. Deactivate unsubscribes and
 * slides it back, and when that movement stops the object destroys itself. Switching buttons swaps
 * their backgrounds and changes which type the Next button buys through a GooglePlayInAppBilling
 * component found in the scene. A completed purchase closes the dialog the same way Cancel does.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainScene;
using UnityEngine.UI;

namespace CALRALIO.MainMenuScene
{
    public class InAppViewController : MonoBehaviour
    {

        /// <summary>
        /// Enum names double as the item identifiers passed to the billing component and as parts
        /// of preference keys, so renaming a value changes both.
        /// </summary>
        public enum InAppTypes
        {
            battle_settings,
            tournament_settings,
            no_ads_and_no_internet,
            infinity
        }

        /// <summary>
        /// ACTIVATE after Activate, DEACTIVATE once closing has begun; only DEACTIVATE has an
        /// effect when movement stops.
        /// </summary>
        enum Task
        {
            NONE,
            ACTIVATE,
            DEACTIVATE
        }
        
        [SerializeField]
        ButtonScaleController buttonCancel;
        [SerializeField]
        ButtonScaleController buttonNext;
        [Header("In App Description")]
        [SerializeField]
        GameObject noAdsAndNoInternet;
        [SerializeField]
        Text noAdsAndNoInternetPrice;
        [SerializeField]
        GameObject openBattleSettings;
        [SerializeField]
        Text openBattleSettingsPrice;
        [SerializeField]
        GameObject openTournamentSettings;
        [SerializeField]
        Text openTournamentSettingsPrice;
        [SerializeField]
        GameObject infinity;
        [SerializeField]
        Text infinityPrice;
        [Header("In App State")]
        [SerializeField]
        InAppButtonController button1;
        [SerializeField]
        GameObject button1ActiveBg;
        [SerializeField]
        GameObject button1PassiveBg;
        [SerializeField]
        InAppButtonController button2;
        [SerializeField]
        GameObject button2ActiveBg;
        [SerializeField]
        GameObject button2PassiveBg;
        [Header("Button 1 State")]
        [SerializeField]
        GameObject button1NoAdsNoInternetState;
        [SerializeField]
        GameObject button1BattleSettingsState;
        [SerializeField]
        GameObject button1TournamentSettingsState;
        [SerializeField]
        GameObject button1InfinityState;

        RectTransform hashRectTransform;
        GameObject hashGameObject;
        /// <summary>
        /// Uses the same slide speed as the achievements view.
        /// </summary>
        float moveSpeed = global::CommonSettings.moveSpeedAchievementsView;
        MoveTo3DUI hashMoveTo3D;
        /// <summary>
        /// Button 1 starts selected, so clicking it first does nothing.
        /// </summary>
        int activeButtonId= 1;

	    Task task= Task.NONE;

        /// <summary>
        /// Type passed to Activate, shown again whenever button 1 is reselected.
        /// </summary>
        InAppTypes button1InAppTypes;
        InAppTypes selectedInAppTypes;//button2 is infinity only


        void Awake()
        {
            // Awake runs during instantiation, so these handlers are in place before the module
            // calls Activate.
            GetMoveTo3D().OnMovingStop += ListenerMovingStop;
            buttonCancel.OnClickEvent+= ListenerButtonCancelClick;
            buttonNext.OnClickEvent+= ListenerButtonNextClick;
            button1.OnClickEvent+= ListenerButton1Click;
            button2.OnClickEvent+= ListenerButton2Click;

        }

        void ListenerMovingStop(MoveTo3DUI script){
            // The stop at the open position is ignored; only the closing movement ends with
            // destruction.
            if(task== Task.DEACTIVATE){
                Destroy(GetGameObject());
            }
        }

        void ListenerButtonCancelClick(){
            Deactivate();
        }

        void ListenerButtonNextClick ()
        {

            // Ignores Next while the dialog is closing, so no purchase starts from a view on its
            // way out.
            if(task== Task.DEACTIVATE){
                return;
            }

            // If no billing component is in the scene, the click does nothing.
            GooglePlayInAppBilling googlePlay = FindObjectOfType<GooglePlayInAppBilling>() as GooglePlayInAppBilling;
            if (null != googlePlay)
            {
                googlePlay.InAppBuyItem(selectedInAppTypes.ToString());
            }
        }

        /// <summary>
        /// Any completed purchase closes the dialog, whatever type was bought.
        /// </summary>
        void ListenerInAppPurchaseCompletedAction(InAppTypes type){
            Deactivate();
        }

        void ListenerButton1Click(){
            // Clicking the already selected button is ignored, so the description is not rebuilt.
            if(activeButtonId== 1){
                return;
            }
            button1PassiveBg.SetActive(false);
            button1ActiveBg.SetActive(true);
            button2PassiveBg.SetActive(true);
            button2ActiveBg.SetActive(false);
            activeButtonId= 1;
            // Passing true leaves button 1's state icons as Activate set them.
            ShowInAppDescription(button1InAppTypes, true, button1.GetPrice());
        }
        void ListenerButton2Click(){
            if(activeButtonId== 2){
                return;
            }
            button2PassiveBg.SetActive(false);
            button2ActiveBg.SetActive(true);
            button1PassiveBg.SetActive(true);
            button1ActiveBg.SetActive(false);
            activeButtonId= 2;
            // Button 2 always offers infinity, at its own price.
            ShowInAppDescription(InAppTypes.infinity, true, button2.GetPrice());
        }

        public void Activate(InAppTypes inAppTypes)
        {
            // Removed again in Deactivate, so a closing dialog no longer reacts to purchases.
            GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction+= ListenerInAppPurchaseCompletedAction;
            GetMoveTo3D().MoveToStart(new Vector2(0, 0), GetMoveSpeed());
            task= Task.ACTIVATE;
            button1InAppTypes= inAppTypes;
            selectedInAppTypes= inAppTypes;
            button1.inAppTypes= inAppTypes;
            // Called with false so button 1's state icon matches the chosen type; the price shown
            // is button 1's.
            ShowInAppDescription(inAppTypes, false, button1.GetPrice());
        }

        public void Deactivate()
        {
            GameEngineBase.GetInstance().OnInAppPurchaseCompletedAction-= ListenerInAppPurchaseCompletedAction;
            GetMoveTo3D().MoveToStart(new Vector2(0, 1350), GetMoveSpeed());
            task= Task.DEACTIVATE;
        }

        void ShowInAppDescription(InAppTypes inAppTypes, bool activatedByButton, string price)
        {
            noAdsAndNoInternet.SetActive(false);
            openBattleSettings.SetActive(false);
            openTournamentSettings.SetActive(false);
            infinity.SetActive(false);
            // Button 1's state icons are reset only when the dialog opens; later button switches
            // keep them.
            if(!activatedByButton){
                button1NoAdsNoInternetState.SetActive(false);
                button1BattleSettingsState.SetActive(false);
                button1TournamentSettingsState.SetActive(false);
                button1InfinityState.SetActive(false);
            }
            
            // All four price labels get the same text, since only the matching description is
            // visible.
            noAdsAndNoInternetPrice.text= price;
            openBattleSettingsPrice.text= price;
            openTournamentSettingsPrice.text= price;
            infinityPrice.text= price;

            // This is what Next buys, so selecting a button changes the purchase.
            selectedInAppTypes= inAppTypes;

            switch( inAppTypes )
            {
                case InAppTypes.battle_settings:
                    openBattleSettings.SetActive(true);
                    if(!activatedByButton)
                        button1BattleSettingsState.SetActive(true);
                    break;
                case InAppTypes.tournament_settings:
                    openTournamentSettings.SetActive(true);
                    if(!activatedByButton)
                        button1TournamentSettingsState.SetActive(true);
                    break;
                case InAppTypes.no_ads_and_no_internet:
                    noAdsAndNoInternet.SetActive(true);
                    if(!activatedByButton)
                        button1NoAdsNoInternetState.SetActive(true);
                    break;
                case InAppTypes.infinity:
                    infinity.SetActive(true);
                    if(!activatedByButton){
                        button1InfinityState.SetActive(true);
                        // When infinity itself is offered on button 1, button 2 would repeat it,
                        // so it is hidden.
                        button2.GetGameObject().SetActive(false);
                    }
                    break;
            }
        }

        public float GetMoveSpeed(){
            return moveSpeed;
        }

        public MoveTo3DUI GetMoveTo3D()
        {
            // Looks up the movement component, adding one if it is absent, and caches it; Awake
            // relies on this to subscribe.
            if (hashMoveTo3D == null) hashMoveTo3D = GetComponent<MoveTo3DUI>();
            if (hashMoveTo3D == null) hashMoveTo3D = GetGameObject().AddComponent<MoveTo3DUI>();
            return hashMoveTo3D;
        }

        public GameObject GetGameObject()
        {
            // The game object and the rect transform are cached on first request.
            return hashGameObject ?? (hashGameObject = gameObject);
        }

        public RectTransform GetRectTransform()
        {
            return hashRectTransform ?? (hashRectTransform = GetComponent<RectTransform>());
        }

    }

}
