// The Main (tournament) scene as the Unity editor would hold it: the MainScene.GameEngine with its settings, the
// CanvasInterface with the panels the modules look up, the cameras, the self-registering settings MonoBehaviours, and
// plain prefab objects built from the game's own components. References the code only passes around are filled with
// plain child objects of the field's type (see EditorFill); art is the engine stand-in's placeholder assets.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CALRALIO.Achivments;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;
using CALRALIO.PanelBattleSettings;
using CALRALIO.Settings;
using CALRALIO.Spells;
using CALRALIO.Types.SpellAnimationTypes;
using CALRALIO.Types.SpellTypes;
using Engine = CALRALIO.MainScene.GameEngine;

public static class TournamentScene
{
	/// <summary>
	/// Four spell types used both for page 1's spell list and for SettingsCards' card info.
	/// </summary>
	static readonly SpellType[] CardTypes = { SpellType.FALL_FIRE_BULLET, SpellType.FALL_HEAL_BULLET, SpellType.LIGHTNING_ELECTRIC, SpellType.MASS_HEAL };

	public static Engine Build()
	{
		GameObject root = new GameObject("GameEngine");
		// The root stays inactive while it is assembled, so no component's Awake runs before all
		// serialized fields are set.
		root.SetActive(false);

		// The self-registering settings MonoBehaviours.
		AvatarsSettings avatars = root.AddComponent<AvatarsSettings>();
		// Seven avatars with ids 1 to 7, and sprites loaded by the names SetN, BattleN and
		// TurnametN.
		EngineLoop.SetField(avatars, "avatars", Enumerable.Range(1, 7).Select(id => new AvatarsSettings.Avatar
			{ id = id, spriteName = "Set" + id, color = Color.white, forBattle = Art<Sprite>("Battle" + id), forTurnamet = Art<Sprite>("Turnamet" + id) }).ToArray());
		AchievementsSettings achievements = root.AddComponent<AchievementsSettings>();
		// One achievement entry for each enum value, with its name as description and sprite name.
		achievements.achievements = ((AchievementsSettings.AchievementType[])Enum.GetValues(typeof(AchievementsSettings.AchievementType)))
			.Select(type => new AchievementsSettings.Achievement { achievementType = type, description = type.ToString(), sprite = Art<Sprite>(type.ToString()) }).ToArray();
		achievements.uiAchievementsView = Prefab<AchievementsView>("AchievementsView").GetComponent<RectTransform>();
		achievements.uiAchievement = Prefab<AchievmentController>("Achievement").GetComponent<RectTransform>();
		achievements.tournamentMedalPrefab = Prefab<Image>("TournamentMedal").GetComponent<RectTransform>();
		root.AddComponent<OpenableSettings>();
		CommonSettings common = root.AddComponent<CommonSettings>();
		common.handSprite = Art<Sprite>("Hand");
		common.handClickedSprite = Art<Sprite>("HandClicked");
		common.simpleSpellPrefab = Prefab<SimpleSpellController>("SimpleSpell").transform;
		root.AddComponent<DifficultSettings>();
		HumanoidManagerSettings humanoids = root.AddComponent<HumanoidManagerSettings>();
		// Each humanoid prefab is built by Humanoid with the components the humanoid code fetches.
		humanoids.botPrefab = Humanoid<BotController>("Bot");
		humanoids.robotSupportPrefab = Humanoid<RobotSupportController>("RobotSupport");
		humanoids.robotPrefab = Humanoid<RobotController>("Robot");
		// Two animation types, each with 15 frame sprites named type_0 to type_14.
		root.AddComponent<SpellAnimationsSettings>().apellAnimations = new[] { SpellAnimationType.DAMAGE_1, SpellAnimationType.SPELL_2 }
			.Select(type => new SpellAnimationsSettings.SpellAnimation { spellAnimationType = type, sprites = Enumerable.Range(0, 15).Select(i => Art<Sprite>(type + "_" + i)).ToArray() }).ToArray();
		root.AddComponent<SpellsManager>();
		root.AddComponent<GooglePlayInAppBilling>();

		// The cameras of team selection: the main one fades with a sprite in front of it, the two view cameras slide.
		Transform mainCamera = new GameObject("MainCamera").transform;
		mainCamera.SetParent(root.transform);
		CameraScreenFader cameraFader = mainCamera.gameObject.AddComponent<CameraScreenFader>();
		// The fader's sprite is on a child of the main camera.
		cameraFader.hashSceneFader = Child(mainCamera, "Fader").gameObject.AddComponent<SpriteRenderer>();
		MoveTo3D frontViewCamera = new GameObject("FrontViewCamera").AddComponent<MoveTo3D>();
		MoveTo3D backViewCamera = new GameObject("BackViewCamera").AddComponent<MoveTo3D>();
		frontViewCamera.transform.SetParent(root.transform);
		backViewCamera.transform.SetParent(root.transform);

		// The canvas: a fader of its own and the panels, team selection's before the settings panel (whose page holds
		// another PanelDifficulty).
		Transform canvasTransform = Child(root.transform, "CanvasInterface");
		CanvasInterface canvas = canvasTransform.gameObject.AddComponent<CanvasInterface>();
		// The canvas has a fader of its own, separate from the main camera's.
		EngineLoop.SetField(canvas, "hashCameraScreenFader", Fader(canvasTransform, "ScreenFader"));
		PanelSelectTeam selectTeam = Panel<PanelSelectTeam>(canvasTransform);
		foreach(string button in new[] { "prevButton", "nextButton", "playButton" })
		{
			// A ButtonScaleController is added to the object of each select-team button that Fill
			// created.
			EngineLoop.GetField<Component>(selectTeam, button).gameObject.AddComponent<ButtonScaleController>();
		}
		Panel<PanelOpenSet>(canvasTransform);
		Panel<PanelDifficulty>(canvasTransform);
		Panel<PanelMoveToPoints>(canvasTransform);
		Panel<PanelPlayersStatistics>(canvasTransform);
		Panel<PanelMainPlayerPreBattle>(canvasTransform);
		Panel<PanelButtonsTopRight>(canvasTransform);
		Panel<PanelButtonsBottomLeft>(canvasTransform);
		Panel<PanelButtonsBottomRight>(canvasTransform);
		// The lvl-1 scene fader panel is given its own CameraScreenFader with an Image.
		EngineLoop.SetField(Child(canvasTransform, "PanelSceneFaderLvl1").gameObject.AddComponent<PanelSceneFaderLvl1>(), "cameraScreenFader", Fader(canvasTransform, "SceneFaderLvl1"));
		PanelBattleSettings battleSettings = Panel<PanelBattleSettings>(canvasTransform);
		Page1 page1 = EngineLoop.GetField<Page1>(battleSettings, "page1");
		// Page 1 gets six card images, each on its own child, and its spells from CardTypes with
		// matching sprites.
		page1.cards = Enumerable.Range(0, 6).Select(i => Child(page1.transform, "Card" + i).gameObject.AddComponent<Image>()).ToArray();
		page1.spells = CardTypes.Select(type => new Page1.Spell { spellType = type, sprite = Art<Sprite>(type.ToString()) }).ToArray();
		Page2 page2 = EngineLoop.GetField<Page2>(battleSettings, "page2");
		// Page 2 gets two cards. Each card object is given a filled ButtonController and then a
		// filled CardSettingsController of that spell type.
		EngineLoop.SetField(page2, "cards", new[] { SpellType.MASS_SPEED_INCREASE, SpellType.MASS_SHILD_INCREASE }.Select(type =>
		{
			GameObject card = Child(page2.transform, type.ToString()).gameObject;
			Fill(card.AddComponent<ButtonController>());
			CardSettingsController settingsCard = card.AddComponent<CardSettingsController>();
			settingsCard.spellType = type;
			Fill(settingsCard);
			return settingsCard;
		}).ToArray());
		// Every Progressbar under the root, inactive ones included, gets five value holders with
		// empty text arrays.
		foreach(Progressbar bar in root.GetComponentsInChildren<Progressbar>(true))
		{
			EngineLoop.SetField(bar, "values", Enumerable.Range(0, 5).Select(i => new Progressbar.ValuesHolder { text = new Text[0] }).ToArray());
		}

		// The ManagerSettingsBase objects the engine lists.
		SettingsCommon settingsCommon = root.AddComponent<SettingsCommon>();
		EngineLoop.SetField(settingsCommon, "mainCamera", mainCamera);
		EngineLoop.SetField(settingsCommon, "frontViewCamera", frontViewCamera);
		EngineLoop.SetField(settingsCommon, "backViewCamera", backViewCamera);
		EngineLoop.SetField(settingsCommon, "moveToPointPrefab", MoveToPointPrefab());
		EngineLoop.SetField(settingsCommon, "moveToPointBridge", BridgePrefab());
		EngineLoop.SetField(settingsCommon, "moveToPointLablePrefab", Prefab<Text>("MoveToPointLable").transform);
		EngineLoop.SetField(settingsCommon, "avatarPrefab", Prefab<AvatarController>("Avatar").transform);
		AvatarStatisticsController statistics = Prefab<AvatarStatisticsController>("AvatarStatistics");
		// The medals button of the statistics prefab gets a RectTransformModifier.
		EngineLoop.GetField<ButtonScaleController>(statistics, "medalsButton").gameObject.AddComponent<RectTransformModifier>();
		EngineLoop.SetField(settingsCommon, "avatarStatisticsPrefab", statistics.transform);
		EngineLoop.SetField(settingsCommon, "cardPrefab", Prefab<CardController>("Card").transform);
		EngineLoop.SetField(settingsCommon, "progressbarPrefab", Prefab<ProgressbarController>("Progressbar").transform);
		// Fill runs after the explicit SetField calls because it skips fields that are already
		// set, so it only fills what is left.
		Fill(settingsCommon);
		SettingsCards settingsCards = root.AddComponent<SettingsCards>();
		EngineLoop.SetField(settingsCards, "cardInfo", CardTypes.Select(type => new SettingsCards.CardInfo { caption = type.ToString(), spellType = type, sprite = Art<Sprite>(type.ToString()) }).ToArray());
		SceneLoaderSettings sceneLoader = root.AddComponent<SceneLoaderSettings>();
		EngineLoop.SetField(sceneLoader, "panelSceneLoaderPrefab", Prefab<PanelSceneLoaderController>("PanelSceneLoader").GetComponent<RectTransform>());

		// The engine is added after its settings objects exist, and it gets the canvas, the
		// settings list and the main camera fader.
		Engine engine = root.AddComponent<Engine>();
		EngineLoop.SetField(engine, "canvases", new CanvasBase[] { canvas });
		EngineLoop.SetField(engine, "settings", new ManagerSettingsBase[] { settingsCommon, settingsCards, root.AddComponent<ModuleInAppSettings>(),
			root.AddComponent<CALRALIO.MainMenuScene.CommonSettings>(), root.AddComponent<CALRALIO.MainMenuScene.ManagerMusicSettings>(), sceneLoader });
		EngineLoop.SetField(engine, "cameraScreenFaders", new[] { cameraFader });
		// Activation runs Awake on everything just built; the engine starts on the next frame.
		root.SetActive(true);
		return engine;
	}

	/// <summary>The scene loaded again (its old objects unloaded) with what the prefs hold now, e.g. back from a battle.</summary>
	public static Engine Reload()
	{
		// Loading the level and stepping one frame clears the old objects before the scene is
		// built again, and the second frame starts it.
		Application.LoadLevel(SceneLoaderObject.GetInstance().tournamentSceneName);
		EngineLoop.Frame();
		Engine engine = Build();
		EngineLoop.Frame();
		return engine;
	}

	/// <summary>The player taps the button held in the owner's serialized field (or the component itself).</summary>
	public static void Click(Component owner, string field = null)
	{
		((IPointerClickHandler)(field == null ? owner : EngineLoop.GetField<Component>(owner, field))).OnPointerClick(null);
	}

	public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
	{
		// At most maxFrames frames are stepped; done is evaluated again at the end, so the result
		// reflects the last frame.
		for(int i = 0; i < maxFrames && !done(); i++)
		{
			EngineLoop.Frame();
		}
		return done();
	}

	static T Art<T>(string name) where T : UnityEngine.Object
	{
		// Resources.Load by name; it returns null when there is no asset by that name.
		return Resources.Load<T>(name);
	}

	static Transform Child(Transform parent, string name)
	{
		return EditorFill.Child(parent, name, true).transform;
	}

	static T Panel<T>(Transform canvas) where T : Component
	{
		// The panel sits on a child named after its type, and its unset references are filled.
		T panel = Child(canvas, typeof(T).Name).gameObject.AddComponent<T>();
		Fill(panel);
		return panel;
	}

	static CameraScreenFader Fader(Transform parent, string name)
	{
		Transform fader = Child(parent, name);
		// The fader and the Image it fades share the same child object.
		CameraScreenFader screenFader = fader.gameObject.AddComponent<CameraScreenFader>();
		screenFader.hashImage = fader.gameObject.AddComponent<Image>();
		return screenFader;
	}

	static T Prefab<T>(string name) where T : Component
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		// The RectTransform is added before the component, so the prefab is a UI object before
		// Fill adds children.
		prefab.AddComponent<RectTransform>();
		T component = prefab.AddComponent<T>();
		Fill(component);
		return component;
	}

	static Transform MoveToPointPrefab()
	{
		MoveToPointController point = Prefab<MoveToPointController>("MoveToPoint");
		// The point prefab gets a MainModel child with an Image.
		Child(point.transform, "MainModel").gameObject.AddComponent<Image>();
		return point.transform;
	}

	static Transform BridgePrefab()
	{
		Transform bridge = EngineLoop.NewPrefab("MoveToPointBridge").AddComponent<RectTransform>();
		// The bridge's image sits two levels down, at Bridge/MainModel.
		Child(Child(bridge, "Bridge"), "MainModel").gameObject.AddComponent<Image>();
		return bridge;
	}

	// A team member for display: the components the humanoid code gets, the hips bone the select-team canvases follow,
	// the main model with its mesh.
	static Transform Humanoid<T>(string name) where T : BotController
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		// The four engine components are added before the bot, and stickAnimator then takes the
		// Animator among them.
		foreach(Type type in new[] { typeof(Animator), typeof(NavMeshAgent), typeof(CapsuleCollider), typeof(Rigidbody) })
		{
			prefab.AddComponent(type);
		}
		T bot = prefab.AddComponent<T>();
		bot.stickAnimator = prefab.GetComponent<Animator>();
		bot.mainModel = new GameObject("MainModel").transform;
		bot.mainModel.SetParent(prefab.transform);
		// The mesh and hips objects are named with the sticky: prefix under MainModel.
		GameObject mesh = new GameObject("sticky:MainModel");
		mesh.transform.SetParent(bot.mainModel);
		new GameObject("sticky:Hips").transform.SetParent(bot.mainModel);
		// The mesh's SkinnedMeshRenderer is the bot's only renderer with material.
		EngineLoop.SetField(bot, "modelsWithMaterial", new Renderer[] { mesh.AddComponent<SkinnedMeshRenderer>() });
		return prefab.transform;
	}

	static void Fill(Component component)
	{
		// Always fills as UI objects (rect = true).
		EditorFill.Fill(component, true);
	}
}
