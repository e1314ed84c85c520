/*
 * Shows a popup that slides in to a fixed local point with a spell's icon, offers yes and no
 * buttons, and slides back out and hides itself after either button or when a Wait(4) timer runs
 * out. Initialize must run once before Activate, because it attaches the button handlers, the
 * localized title and the move-stop listener. Activate stores the spell info controller and arms
 * the timer that FixedUpdate polls. Deactivate starts the exit move and sets task to DEACTIVATING,
 * so ListenerMovingStop disables the GameObject only when that exit move ends. The yes button
 * raises OnButtonYesClickEvent after the exit move has started.
 */
using CALRALIO.Core;
using UnityEngine;


using CALRALIO.Ngui;


public class BuyProvementPopup : MonoBehaviour {

    public delegate void ButtonClickDelegate();
    public event ButtonClickDelegate OnButtonYesClickEvent;




    public UISprite spellIcon;
    public UIButton yesButton;
    public UIButton noButton;

    public UILabel title;
    public UILabel yesButtonLabel;
    public UILabel noButtonLabel;

    /// <summary>
    /// Lazily cached lookups, filled on first use by the Get methods below.
    /// </summary>
    private MoveTo3D hashMoveTo3D;
    private GameObject hashGameObject;
    private Transform hashTransform;

    private NguiSpellInfoController nguiSpellInfoController;

    private Task task;
    private CALRALIO_Timer autoDeactivateTimer;

    public void Initialize()
    {
        yesButton.onClick.Add(new EventDelegate(ListenerYesButtonClick));
        noButton.onClick.Add(new EventDelegate(ListenerNoButtonClick));

        title.text = HelperLocalization.GetInstance().GetLocalizationTextValue("BuyProvementPopup_Buy?");


        // The listener runs when the entry move stops as well as the exit move, so it checks task
        // to tell them apart.
        GetMoveTo3D().OnMovingStop += ListenerMovingStop;
    }

    public void Activate(NguiSpellInfoController nguiSpellInfoController)
    {
        GetGameObject().SetActive(true);
        this.nguiSpellInfoController = nguiSpellInfoController;

        GetMoveTo3D().MoveToStart(new Vector3(-215f, 464), 1000, true, false);
        spellIcon.spriteName = this.nguiSpellInfoController.spellIconUiSprite.spriteName;


        // A new timer replaces any earlier one, so each Activate restarts the countdown.
        autoDeactivateTimer = new CALRALIO_Timer().Wait(4);
        task = Task.ACTIVATING;
    }

    private void FixedUpdate()
    {
        // Deactivate sets the timer to null, so the check passes at most once for each Activate.
        if(autoDeactivateTimer != null && autoDeactivateTimer.IfReady())
        {
            Deactivate();
        }
    }

    private void Deactivate()
    {
        GetMoveTo3D().MoveToStart(new Vector3(215f, 464), 1000, true, false);
        // Without this reset FixedUpdate would call Deactivate again on every later tick.
        autoDeactivateTimer = null;
        task = Task.DEACTIVATING;
    }
    

    private void ListenerYesButtonClick()
    {
        Deactivate();

        if(OnButtonYesClickEvent != null)
        {
            OnButtonYesClickEvent.Invoke();
        }
    }

    private void ListenerNoButtonClick()
    {
        Deactivate();
    }

    private void ListenerMovingStop(MoveTo3D script)
    {
        // When the entry move ends, task is still ACTIVATING, so the popup stays visible.
        if(task == Task.DEACTIVATING)
        {
            GetGameObject().SetActive(false);
        }
    }

    public NguiSpellInfoController GetNguiSpellInfoController()
    {
        return nguiSpellInfoController;
    }

    public Transform GetTransform()
    {
        return hashTransform ?? (hashTransform = transform);
    }

    public GameObject GetGameObject()
    {
        return hashGameObject ?? (hashGameObject = gameObject);
    }

    public MoveTo3D GetMoveTo3D()
    {
        // Uses the MoveTo3D already on the object if there is one, and adds a new one only when
        // none is found.
        if (hashMoveTo3D == null) hashMoveTo3D = GetTransform().GetComponent<MoveTo3D>();
        if (hashMoveTo3D == null) hashMoveTo3D = GetGameObject().AddComponent<MoveTo3D>();
        return hashMoveTo3D;
    }

    private enum Task
    {
        NONE,
        ACTIVATING,
        DEACTIVATING
    }


}
