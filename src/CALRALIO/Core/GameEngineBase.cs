/*
 * Central scene component that builds and drives the game's managers, modules, settings and
 * canvases. On Start it runs Initilization, enables the subclass, and subscribes to scene-load,
 * billing and points events. Update and FixedUpdate then tick every enabled module and manager,
 * modules first. The static instance and the Get methods let other code look these objects up by
 * type, and the token component is passed into lifecycle calls. When a scene load begins, the
 * engine drops its event subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALRALIO.MainMenuScene;
using CALRALIO.LauncherScene;

namespace CALRALIO.Core
{
	public abstract class GameEngineBase : MonoBehaviour
	{
		/// <summary>
		/// Raised with the parsed purchase type after a finished in-app purchase has been saved.
		/// </summary>
		public Action<InAppViewController.InAppTypes> OnInAppPurchaseCompletedAction;
		public Action OnPointsCountChangeAction;

		/// <summary>
		/// Applied to Application.targetFrameRate on any fixed step where the two values differ.
		/// </summary>
		private readonly int mFrameRate = -1;

		[SerializeField]
		[Header("Canvases:")]
		private CanvasBase[] canvases;

		[SerializeField]
		[Header("Settings:")]
		private ManagerSettingsBase[] settings;

		private List<ManagerBase> createdManagersList;
		private List<ModuleBase> createdModulesList;

		/// <summary>
		/// Set by the constructor, so GetInstance returns the most recently constructed engine.
		/// </summary>
		private static GameEngineBase instance;

		private GameEngineToken hashGameEngineToken;
		private GameObject hashGameObject;

		private int fixedUpdatesCount;
		/// <summary>
		/// Filled by Asd and activated once, on the sixtieth fixed step.
		/// </summary>
		private List<GameObject> objectsToActivate = new List<GameObject>();

		protected abstract List<Type> GetModulesList();
		protected abstract List<Type> GetManagersList();

		protected abstract void EnableInherit(GameEngineToken token);
		protected abstract void DisableInherit(GameEngineToken token);

		protected abstract void OnApplicationFocusInherit(bool focusStatus);

		public GameEngineBase()
		{
			instance = this;
		}

		public static GameEngineBase GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Queues an object for activation. An object queued after the sixtieth fixed step is never
		/// activated by this class.
		/// </summary>
		public void Asd(GameObject gameObject)
		{
			objectsToActivate.Add(gameObject);
		}

		private void Start()
		{
			Initilization();

			//Enable this object
			EnableInherit(GetGameEngineToken());

			// Relies on GetModulesList including ModuleLoadScene, since GetModule returns null
			// otherwise.
			GetInstance().GetModule<ModuleLoadScene>().OnBeforeLoadStart += ListenerBeforeLoadStart;

			var googlePlayInAppBilling = (GooglePlayInAppBilling)FindObjectOfType(typeof(GooglePlayInAppBilling));
			if(googlePlayInAppBilling != null)
			{
				googlePlayInAppBilling.OnInAppPurchaseFinishedAction += ListenerInAppPurchaseFinishedAction;
			}

			PointsObject.GetInstance().OnPointsCountChangeAction += ListenerPointsCountChangeAction;
		}

		public void OnApplicationFocus(bool focusStatus)
		{
			OnApplicationFocusInherit(focusStatus);
		}

		private void Update()
		{
			//Do update for each module
			foreach(ModuleBase module in createdModulesList)
			{
				// Modules and managers created by Initilization start disabled, so they are
				// skipped here until something calls Enable on them.
				if(module.IfEnable())
				{
					module.Update(GetGameEngineToken());
				}
			}

			//Do update for each manager
			foreach(ManagerBase manager in createdManagersList)
			{
				if(manager.IfEnable())
				{
					manager.Update(GetGameEngineToken());
				}
			}
		}

		private void FixedUpdate()
		{
			// The counter is tested for equality, so the queued objects are activated on exactly
			// one step.
			if((fixedUpdatesCount += 1) == 60)
			{
				foreach(GameObject a in objectsToActivate)
				{
					a.SetActive(true);
				}
			}

			if(mFrameRate != Application.targetFrameRate)
			{
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = mFrameRate;
			}

			//Do fixed update for each module
			foreach(ModuleBase module in createdModulesList)
			{
				if(module.IfEnable())
				{
					module.FixedUpdate(GetGameEngineToken());
				}
			}

			//Do fixed update for each manager
			foreach(ManagerBase manager in createdManagersList)
			{
				if(manager.IfEnable())
				{
					manager.FixedUpdate(GetGameEngineToken());
				}
			}
		}

		/// <summary>
		/// Tears down anything left from a previous run before rebuilding. Existing modules and
		/// managers are disabled and canvases destroyed. Settings are then initialized before
		/// canvases, and fresh manager and module lists are created. New instances come from each
		/// type's parameterless constructor and are left disabled.
		/// </summary>
		private void Initilization()
		{
			//Disable modules list if list is created
			if(createdModulesList != null)
			{
				foreach(ModuleBase a in createdModulesList)
				{
					a.Disable(GetGameEngineToken());
				}
			}

			//Disable managers list if list is created
			if(createdManagersList != null)
			{
				foreach(ManagerBase a in createdManagersList)
				{
					a.Disable();
				}
			}

			//Destory canvases
			foreach(CanvasBase a in canvases)
			{
				a.Destroy(GetGameEngineToken());
			}

			//Initialize settings
			foreach(ManagerSettingsBase a in settings)
			{
				a.Initialize(GetGameEngineToken());
			}

			//Initialize canvases
			foreach(CanvasBase a in canvases)
			{
				a.Initialize(GetGameEngineToken());
			}

			//Create managers list
			createdManagersList = new List<ManagerBase>();
			// Each type must derive from ManagerBase and have a public parameterless constructor,
			// or the Activator call or the cast throws.
			foreach(Type a in GetManagersList())
			{
				createdManagersList.Add((ManagerBase)Activator.CreateInstance(a));
			}

			//Create modules list
			createdModulesList = new List<ModuleBase>();
			foreach(Type a in GetModulesList())
			{
				createdModulesList.Add((ModuleBase)Activator.CreateInstance(a));
			}
		}

		/// <summary>
		/// Returns the first manager assignable to T in creation order, or null if none matches.
		/// </summary>
		public T GetManager<T>() where T : ManagerBase
		{
			foreach(ManagerBase manager in createdManagersList)
			{
				if(manager is T)
				{
					return (T)Convert.ChangeType(manager, typeof(T));
				}
			}

			return null;
		}

		public T GetModule<T>() where T:ModuleBase
		{
			foreach(ModuleBase module in createdModulesList)
			{
				if(module is T)
				{
					return (T)Convert.ChangeType(module, typeof(T));
				}
			}

			return null;
		}

		public T GetSettings<T>() where T:ManagerSettingsBase
		{
			foreach(ManagerSettingsBase a in settings)
			{
				if(a is T)
				{
					return (T)Convert.ChangeType(a, typeof(T));
				}
			}

			return null;
		}

		public T GetCanvas<T>() where T : CanvasBase
		{
			foreach(CanvasBase a in canvases)
			{
				if(a is T)
				{
					return (T)Convert.ChangeType(a, typeof(T));
				}
			}

			return null;
		}

		/// <summary>
		/// Asks each canvas in inspector order and returns the first panel of type T that it finds.
		/// </summary>
		public T GetPanel<T>() where T : PanelBase
		{
			foreach(CanvasBase a in canvases)
			{
				var panel = a.GetPanel<T>();
				if(panel != null)
				{
					return panel;
				}
			}

			return null;
		}

		/// <summary>
		/// Removes this handler together with the billing and points handlers that Start added.
		/// </summary>
		private void ListenerBeforeLoadStart()
		{
			GetInstance().GetModule<ModuleLoadScene>().OnBeforeLoadStart -= ListenerBeforeLoadStart;

			var googlePlayInAppBilling = (GooglePlayInAppBilling)FindObjectOfType(typeof(GooglePlayInAppBilling));
			if(googlePlayInAppBilling != null)
			{
				googlePlayInAppBilling.OnInAppPurchaseFinishedAction -= ListenerInAppPurchaseFinishedAction;
			}

			PointsObject.GetInstance().OnPointsCountChangeAction -= ListenerPointsCountChangeAction;
		}

		private void ListenerPointsCountChangeAction()
		{
			if(OnPointsCountChangeAction != null)
			{
				OnPointsCountChangeAction();
			}
		}

		public void ListenerInAppPurchaseFinishedAction(string sku)
		{
			// The sku string becomes an InAppTypes value, and the rest of the handler works only
			// with that value.
			var inAppType = CALRALIO_Helper.ParseEnum<InAppViewController.InAppTypes>(sku);
			var moduleInAppSettings = GetSettings<ModuleInAppSettings>();
			moduleInAppSettings.SaveBoughtInApp(inAppType);

			if(OnInAppPurchaseCompletedAction != null)
			{
				OnInAppPurchaseCompletedAction(inAppType);
			}

			// The achievements module is enabled here if it was not already, before its view is
			// created and shown for the purchase.
			var achievementsController = GetModule<ModuleAchievements>();
			achievementsController.Enable(GetGameEngineToken());
			var achievementsPopup = achievementsController.CreateAchievementsView();
			achievementsPopup.Activate(inAppType, true);
		}

		/// <summary>
		/// Finds the token component on this object, adds one if it is absent, and caches it for
		/// later calls.
		/// </summary>
		protected GameEngineToken GetGameEngineToken()
		{
			if (hashGameEngineToken == null) hashGameEngineToken = GetComponent<GameEngineToken>();
			if (hashGameEngineToken == null) hashGameEngineToken = gameObject.AddComponent<GameEngineToken>();
			return hashGameEngineToken;
		}
		protected GameObject GetGameObject()
		{
			return hashGameObject ?? (hashGameObject = gameObject);
		}
	}
}
