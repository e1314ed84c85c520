/*
 * Shows the price of one in-app product on a button and handles clicks on it. Awake subscribes to
 * the button and shows a placeholder price. FixedUpdate then looks for GooglePlayInAppBilling and
 * asks it for SKU details, retrying once a second while the answer is empty. An answer of "none"
 * ends polling with the button left disabled; any other answer is parsed as JSON and its price
 * field shown. Clicks do nothing until the button is enabled, then open the in-app module or raise
 * OnClickEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;

namespace CALRALIO 
{
    namespace MainMenuScene
    {
        public class InAppButtonController : MonoBehaviour
        {
            /// <summary>
            /// Raised on click only when showInAppView is false.
            /// </summary>
            public Action                         OnClickEvent;

            [SerializeField]
            ButtonScaleController                 buttonScript;

            public InAppViewController.InAppTypes inAppTypes;
            [SerializeField]
            bool                                  showInAppView;
            [SerializeField]
            Text[]                                textPrices;

            bool                                  initialized;
            bool                                  isEnabled;
            GooglePlayInAppBilling                plugin;
            CALRALIO_Timer                           initializeTryTimer;





            void Awake()
            {
                buttonScript.OnClickEvent        += ListenerInAppClickkAction;
                SetPrise("---- $");
                initialized                       = false;
                isEnabled                         = false;
                initializeTryTimer                = new CALRALIO_Timer();
            }



            void Start()
            {
                plugin                            = FindObjectOfType<GooglePlayInAppBilling>();
            }



            void FixedUpdate()
            {
                if(initialized == false)
                {
                    // The plugin is looked up again on each FixedUpdate until it is found.
                    if(plugin != null)
                    {
                        if(initializeTryTimer.IfReady())
                        {
                            string result         = plugin.GetSkuDetails(inAppTypes);
                            // "none" stops polling but leaves isEnabled false, so clicks stay
                            // ignored and the placeholder price stays.
                            if(result == "none")
                            {
                                initialized       = true;
                            }
                            else if(string.IsNullOrEmpty(result))
                            {
                                // A null or empty answer means the details are not ready yet; the
                                // next try waits 1 s.
                                initializeTryTimer.Wait(1);
                            }
                            else
                            {
                                initialized       = true;
                                isEnabled         = true;

                                JSONObject object_                   = new JSONObject(result);
                                // Without a price field the label shows "buy", but the button is
                                // still enabled.
                                if(object_.HasField("price"))
                                    SetPrise(object_.GetField("price").str);
                                else
                                {
                                    SetPrise("buy");
                                }
                            }
                        }
                    }
                    else
                    {
                        plugin                    = FindObjectOfType<GooglePlayInAppBilling>();
                    }
                }
            }



            void SetPrise(string price)
            {
                foreach(Text item in textPrices)
                {
                    item.text                     = price;
                }
            }



            void ListenerInAppClickkAction()
            {
                if(isEnabled == false)
                {
                    return;
                }

                // showInAppView chooses between opening the in-app module for inAppTypes and
                // handing the click to OnClickEvent.
                if(showInAppView)
                {
                    GameEngineBase.GetInstance().GetModule<ModuleInApp>().Activate(inAppTypes);
                }
                else if(OnClickEvent != null)
                {
                    OnClickEvent();
                }
            }



            /// <summary>
            /// Once polling has ended, returns the shown label, which is still the placeholder
            /// after a "none" answer; before that, it queries the plugin directly.
            /// </summary>
            public string GetPrice()
            {
                if(initialized)
                {
                    return textPrices[0].text;
                }

                // Вычитываем, если что то пошелл не так
                GooglePlayInAppBilling plugin     = FindObjectOfType<GooglePlayInAppBilling>();
                // This local plugin shadows the field and is looked up fresh on each call.
                string result                     = plugin.GetSkuDetails(inAppTypes);
                JSONObject object_                   = new JSONObject(result);
                if(object_.HasField("price"))
                    return object_.GetField("price").str;
                else
                {
                    return "buy";
                }
            }



            public GameObject GetGameObject()
            {
                return gameObject;
            }
        }
    }
}
