/*
 * Drives one spell card in the NGUI interface through four roles held in spellState: a card for
 * sale whose look follows the team's sign count, an active spell that waits out a countdown after
 * each cast, a small bought spell, and a tutorial card. A Task method sets the role and starts a
 * MoveTo3D flight; when the flight stops, ListenerMovingStop either destroys a card being hidden
 * or makes an active spell clickable. Clicks and presses pass pause, click and readiness checks
 * before OnClickAction fires. FixedUpdate ticks the countdown and plays the press and release
 * animations that OnPress queues.
 */
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.MainMenuScene;
using CALRALIO.Types.SpellTypes;

namespace CALRALIO.Ngui {
public class NguiSpellInfoController : MonoBehaviour
{
    public delegate void NguiSpellInfoControllerDelegate(NguiSpellInfoController script);
	#pragma warning disable 67
	/// <summary>
	/// Raised from OnClick only after the pause, click-enable and readiness checks pass, with this
	/// card as the argument.
	/// </summary>
	public event NguiSpellInfoControllerDelegate OnClickAction;
	/// <summary>
	/// Forwarded from the faqButton's own click event, which Awake wires up.
	/// </summary>
	public event NguiSpellInfoControllerDelegate OnFaqClickAction;
	/// <summary>
	/// Raised after every MoveTo3D flight stops, including a hide-from-sale flight whose card is
	/// destroyed in the same callback.
	/// </summary>
	public event NguiSpellInfoControllerDelegate OnMoveToStopEvent;
	#pragma warning restore 67

	public UISprite spellIconUiSprite;
	public UILabel costLabel;

	public GameObject glowBorder;
	public UISprite glowBorderUiSprite;

	[SerializeField]
	private ButtonNguiScaleController faqButton;

	/// <summary>
	/// Gates OnClick only; OnPress does not read it, so press animations still play while clicks
	/// are disabled.
	/// </summary>
	private bool isClickEnable = true;
	private UiSpriteModifier spellIconUiSpriteModifier;
	private UiSpriteModifier glowBorderUiSpriteModifier;

	/// <summary>
	/// Lazily filled caches behind the getters in the SET/GET/IF region.
	/// </summary>
	private Transform hashTransform;
	private GameObject hashGameObject;
	private BoxCollider hashBoxCollider;
	private MoveTo3D hashMoveTo3D;

	/// <summary>
	/// Flips on each accepted OnPress: the first accepted call queues the deactivate animation, the
	/// next queues the activate one, and so on alternately.
	/// </summary>
	private bool isPressed;
	/// <summary>
	/// Set by Enable and Disable, and also directly by ListenerMovingStop for an active spell;
	/// UpdateCard reads it so the visual switch is not repeated.
	/// </summary>
	private bool isEnable;

	private SpellType spellType;
	private int slotId;
	private string spriteName;
	private int cost;
	private int team;
	private bool isPause;

	/// <summary>
	/// Non-null while an active or tutorial card counts down after PrepareSpell; FixedUpdate clears
	/// it once ready, and IfSpellReady treats null as ready.
	/// </summary>
	private CALRALIO_Timer prepareSpellTimer;
	/// <summary>
	/// Countdown length for active spells; SetSpellType raises it to 12 or 13 for some types, while
	/// tutorial cards always use 3.
	/// </summary>
	private int prepareSpellDelay = 9;

	private Task task;
	private SpellState spellState;
	/// <summary>
	/// One-shot requests consumed by FixedUpdate; a deactivate request is served first, and an
	/// activate request stays pending until the icon modifier reports it has finished.
	/// </summary>
	private bool activateButton;
	private bool deactivateButton;
	private ButtonNguiScaleController buttonNguiScaleController;

	/// <summary>
	/// Both sprite modifiers are added here, so they exist before Start calls Disable, which uses
	/// the icon modifier.
	/// </summary>
	void Awake() {
		isPause = false;
		spellIconUiSpriteModifier = spellIconUiSprite.gameObject.AddComponent<UiSpriteModifier>().SetUiSprite(spellIconUiSprite);
		glowBorderUiSpriteModifier = spellIconUiSprite.gameObject.AddComponent<UiSpriteModifier>().SetUiSprite(glowBorderUiSprite);
		GetMoveTo3D().OnMovingStop += ListenerMovingStop;
		faqButton.OnClickAction += ListenerFaqButtonAction;
		DeactivateGlow();
	}

	/// <summary>
	/// spellState is read here, so a Task method that sets FOR_SALE must run before the card's
	/// first frame for the sign-count subscription and the scale controller to be added.
	/// </summary>
	void Start() {
		if (spellState == SpellState.FOR_SALE) {
			ObjectReferences.topRightAnchor.GetSignsPanel().OnChangeSignsCountEvent += ListenerChangeSignsCountEvent;
			// Enable and Disable fetch this component with GetComponent, so for-sale cards depend
			// on it being added here.
			buttonNguiScaleController = GetGameObject().AddComponent<ButtonNguiScaleController>();		
			buttonNguiScaleController.SetDeactivateScale(0.85f);
		}
		// Every card starts disabled; UpdateCard then enables it if its state allows, unless the
		// player spells panel reports spells deactivated.
		Disable();
		if (!ObjectReferences.bottomAnchor.GetPanelPlayerSpells().IfSpellsDeactivated()) {
				UpdateCard();
		}
	}

	/// <summary>
	/// On the first enable spellState is still NONE, so Start makes the first subscription; this
	/// pair balances later disable and enable cycles.
	/// </summary>
	void OnDisable(){
		if (spellState == SpellState.FOR_SALE) {
			ObjectReferences.topRightAnchor.GetSignsPanel().OnChangeSignsCountEvent -= ListenerChangeSignsCountEvent;
		}
	}
	void OnEnable(){
		if (spellState == SpellState.FOR_SALE) {
			ObjectReferences.topRightAnchor.GetSignsPanel().OnChangeSignsCountEvent += ListenerChangeSignsCountEvent;
		}
	}

	/// <summary>
	/// Checks run in order: a paused active spell ignores the click, then the click flag, then
	/// readiness for active and tutorial cards; for-sale and bought cards skip the readiness check,
	/// and the sound plays whether or not anyone listens to the event.
	/// </summary>
	void OnClick() {
		if (spellState == SpellState.ACTIVE_SPELL && isPause) {
			return;
		}
		if (!IfClickEnable()) {
			return;
		}
		if (spellState == SpellState.ACTIVE_SPELL || spellState == SpellState.TUTORIAL) {
			if (!IfSpellReady()) {
				return;
			}
		}

		if (OnClickAction != null) {
			OnClickAction(this);
		}
		GameEngineBase.GetInstance().GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.ButtonClick_LightSwitchOn);
	}

	void OnPress() {
		if (isPause) {
			return;
		}
		// A press is ignored while the card is disabled, for sale, or an active spell is still
		// counting down.
		if (!isEnable || spellState == SpellState.FOR_SALE || (spellState == SpellState.ACTIVE_SPELL && !IfSpellReady())) {
			return;
		}
		if(!isPressed){
			deactivateButton = true;
		} else {
			activateButton = true;
		}
		isPressed = !isPressed;
	}

	void FixedUpdate() {
		if (isPause) {
			return;
		}
		if (spellState == SpellState.ACTIVE_SPELL || spellState == SpellState.TUTORIAL) {
			if (prepareSpellTimer != null) {
				// When the countdown ends, dropping the timer makes IfSpellReady true and hides
				// the number; the card re-enables unless spells are deactivated on the panel, and
				// tutorial cards re-enable either way.
				if (prepareSpellTimer.IfReady()) {
					prepareSpellTimer = null;
					costLabel.gameObject.SetActive(false);
                    if (!ObjectReferences.bottomAnchor.GetPanelPlayerSpells().IfSpellsDeactivated() || spellState == SpellState.TUTORIAL) {
						Enable();
					}
				} else {
					// The label shows the timer's remaining value plus one, so a remaining value
					// of 4 reads 5.
					costLabel.text = (prepareSpellTimer.GetLeftTimeInS() + 1).ToString();
				}
			}
		}
		if (deactivateButton) {
			deactivateButton = false;
			spellIconUiSpriteModifier.Deactivate(96, 101, 2, 5);
			glowBorderUiSpriteModifier.Deactivate(96, 124, 2, 5);
		} else if (activateButton) {
			// The activate request waits for the running deactivate animation to finish, then is
			// re-checked so a card disabled in the meantime stays dimmed.
			if (spellIconUiSpriteModifier.IfFinished()) {
				activateButton = false;
				if (isEnable && !(spellState == SpellState.ACTIVE_SPELL && !IfSpellReady())) {
					spellIconUiSpriteModifier.Activate(120, 126, 2, 5);
					glowBorderUiSpriteModifier.Activate(120, 155, 2, 5);
				}
			}
		}
	}

	/// <summary>
	/// Pausing freezes the countdown and stops FixedUpdate and OnPress; OnClick is blocked only for
	/// active spells.
	/// </summary>
	public void Pause() {
		isPause = true;
		if (prepareSpellTimer != null) {
			prepareSpellTimer.Pause();
		}
	}

	public void Resume() {
		isPause = false;
		if (prepareSpellTimer != null) {
			prepareSpellTimer.Resume();
		}	
	}

	/// <summary>
	/// Called after a cast: it restarts the countdown, shows the number and disables the card, and
	/// FixedUpdate re-enables it once the timer is ready. Cards for sale and bought cards are left
	/// as they are.
	/// </summary>
	public void PrepareSpell() {
		if (spellState == SpellState.ACTIVE_SPELL) {
			prepareSpellTimer = new CALRALIO_Timer().Wait(prepareSpellDelay);
			costLabel.gameObject.SetActive(true);
			Disable();
		} else if (spellState == SpellState.TUTORIAL) {
			prepareSpellTimer = new CALRALIO_Timer().Wait(3);
			costLabel.gameObject.SetActive(true);
			Disable();
		}
	}

	private void MoveTo(Vector3 moveTo) {
		GetMoveTo3D().MoveToStart(moveTo, 500, true);
	}

	private bool IfSpellReady() {
		// A card that never ran PrepareSpell has no timer and so always counts as ready.
		return prepareSpellTimer == null || prepareSpellTimer.IfReady();
	}

	public void ActivateGlow() {
		glowBorder.SetActive(true);
	}

	public void DeactivateGlow() {
		glowBorder.SetActive(false);
	}

	public bool IfGlowActivated() {
		return glowBorder.activeSelf;
	}

	/// <summary>
	/// Queues both requests, so FixedUpdate plays the deactivate animation and then the activate
	/// one, imitating a press and release without touching isPressed.
	/// </summary>
	public void ClickSimulation() {
		deactivateButton = true;
		activateButton = true;
		ActivateGlow();
	}

	/// <summary>
	/// A card for sale is enabled exactly when the team's sign count reaches the cost: with cost 5,
	/// 4 signs disables it and 5 enables it. Active spells enable only when ready, bought spells
	/// always enable, and tutorial cards are left alone.
	/// </summary>
	public void UpdateCard() {
		if (spellState == SpellState.FOR_SALE) {
			int signsCount = ObjectReferences.topRightAnchor.GetSignsPanel().GetSingsCount(team);
			if (signsCount < cost) {
				if(IfEnable()){
					Disable();
				}
			} else {
				if(!IfEnable()){
					Enable();
				}
			}
		} else if (spellState == SpellState.ACTIVE_SPELL) {
			if(IfSpellReady() && !IfEnable()){
				Enable();
			}
		} else if (spellState == SpellState.BOUGHT_SPELL) {
			if(!IfEnable()){
				Enable();
			}
		}
	}

	/// <summary>
	/// For sale, the full-colour sprite returns, the collider turns on and the tutorial is told.
	/// Active and tutorial cards become opaque and queue activation only when ready, yet isEnable
	/// is set in every state.
	/// </summary>
	public void Enable() {
		if (spellState == SpellState.FOR_SALE) {
			spellIconUiSprite.spriteName = spriteName;
			spellIconUiSprite.color = new Color(1, 1, 1, 1);
			costLabel.gradientTop = new Color(0, 1, 0.5f, 1);
			GetComponent<ButtonNguiScaleController>().AttractAttentionAnimationStart(2.0f);
			GetBoxCollider().enabled = true;
			ObjectReferences.gameModule.TutorialActivateCardBuy(this);
		} else if (spellState == SpellState.ACTIVE_SPELL || spellState == SpellState.TUTORIAL) {
			if(IfSpellReady()){
				spellIconUiSprite.color = new Color(spellIconUiSprite.color.r, spellIconUiSprite.color.g, spellIconUiSprite.color.b, 1);
				activateButton = true;
			}
		}
		isEnable = true;
	}

	public void Disable() {
		DeactivateGlow();
		if (spellState == SpellState.FOR_SALE) {
			// A card being hidden from sale keeps its look while it flies off to be destroyed.
			if (task != Task.HIDE_FROM_SALE) {
				// The disabled sprite name is the normal name plus a suffix, so each for-sale
				// sprite needs a matching disabled sprite.
				spellIconUiSprite.spriteName = spriteName + "_disabled";
				spellIconUiSprite.color = new Color(0.7f, 0.7f, 0.7f, 0.7f);
				costLabel.gradientTop = Color.red;
				GetComponent<ButtonNguiScaleController>().AttractAttentionAnimationStop();
				ObjectReferences.gameModule.TutorialDeactivateCardBuy();
			}
		} else if (spellState == SpellState.ACTIVE_SPELL || spellState == SpellState.TUTORIAL) {
			// Only the alpha drops to 0.4, and the current tint is kept.
			spellIconUiSprite.color = new Color(spellIconUiSprite.color.r, spellIconUiSprite.color.g, spellIconUiSprite.color.b, 0.4f);
			spellIconUiSpriteModifier.Deactivate(96, 101, 2.5f, 5);
		}
		isEnable = false;
	}

	public bool IfEnable() {
		return isEnable;
	}

	/// <summary>
	/// Only the state changes; no flight starts.
	/// </summary>
	public void TaskTutorial() {
		spellState = SpellState.TUTORIAL;
	}

	public void TaskShowForSale(Vector3 moveToPosition) {
		spellIconUiSprite.width = 84;
		spellIconUiSprite.height = 88;
		// The collider is 2 units larger than the icon on each axis: 84x88 icon, 86x90 collider,
		// and likewise 48x50 and 50x52 for bought cards.
		GetBoxCollider().size = new Vector3(86, 90);
		MoveTo(moveToPosition);
		task = Task.MOVE_FOR_SALE;
		spellState = SpellState.FOR_SALE;
	}

	public void TaskHideFromSale(Vector3 moveToPosition) {
		MoveTo(moveToPosition);
		// The collider is switched off so the card cannot be clicked on its way out;
		// ListenerMovingStop destroys it when the flight stops.
		GetBoxCollider().enabled = false;
		spellIconUiSprite.depth = -4;
		costLabel.depth = -3;
		task = Task.HIDE_FROM_SALE;
		spellState = SpellState.FOR_SALE;
	}

	public void TaskShowActiveSpell(Vector3 moveToPosition) {
		MoveTo(moveToPosition);
		spellIconUiSprite.depth = 2;
		costLabel.depth = 3;
		costLabel.transform.localPosition = new Vector3(0, 0);
		costLabel.gameObject.SetActive(false);
		// The collider stays off until the flight ends, when ListenerMovingStop enables it and
		// sets isEnable.
		GetBoxCollider().enabled = false;
		task = Task.SHOW_ACTIVE_SPELL;
		spellState = SpellState.ACTIVE_SPELL;
	}

	public void TaskShowBoughtSpell(Vector3 moveToPosition, int depth) {
		spellIconUiSprite.width = 48;
		spellIconUiSprite.height = 50; 
		spellIconUiSprite.depth = depth;
		GetBoxCollider().size = new Vector3(50, 52);
		Destroy(costLabel);
		GetBoxCollider().enabled = false;
		MoveTo(moveToPosition);
		task = Task.SHOW_BOUGHT_SPELL;
		spellState = SpellState.BOUGHT_SPELL;
	}

	public void ShowFaqButton() {
		faqButton.gameObject.SetActive(true);
		// Active spells place the FAQ button above the icon, and other cards place it to the left.
		if (spellState == SpellState.ACTIVE_SPELL) {
			faqButton.transform.localPosition = new Vector3(0, 105, 0);
		} else {
			faqButton.transform.localPosition = new Vector3(-82, 0, 0);
		}
		faqButton.AttractAttention();
	}

	public void HideFaqButton() {
		faqButton.gameObject.SetActive(false);
	}

	private void ListenerMovingStop(MoveTo3D script) {
		if (task == Task.HIDE_FROM_SALE) {
			// Unity destroys the object at the end of the frame, so OnMoveToStopEvent below still
			// fires for this card.
			Destroy(GetGameObject());
		} else if (spellState == SpellState.ACTIVE_SPELL) {
			isEnable = true;
			GetBoxCollider().enabled = true;
		}
		if (OnMoveToStopEvent != null) {
			OnMoveToStopEvent(this);
		}
	}

	private void ListenerChangeSignsCountEvent() {
		UpdateCard();
	}

	private void ListenerFaqButtonAction(ButtonNguiScaleController script) {
		if(OnFaqClickAction != null){
			OnFaqClickAction(this);
		}
	}

	#region SET/GET/IF

	/// <summary>
	/// The setters return this so calls can be chained.
	/// </summary>
	public NguiSpellInfoController SetTeam(int value) {
		this.team = value;
		return this;
	}

	public NguiSpellInfoController SetCost(int value) {
		this.cost = value;
		// Writing the label here shows the cost before the first UpdateCard.
		costLabel.text = cost.ToString();
		return this;
	}

	public int GetCost() {
		return cost;
	}

	public void DisableClicks() {
		isClickEnable = false;
	}

	public void EnableClicks() {
		isClickEnable = true;
	}

	public bool IfClickEnable() {
		return isClickEnable;
	}

	/// <summary>
	/// Picks the sprite and, for some mass spells, a longer countdown. A type with no case keeps
	/// the previous sprite name, and the icon is updated at once.
	/// </summary>
	public NguiSpellInfoController SetSpellType(SpellType value) {
		switch (value) {			
			//-- TEST SPELLS --
			case SpellType.FALL_FIRE_BULLET:
				spriteName = "Spells10";
				break;
			case SpellType.FALL_HEAL_BULLET:
				spriteName = "Spells11";
				break;
			
			//-- DEFAULT & ACTIVE SPELLS --
			case SpellType.MASS_POISON:
				spriteName = "Spells5";
				prepareSpellDelay = 12;
				break;
			case SpellType.MASS_HEAL:
				spriteName = "Spells6";
				break;
			case SpellType.MASS_SPEED_REDUCE:
				spriteName = "Spells1";
				prepareSpellDelay = 12;
				break;
			case SpellType.MASS_SPEED_INCREASE:
				spriteName = "Spells7";
				prepareSpellDelay = 12;
				break;
			case SpellType.MASS_SHILD_INCREASE:
				spriteName = "Spells4";
				prepareSpellDelay = 13;
				break;

			case SpellType.LIGHTNING_ELECTRIC:
				spriteName = "Spells2";
				break;
			case SpellType.LIGHTNING_HEAL:
				spriteName = "Spells12";
				break;
			case SpellType.FORCE_MASS_PULL:
				spriteName = "Spells3";
				break;
			
			//-- PASSIVE SPELLS --
			case SpellType.PASSIVE_SHILD_INCREASE:
				spriteName = "Spells30";
				break;
			case SpellType.PASSIVE_HELTH_INCREASE:
				spriteName = "Spells31";
				break;
			case SpellType.PASSIVE_STRENGTH_INCREASE:
				spriteName = "Spells32";
				break;

			case SpellType.FALL_ICE_BULLET:
				spriteName = "Spells2";
				break;
			case SpellType.FALL_POISON_BULLET:
				spriteName = "Spells3";
				break;
			case SpellType.HEAL:
				spriteName = "Spells5";
				break;
			case SpellType.POISON:
				spriteName = "Spells6";
				break;
			case SpellType.SHIELD_INCREASE:
				spriteName = "Spells7";
				break;
			case SpellType.SHIELD_REDUCE:
				spriteName = "Spells8";
				break;
			case SpellType.SPEED_INCREASE:
				spriteName = "Spells9";
				break;
			case SpellType.SPEED_REDUCE:
				spriteName = "Spells10";
				break;
			case SpellType.STRENGTH_INCREASE:
				spriteName = "Spells2";
				break;
			case SpellType.STRENGTH_REDUCE:
				spriteName = "Spells3";
				break;
			
			case SpellType.FORCE_MASS_PUSH:
				spriteName = "Spells5";
				break;

		}
		spellType = value;
		spellIconUiSprite.spriteName = spriteName;
		return this;
	}

	public int GetSlotId() {
		return slotId;
	}

	public NguiSpellInfoController SetSlotId(int value) {
		slotId = value;
		return this;
	}

	public SpellType GetSpellType() {
		return spellType;
	}

	public NguiSpellInfoController SetSpellReadiness(float value) {
		// Readiness is shown through the sprite's fillAmount, in NGUI's range of 0 to 1.
		spellIconUiSprite.fillAmount = value;
		return this;
	}

	public NguiSpellInfoController SetDepth(int depth) {
		spellIconUiSprite.depth = depth;
		return this;
	}

	public Transform GetTransform() {
		if (hashTransform == null) {
			hashTransform = transform;
		}
		return hashTransform;
	}

	public GameObject GetGameObject() {
		if (hashGameObject == null) {
			hashGameObject = gameObject;
		}
		return hashGameObject;
	}

	public BoxCollider GetBoxCollider() {
		if (hashBoxCollider == null) {
			hashBoxCollider = GetComponent<BoxCollider>();
		}
		return hashBoxCollider;
	}

	public MoveTo3D GetMoveTo3D() {
		if (hashMoveTo3D == null) {
			// Reuses an existing MoveTo3D or adds one, so the subscription made in Awake and the
			// flights started by MoveTo use the same mover.
			hashMoveTo3D = GetTransform().GetComponent<MoveTo3D>();
			if (hashMoveTo3D == null) {
				hashMoveTo3D = GetGameObject().AddComponent<MoveTo3D>();
			}
		}
		return hashMoveTo3D;
	}

	#endregion SET/GET/IF

	/// <summary>
	/// The card's role; NONE is the state before any Task method runs.
	/// </summary>
	private enum SpellState {
		NONE = 0,
		FOR_SALE = 1,
		ACTIVE_SPELL = 2,
		BOUGHT_SPELL = 3,
		TUTORIAL = 4
	}

	/// <summary>
	/// Records the last Task method called; only HIDE_FROM_SALE is read, by Disable and
	/// ListenerMovingStop.
	/// </summary>
	private enum Task {
		NONE = 0,
		MOVE_FOR_SALE = 1,
		HIDE_FROM_SALE = 2,
		SHOW_ACTIVE_SPELL = 3,
		SHOW_BOUGHT_SPELL = 4
	}

}
}
