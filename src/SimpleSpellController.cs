/*
 * Pooled MonoBehaviour that shows a spell's sprite animation and holds its transform, color, layer
 * and sorting settings. Awake wraps the SpriteRenderer in a SpellAnimationController and relays
 * its four events as events that pass this controller. Update steps that animation unless the
 * controller is paused. Spells take it from the pool, call Activate, configure it through the
 * chained setters and end it with Deactivate, either at once or after a delay checked in Update.
 * Deactivate drops every subscriber and puts all settings back to defaults for the next user.
 */
using CALRALIO.Core.PoolManager;
using CALRALIO.Spells;
using CALRALIO.Types.SpellAnimationTypes;
using UnityEngine;

public class SimpleSpellController : MonoBehaviour, IPoolObject
{
	#region Const

	#endregion

	#region Request parameters

	// Компонент отображения спрайтов анимаций
	public SpriteRenderer spriteRenderer;

	// Ссылка на спрайт контейнер, который отображает спрайты
	public Transform spriteContainer;

	// Режим дебага
	public bool debugMode;
	// Задержка между кадрами (только в дебаг моде)
	public float changeDelay;
	// Первый кадр анимации (только в дебаг моде)
	public int firstIndex;
	// Последний кадр анимации (только в дебаг моде)
	public int lastIndex;
	// В обратном порядке (только в дебаг моде)
	public bool reverse;

	#endregion
		
	#region Public methods

	public delegate void AnimationAction(SimpleSpellController script);
	public event AnimationAction OnFinalSpriteReachedAction;
	public event AnimationAction OnFinalSpriteShownAction;
	public event AnimationAction OnFirstSpriteReachedAction;
	public event AnimationAction OnSpriteChanged;

	#endregion

	#region Private variables
	/// <summary>
	/// The last animation type set, kept so debug mode can reapply parameters with it.
	/// </summary>
	CALRALIO.Types.SpellAnimationTypes.SpellAnimationType spellAnimationType;
	/// <summary>
	/// These hold the values last applied from the inspector fields; in debug mode, Update compares
	/// against them.
	/// </summary>
	float prevChangeDelay;
	int prevFirstIndex;
	int prevLastIndex;
	bool prevReverse;
	SpellAnimationController spellAnimationController;
	Transform defaultParent;
	/// <summary>
	/// Cached transform and game object, filled on first use by GetTransform and GetGameObject.
	/// </summary>
	Transform hashTransform;
	GameObject hashGameObject;
	/// <summary>
	/// Set by SetLayer so Deactivate knows the children's layers need resetting.
	/// </summary>
	bool layerChanged;
	bool isActive;
	bool isPaused;
	/// <summary>
	/// Non-null only while a deferred Deactivate(float) is pending; Activate clears it.
	/// </summary>
	CALRALIO.Core.CALRALIO_Timer deactivateTimer;
	#endregion

	#region Public Unity methods

	void Awake()
	{
		spellAnimationController = new SpellAnimationController(spriteRenderer);
		// Debug mode is forced off on load, so it takes effect only if switched on at runtime.
		debugMode = false;
		layerChanged = false;
		spellAnimationController.OnFinalSpriteReachedAction += ListenerFinalSpriteReachedAction;
		spellAnimationController.OnFirstSpriteReachedAction += ListenerFirstSpriteReachedAction;
		spellAnimationController.OnFinalSpriteShownAction += ListenerFinalSpriteShownAction;
		spellAnimationController.OnSpriteChanged += ListenerSpriteChanged;
	}

	void Update()
	{
		// A paused controller neither animates nor runs a pending deferred deactivation.
		if(isPaused)
			return;
		
		spellAnimationController.Update();

		if(debugMode)
		{
			// Reapplying parameters clears reverse, so the inspector's reverse flag is applied
			// again right after.
			if(prevFirstIndex != firstIndex || prevLastIndex != lastIndex)
			{
				prevFirstIndex = firstIndex;
				prevLastIndex = lastIndex;
				SetSpellAnimationParameters(spellAnimationType, firstIndex, lastIndex);
				if(reverse)
					ActivateReverse();
				else
					DeactivateReverse();
			}
			if(prevChangeDelay != changeDelay)
			{
				prevChangeDelay = changeDelay;
				SetChangeDelay(changeDelay);
			}
			if(prevReverse != reverse)
			{
				prevReverse = reverse;
				if(reverse)
					ActivateReverse();
				else
					DeactivateReverse();
			}
		}

		// HideSprite pauses only the animation, so a deferred deactivation still fires here.
		if(deactivateTimer != null && deactivateTimer.IfReady())
		{
			Deactivate();
		}
	}

	public void Pause()
	{
		isPaused = true;
		spellAnimationController.Pause();
	}

	public void Resume()
	{
		isPaused = false;
		spellAnimationController.Resume();
	}
	#endregion

	#region Private helper methods
	SpellAnimationController GetSpellAnimationController()
	{
		return spellAnimationController;
	}

	void ListenerFinalSpriteReachedAction()
	{
		if(OnFinalSpriteReachedAction != null)
			OnFinalSpriteReachedAction(this);
	}
	
	void ListenerFirstSpriteReachedAction()
	{
		if(OnFirstSpriteReachedAction != null)
			OnFirstSpriteReachedAction(this);
	}
	
	void ListenerFinalSpriteShownAction()
	{
		if(OnFinalSpriteShownAction != null)
			OnFinalSpriteShownAction(this);
	}

	void ListenerSpriteChanged()
	{
		if(OnSpriteChanged != null)
			OnSpriteChanged(this);
	}

	public void ActivateCurrentFrameSprit()
	{
		spellAnimationController.ActivateCurrentFrameSprit();
	}

	public void HideSprite()
	{
		spellAnimationController.HideSprite();
		spellAnimationController.Pause();
	}

	#endregion

	#region Public helper methods

	public void Activate()
	{
		isActive = true;
		isPaused = false;
		// Cancels any deferred deactivation left over from the previous use.
		deactivateTimer = null;
		GetSpellAnimationController().Resume();
		GetGameObject().SetActive(true);
	}

	public void Deactivate(float time)
	{
		// This only records the deadline; Update performs the real Deactivate once the timer is
		// ready.
		deactivateTimer = new CALRALIO.Core.CALRALIO_Timer().Wait(time);
	}

	public void Deactivate()
	{
		// Clearing the events means no spell gets callbacks after release, even one that never
		// unsubscribed.
		OnFinalSpriteReachedAction = null;
		OnFinalSpriteShownAction = null;
		OnFirstSpriteReachedAction = null;
		OnSpriteChanged = null;
		isActive = false;
		isPaused = false;
		GetGameObject().SetActive(false);
		SetCurrentFrame(0);
		SetSpriteContainerLocalPosition(Vector3.zero);
		spriteRenderer.sortingOrder = 0;
		DeactivateReverse();
		// The object goes back under defaultParent, the parent given by SetDefaultParent, undoing
		// any SetParent call.
		GetTransform().SetParent(defaultParent);
		spriteContainer.localRotation = Quaternion.identity;
		GetTransform().localRotation = Quaternion.identity;
		SetColor(new Color(1,1,1,1));
		SetLocalScale(new Vector3(1,1,1));
		spriteRenderer.sortingLayerName = "Default";
		// Children's layers are reset only when SetLayer was used, which avoids a walk over all
		// children otherwise.
		if(layerChanged)
		{
			layerChanged = false;
			GetTransform().SetLayerToAllChildren("Default");
		}
	}

	/// <summary>
	/// An equal first and last index gives a static single-frame sprite that Update never advances.
	/// </summary>
	public SimpleSpellController SetSpellAnimationParameters(SpellAnimationType spellAnimationType, int firstIndex)
	{
		SetSpellAnimationParameters(spellAnimationType, firstIndex, firstIndex);
		return this;
	}

	public SimpleSpellController SetSpellAnimationParameters(SpellAnimationType spellAnimationType, int firstIndex, int lastIndex)
	{
		this.firstIndex = firstIndex;
		this.lastIndex = lastIndex;

		this.spellAnimationType = spellAnimationType;

		GetSpellAnimationController().SetSpellAnimationParameters(spellAnimationType, firstIndex, lastIndex);
		// Draws the current frame at once. The frame index is not reset here, so callers set it
		// with SetCurrentFrame when needed.
		ActivateCurrentFrameSprit();

		return this;
	}

	public void SetColor(Color value)
	{
		spriteRenderer.color = value;
	}

	public void SetCurrentFrame(int value)
	{
		GetSpellAnimationController().SetCurrentFrame(value);
		ActivateCurrentFrameSprit();
	}
	
	public int GetCurrentFrame()
	{
		return GetSpellAnimationController().GetFrame();
	}

	public SimpleSpellController SetChangeDelay(float value)
	{
		changeDelay = value;
		GetSpellAnimationController().SetChangeDelay(value);
		return this;
	}

	public SimpleSpellController SetDefaultParent(Transform value)
	{
		defaultParent = value;
		return this;
	}

	public SimpleSpellController ActivateReverse()
	{
		GetSpellAnimationController().ActivateReverse();
		return this;
	}

	public SimpleSpellController DeactivateReverse()
	{
		GetSpellAnimationController().DeactivateReverse();
		return this;
	}

	public SimpleSpellController SetSpriteContainerRotation(float angle, Vector3 axis)
	{
		// Rotates relative to the current rotation, so repeated calls add up. The Quaternion
		// overload sets the world rotation outright.
		spriteContainer.Rotate(axis, angle);
		return this;
	}

	public SimpleSpellController SetParent(Transform parent)
	{
		GetTransform().SetParent(parent);
		return this;
	}

	public SimpleSpellController SetSpriteContainerRotation(Quaternion quaternion)
	{
		spriteContainer.rotation = quaternion;
		return this;
	}

	public SimpleSpellController SetSpriteContainerLocalPosition(Vector3 value)
	{
		spriteContainer.localPosition = value;
		return this;
	}

	public SimpleSpellController SetLocalPosition(Vector3 value)
	{
		GetTransform().localPosition = value;
		return this;
	}

	public SimpleSpellController SetLocalScale(Vector3 value)
	{
		GetTransform().localScale = value;
		return this;
	}

	public SimpleSpellController SetSpriteLayer(string value)
	{
		spriteRenderer.sortingLayerName = value;
		return this;
	}

	public SimpleSpellController SetLayer(string value)
	{
		layerChanged = true;
		GetTransform().SetLayerToAllChildren(value);
		return this;
	}

	public SimpleSpellController SetSortingOrder(int value)
	{
		spriteRenderer.sortingOrder = value;
		return this;
	}

	public CALRALIO.Types.SpellAnimationTypes.SpellAnimationType GetSpellAnimationType()
	{
		return spellAnimationType;
	}

	public int GetFrame()
	{
		return spellAnimationController.GetFrame();
	}

	public Transform GetTransform()
	{
		// Caches the transform on the first call.
		return hashTransform ?? (hashTransform = transform);
	}

	public GameObject GetGameObject()
	{
		return hashGameObject ?? (hashGameObject = gameObject);
	}

	public bool PoolIfObjectActive()
	{
		return isActive;
	}

	#endregion

}
