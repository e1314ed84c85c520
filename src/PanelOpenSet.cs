/*
 * Panel that offers to unlock a set, either by in-app purchase or by spending points. Enabling it
 * activates it, slides it in and builds the pay button's label from product details read through
 * GooglePlayInAppBilling. Disabling it marks it hidden and slides it out, and ListenerMovingStop
 * deactivates it once that move ends. Button clicks are ignored while hidden; otherwise they are
 * re-raised as OnButtonBuyClick or OnButtonOpenClick.
 */
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.MainMenuScene;
using CALRALIO.MainScene;
using UnityEngine;
using UnityEngine.UI;

public class PanelOpenSet : PanelBase
{
    public System.Action              OnButtonBuyClick;
    public System.Action              OnButtonOpenClick;

    [SerializeField]
    private MoveTo3DUI                moveTo3Dui;

    [SerializeField]
    private ButtonScaleController     buttonPay;

    [SerializeField]
    private ButtonScaleController     buttonOpen;

    [SerializeField]
    private PointsController          pointsController;

    [SerializeField]
    private Text                      buttonPayPrice;

    /// <summary>
    /// True from DisableInherit until the next EnableInherit. It blocks clicks during the slide-out
    /// and tells ListenerMovingStop to deactivate the panel.
    /// </summary>
    private bool                      hide;

    /// <summary>
    /// True only when product details were returned, so a purchase cannot start without them.
    /// </summary>
    private bool                      payButtonEnable;



    protected override void InitializeInherit(GameEngineToken token)
    {
        this.moveTo3Dui.OnMovingStop += this.ListenerMovingStop;
        this.buttonPay.OnClickEvent  += this.ListenerButtonPayClickEvent;
        this.buttonOpen.OnClickEvent += this.ListenerButtonOpenClickEvent;
    }

    protected override void DestroyInherit(GameEngineToken token)
    {
        this.moveTo3Dui.OnMovingStop -= this.ListenerMovingStop;
        this.buttonPay.OnClickEvent  -= this.ListenerButtonPayClickEvent;
        this.buttonOpen.OnClickEvent -= this.ListenerButtonOpenClickEvent;
    }

    protected override void EnableInherit()
    {
        this.GetGameObject().SetActive(true);
        this.hide = false;
        // Slides the panel to its start position. The panel stays active until
        // DisableInherit sets hide and the move stops.
        this.moveTo3Dui.MoveToStart(new Vector3(0, -100), 400f, true);
        
        // Fallback label, kept when the details exist but have no "price" field.
        string price = "buy";
        this.payButtonEnable = false;
        InAppViewController.InAppTypes skuId = InAppViewController.InAppTypes.tournament_settings;
        if (skuId != InAppViewController.InAppTypes.infinity)
        {
        
            GooglePlayInAppBilling billing = MonoBehaviour.FindObjectOfType<GooglePlayInAppBilling>();

            string skuDetailsStr = billing.GetSkuDetails(skuId);

            // When no details are returned, a placeholder price is shown and purchase stays
            // disabled.
            if (skuDetailsStr == "none" || string.IsNullOrEmpty(skuDetailsStr))
            {
                price = "---- $";
            }
            else
            {
                this.payButtonEnable = true;
                var skuDetails = new JSONObject(skuDetailsStr);
                if (skuDetails.HasField("price"))
                {
                    price = skuDetails.GetField("price").str;
                }
            }
        }
        
        // Example: if the price field holds "1.99", the label is the localized "Open all for", a
        // space, then "1.99".
        this.buttonPayPrice.text = HelperLocalization.GetInstance().GetLocalizationTextValue("Open all for") + " " + price.ToString();
        
        if (HelperLocalization.GetInstance().IfLocalizationRu())
        {
            // A different font size is used for the Russian localization.
            this.buttonPayPrice.fontSize = 43;
        }
    }

    protected override void DisableInherit()
    {
        this.hide = true;
        this.moveTo3Dui.MoveToStart(new Vector3(0, 100), 400f, true);
    }

    private void ListenerMovingStop(MoveTo3DUI script)
    {
        if (this.hide)
        {
            this.GetGameObject().SetActive(false);
        }
    }

    private void ListenerButtonPayClickEvent()
    {
        if (this.hide)
        {
            return;
        }

        if (this.payButtonEnable == false)
        {
            return;
        }

        if (this.OnButtonBuyClick != null)
        {
            this.OnButtonBuyClick();
        }
    }

    private void ListenerButtonOpenClickEvent()
    {
        if (this.hide)
        {
            return;
        }

        // Opening costs at least 20 points. Below that, the points display is alerted and no event
        // is raised.
        if (PointsObject.GetInstance().GetPoints() < 20)
        {
            this.pointsController.Alarm();
        }
        else
        {
            if (this.OnButtonOpenClick != null)
            {
                this.OnButtonOpenClick();
            }
        }
    }
}
