/*
 * Screen anchors of the NGUI HUD. The base Anchor caches its gameObject and transform on first
 * use. Each subclass registers itself in ObjectReferences in Awake, holds panels set in the
 * inspector, initializes most of them, and offers getters plus Activate and Deactivate, which
 * switch the whole anchor object on or off. TutorialModule uses these switches to hide the HUD
 * during a demonstration and bring it back afterwards.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
	/// <summary>
	///TopAnchor, BottomAnchor, CenterAnchor...;
	/// </summary>
	public class Anchor : MonoBehaviour
	{
		/// <summary>
		/// Filled on the first getter call and reused afterwards.
		/// </summary>
		private GameObject                 hashGameObject;
		private Transform                  hashTransform;

		
		/// <summary>
		/// Protected, so only the anchor subclasses switch their own object.
		/// </summary>
		protected GameObject GetGameObject()
		{
			return hashGameObject ?? (hashGameObject = gameObject);
		}

		public Transform GetTransform()
		{
			return hashTransform ?? (hashTransform = transform);
		}
	}

	
	/// <summary>
	/// Registers in Awake and initializes its panels in Start, so other objects' Awake
	/// registrations already exist when the panels initialize.
	/// </summary>
	public class BottomAnchor : Anchor
	{
		public PanelPlayerSpells panelPlayerSpells;
		public PanelRewardsClose panelRewardsClose;
		
		private void Awake()
		{
			CALRALIO.Core.ObjectReferences.bottomAnchor = this;
		}
		
		private void Start()
		{
			panelPlayerSpells.Initialize();
			panelRewardsClose.Initialize();
		}

		public PanelPlayerSpells GetPanelPlayerSpells()
		{
			return panelPlayerSpells;
		}
		
		public PanelRewardsClose GetPanelRewardsClose()
		{
			return panelRewardsClose;
		}
		
		/// <summary>
		/// Switching the anchor object also hides or shows every child panel under it.
		/// </summary>
		public void Activate()
		{
			GetGameObject().SetActive(true);
		}

		public void Deactivate()
		{
			GetGameObject().SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Holds the damage info, bot info and tutorial panels that TutorialModule reads through these
	/// getters.
	/// </summary>
	public class BottomLeftAnchor : Anchor
	{
		public DamageInfoPanel damageInfoPanel;

		public BotWorldInfoInfoPanel botWorldInfoInfoPanel;
		
		public PanelTutorial panelTutorial;
		public PanelTutorialButtons panelTutorialButtons;

		private void Awake()
		{
			CALRALIO.Core.ObjectReferences.bottomLeftAnchor = this;
		}
		
		private void Start()
		{
			damageInfoPanel.Initialize();
			botWorldInfoInfoPanel.Initialize();
			panelTutorial.Initialize();
			panelTutorialButtons.Initialize();
		}


		//JoystickDragAction
		public delegate void JoystickDragAction(float moveX, float moveY);
		/// <summary>
		/// Raised by ListenerJoystickDragAction; the null check skips raising it when no handler is
		/// subscribed.
		/// </summary>
		public event JoystickDragAction OnJoystickDragAction;
		
		public void ListenerJoystickDragAction(float moveX, float moveY)
		{
			if(OnJoystickDragAction != null) OnJoystickDragAction(moveX, moveY);
		}
			
		
		
		public DamageInfoPanel GetDamageInfoPanel()
		{
			return damageInfoPanel;
		}
		
		public BotWorldInfoInfoPanel GetBotWorldInfoInfoPanel()
		{
			return botWorldInfoInfoPanel;
		}
			
		
		public PanelTutorial GetPanelTutorial()
		{
			return panelTutorial;
		}
		
		public PanelTutorialButtons GetPanelTutorialButtons()
		{
			return panelTutorialButtons;
		}
		
		
		public void Activate()
		{
			GetGameObject().SetActive(true);
		}

		public void Deactivate()
		{
			GetGameObject().SetActive(false);
		}
	}

	
	
	/// <summary>
	/// Initializes the spells and team-count panels in Awake, earlier than other anchors do, and
	/// the camera listener panel in Start.
	/// </summary>
	public class BottomRightAnchor : Anchor
	{

		public CameraListenerPanel cameraListenerPanel;
		public SpellsPanel spellsPanel;
		public PanelTeam1SingsCount panelTeam1SingsCount;
		public PanelPositionsHolder panelPositionsHolder;
		
		private void Awake()
		{
			CALRALIO.Core.ObjectReferences.bottomRightAnchor = this;
			spellsPanel.Initialize();
			panelTeam1SingsCount.Initialize();
		}
		
		private void Start()
		{
			cameraListenerPanel.Initialize();
		}
		
		
		public CameraListenerPanel GetCameraListenerPanel()
		{
			return cameraListenerPanel;
		}
		
		public SpellsPanel GetSpellsPanel()
		{
			return spellsPanel;
		}

		public PanelTeam1SingsCount GetPanelTeam1SingsCount()
		{
			return panelTeam1SingsCount;
		}

		public PanelPositionsHolder GetPanelPositionsHolder()
		{
			return panelPositionsHolder;
		}
		
		public void Activate()
		{
			GetGameObject().SetActive(true);
		}

		public void Deactivate()
		{
			GetGameObject().SetActive(false);
		}

		/// <summary>
		/// Switches only these three child panels and leaves the anchor and its camera listener
		/// panel active; ActivatePanelsExcept below switches the same three back on.
		/// </summary>
		public void DeactivatePanelsExcept()
		{
			spellsPanel.GetGameObject().SetActive(false);
			panelTeam1SingsCount.GetGameObject().SetActive(false);
			panelPositionsHolder.GetGameObject().SetActive(false);
		}
		
		public void ActivatePanelsExcept()
		{
			spellsPanel.GetGameObject().SetActive(true);
			panelTeam1SingsCount.GetGameObject().SetActive(true);
			panelPositionsHolder.GetGameObject().SetActive(true);
		}
	}

	
	/// <summary>
	/// panelBlockAllClicks is a blocker object: input is cut off while it is active.
	/// </summary>
	public class CenterAnchor : Anchor
	{
		public MainTimerPanel mainTimerPanel;
		public PanelPositionsHolder panelPositionsHolder;
		public GameObject panelBlockAllClicks;
		
		public NguiHandController nguiHandController;

		private void Awake()
		{
			CALRALIO.Core.ObjectReferences.centerAnchor = this;
		}

		private void Start()
		{
			mainTimerPanel.Initialize();
			panelPositionsHolder.Initialize();
		}
		
		public MainTimerPanel GetMainTimerPanel()
		{
			return mainTimerPanel;
		}
		
		public PanelPositionsHolder GetPanelPositionsHolder()
		{
			return panelPositionsHolder;
		}

		/// <summary>
		/// Allowing clicks means hiding the blocker; DisableAllClicks shows it again.
		/// </summary>
		public void EnableAllClicks()
		{
			panelBlockAllClicks.SetActive(false);
		}
		
		public void DisableAllClicks()
		{
			panelBlockAllClicks.SetActive(true);
		}
		

		public void Activate()
		{
			GetGameObject().SetActive(true);
		}

		public void Deactivate()
		{
			GetGameObject().SetActive(false);
		}

		public NguiHandController GetNguiHandController()
		{
			return nguiHandController;
		}
	}

	
	/// <summary>
	/// Registers in Awake and initializes the settings and rewards panels in Start.
	/// </summary>
	public class TopAnchor : Anchor
	{
		public PanelSettings panelSettings;
		public PanelRewards panelRewards;
		
		private void Awake()
		{
			CALRALIO.Core.ObjectReferences.topAnchor = this;
		}
		
		private void Start()
		{
			panelSettings.Initialize();
			panelRewards.Initialize();
		}

		public PanelSettings GetPanelSettings()
		{
			return panelSettings;
		}
		
		public PanelRewards GetPanelRewards()
		{
			return panelRewards;
		}
		
		public void Activate()
		{
			GetGameObject().SetActive(true);
		}

		public void Deactivate()
		{
			GetGameObject().SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Start initializes four of its five panels; panelHumanoidCount is only exposed through its
	/// getter.
	/// </summary>
	public class TopLeftAnchor : Anchor
	{
		public KillInfoPanel killInfoPanel;
		public PanelGameTimer panelGameTimer;
		public ExtraPanel extraPanel;
		public PanelPositionsHolder panelPositionsHolder;
		public PanelHumanoidCount panelHumanoidCount;

		private void Awake()
		{
			CALRALIO.Core.ObjectReferences.topLeftAnchor = this;
		}
		
		private void Start()
		{
			killInfoPanel.Initialize();
			panelGameTimer.Initialize();
			extraPanel.Initialize();
			panelPositionsHolder.Initialize();
		}

		public KillInfoPanel GetKillInfoPanel()
		{
			return killInfoPanel;
		}
		
		public PanelGameTimer GetPanelGameTimer()
		{
			return panelGameTimer;
		}
		
		public PanelPositionsHolder GetPanelPositionsHolder()
		{
			return panelPositionsHolder;
		}
		
		public ExtraPanel GetExtraPanel()
		{
			return extraPanel;
		}

		public PanelHumanoidCount GetPanelHumanoidCount()
		{
			return panelHumanoidCount;
		}

		public void Activate()
		{
			GetGameObject().SetActive(true);
		}

		public void Deactivate()
		{
			GetGameObject().SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Registers in Awake and initializes the signs and bought-spells panels in Start.
	/// </summary>
	public class TopRightAnchor : Anchor
	{
		public SignsPanel signsPanel;
		public PanelBoughtPlayerSpells panelBoughtPlayerSpells;
		
		private void Awake()
		{
			CALRALIO.Core.ObjectReferences.topRightAnchor = this;
		}
		
		private void Start()
		{
			signsPanel.Initialize();
			panelBoughtPlayerSpells.Initialize();
		}

		public SignsPanel GetSignsPanel()
		{
			return signsPanel;
		}
		
		public PanelBoughtPlayerSpells GetPanelBoughtPlayerSpells()
		{
			return panelBoughtPlayerSpells;
		}
		
		public void Activate()
		{
			GetGameObject().SetActive(true);
		}

		public void Deactivate()
		{
			GetGameObject().SetActive(false);
		}
	}

}
