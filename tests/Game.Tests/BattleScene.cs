// The Battle scene as the editor would have saved it: the BattleScene.GameEngine root (loader, in-app, common and music
// settings, the uGUI canvas under its uiRoot), the self-registering settings, the pool manager, the NGUI camera and its
// seven anchors with their panels, the game camera, the battle managers with the move-to points, and the modules. The
// prefabs (bot, robot, robot support, bullets, explosions, NGUI infos, spell sprite, hand, team counter) are plain prefab
// objects holding the game's own components. Awake order follows the hierarchy order below, as the scene's is set.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Achivments;
using CALRALIO.Bot;
using CALRALIO.Buffs;
using CALRALIO.Bullets;
using CALRALIO.Bullets.Settings;
using CALRALIO.CameraModule;
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using CALRALIO.Ground.Signals;
using CALRALIO.Humanoid;
using CALRALIO.HumanoidKill;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;
using CALRALIO.Modifiers.Settings;
using CALRALIO.Modules;
using CALRALIO.MoveToPoints;
using CALRALIO.Ngui;
using CALRALIO.Player;
using CALRALIO.Players;
using CALRALIO.Settings;
using CALRALIO.Spells;
using CALRALIO.Teams;
using CALRALIO.Types.SpellAnimationTypes;

/// <summary>
/// Builds the Battle scene in code and drives its frames for the battle tests; everything reaches
/// the engine through EngineLoop, and private fields are read and written by name through its
/// GetField and SetField.
/// </summary>
public static class BattleScene
{
	/// <summary>
	/// References the tests need after Build. Everything else is reached through ObjectReferences
	/// or the hierarchy.
	/// </summary>
	public class Objects
	{
		public CALRALIO.BattleScene.GameEngine engine;
		public GameModule gameModule;
		public GameManager gameManager;
		public RewardsModule rewardsModule;
		public TutorialModule tutorialModule;
		public MoveToPointManager moveToPointManager;
		public CameraController cameraController;
	}

	/// <summary>
	/// Enters the Battle scene (ally set 1 against set 2) and builds its objects; their Start runs on the next frame.
	/// The tutorial runs when firstLaunch; fromTournament marks the battle as loaded from the tournament map; roundTime is
	/// the round's length as the battle settings panel stores it (60, 90 or 120 seconds).
	/// </summary>
	public static Objects Build(bool firstLaunch = false, bool fromTournament = false, int roundTime = 90)
	{
		// The loader object learns the scene's parameters before the level load, and the load
		// itself only takes effect when EngineLoop.Frame runs next.
		SceneLoaderObject.GetInstance().LoadBattleScene(fromTournament, 1, 2);
		Application.LoadLevel(SceneLoaderObject.GetInstance().battleSceneName);
		EngineLoop.Frame();
		// The pref stores 0 on a first launch and 1 otherwise. It is written before any of the
		// scene's GameEngine objects exist.
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), firstLaunch ? 0 : 1);
		// Stored as a string under the battle settings key, so the round length is read the same
		// way as a value saved from the settings panel.
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, "RoundTimeLevel1_value"), roundTime.ToString());

		Objects o = new Objects();
		GameObject root = new GameObject("GameEngine");
		// The root stays inactive while it is built, so no Awake runs on half-wired components.
		// Activating it at the end wakes them all in hierarchy order.
		root.SetActive(false);
		o.engine = BuildEngine(root);
		BuildSettings(Child(root.transform, "Settings"));
		Child(root.transform, "PoolManager").AddComponent<PoolManager>();
		BuildNgui(Child(root.transform, "UI Root"));
		GameObject camera = Child(root.transform, "Main Camera");
		camera.AddComponent<Camera>();
		// Tilts the game camera 50 degrees down about the X axis.
		camera.transform.rotation = Quaternion.Euler(50, 0, 0);
		o.cameraController = camera.AddComponent<CameraController>();
		o.moveToPointManager = BuildManagers(Child(root.transform, "Managers"));
		GameObject modules = Child(root.transform, "Modules");
		o.gameManager = modules.AddComponent<GameManager>();
		o.gameModule = modules.AddComponent<GameModule>();
		o.rewardsModule = modules.AddComponent<RewardsModule>();
		o.tutorialModule = modules.AddComponent<TutorialModule>();
		// Sets the private point field by reflection. The path is relative to the Managers object,
		// so this must come after BuildManagers has created MoveToPoints/TutorialPoint.
		EngineLoop.SetField(o.tutorialModule, "point", o.moveToPointManager.transform.Find("MoveToPoints/TutorialPoint").GetComponent<MoveToPoint>());
		root.SetActive(true);
		return o;
	}

	/// <summary>Runs frames until the start countdown (of the round or of the death match) has launched the fighters.</summary>
	public static bool RunUntilLaunched(int maxFrames = 1000)
	{
		// At least one frame always runs before the check. The result is false only when maxFrames
		// frames pass with the timer still set.
		for(int i = 0; i < maxFrames; i++)
		{
			EngineLoop.Frame();
			// The game module clears its start timer to null once the countdown has launched the
			// fighters, and that null is the only signal tested here.
			if(EngineLoop.GetField<CALRALIO_Timer>(ObjectReferences.gameModule, "startGameTimer") == null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs frames until the round has ended and the death match's fighters are launched; the player meanwhile answers
	/// each card-buy hint by buying the card.
	/// </summary>
	public static bool RunUntilDeathMatch(int maxFrames = 10000)
	{
		// Before each frame, any pending card-buy hold is answered, so the battle can move past it
		// toward the round's end.
		for(int i = 0; i < maxFrames && !ObjectReferences.gameModule.IfDeathMatch(); i++)
		{
			BuyOfferedCard();
			EngineLoop.Frame();
		}
		// Once the death match has begun, its own start countdown still has to finish, so
		// RunUntilLaunched waits with its default limit of 1000 frames.
		return ObjectReferences.gameModule.IfDeathMatch() && RunUntilLaunched();
	}

	/// <summary>
	/// When a shop card has become affordable, the battle holds with a hand pointing at it: the player then clicks the
	/// card and confirms the buy. False when no card is offered this way.
	/// </summary>
	public static bool BuyOfferedCard()
	{
		// The game module raises this flag while it holds the battle for the card-buy hint.
		if(!EngineLoop.GetField<bool>(ObjectReferences.gameModule, "isTutorialActivateCardBuy"))
		{
			return false;
		}
		CardsContainer shop = EngineLoop.GetField<CardsContainer>(ObjectReferences.cardsManager, "team1CardsContainerActive");
		// Takes the first active team-1 card whose NGUI info is enabled and sends it the OnClick
		// message. First throws if the flag is up but no card is enabled.
		EngineLoop.Send(shop.GetActiveCards().First(card => card.nguiSpellInfoController.IfEnable()).nguiSpellInfoController, "OnClick");
		// Clicking the card opens the buy confirmation, and pressing its yes button completes the
		// purchase.
		ObjectReferences.bottomRightAnchor.GetSpellsPanel().buyProvementPopup.yesButton.OnClick();
		return true;
	}

	/// <summary>Runs frames for the given seconds of game time.</summary>
	public static void Run(float seconds, float deltaTime = 0.02f)
	{
		// Subtracting 0.001 keeps floating error from adding a frame. For 1 s at 0.02, 1/0.02 may
		// come out just over 50, and the epsilon keeps the ceiling at 50. For 5.9 s, 294.99…
		// rounds up to 295.
		EngineLoop.Frames((int)Math.Ceiling(seconds / deltaTime - 0.001f), deltaTime);
	}

	static CALRALIO.BattleScene.GameEngine BuildEngine(GameObject root)
	{
		GameObject loader = EngineLoop.NewPrefab("PanelSceneLoader");
		loader.AddComponent<RectTransform>();
		PanelSceneLoaderController panel = loader.AddComponent<PanelSceneLoaderController>();
		// Each Image child is named after the panel field it fills.
		foreach(string field in new[] { "substrateLvl1", "substrateLvl2", "progressbarBack", "progressbarFront" })
		{
			EngineLoop.SetField(panel, field, Child(loader.transform, field).AddComponent<Image>());
		}
		SceneLoaderSettings loaderSettings = root.AddComponent<SceneLoaderSettings>();
		EngineLoop.SetField(loaderSettings, "panelSceneLoaderPrefab", loader.GetComponent<RectTransform>());
		GameObject uiRoot = Child(root.transform, "uiRoot");
		// The uGUI tree starts inactive, and GameEngine gets a reference to it.
		uiRoot.SetActive(false);
		GameObject canvas = Child(uiRoot.transform, "CanvasInterface");
		canvas.AddComponent<RectTransform>();
		CALRALIO.BattleScene.GameEngine engine = root.AddComponent<CALRALIO.BattleScene.GameEngine>();
		engine.uiRoot = uiRoot;
		EngineLoop.SetField(engine, "canvases", new CanvasBase[] { canvas.AddComponent<CanvasInterface>() });
		// The common and music settings here are the MainMenuScene namespace's types. This
		// CommonSettings is a different type from the one BuildSettings adds.
		EngineLoop.SetField(engine, "settings", new ManagerSettingsBase[] { loaderSettings, root.AddComponent<ModuleInAppSettings>(),
			root.AddComponent<CALRALIO.MainMenuScene.CommonSettings>(), root.AddComponent<CALRALIO.MainMenuScene.ManagerMusicSettings>() });
		return engine;
	}

	static void BuildSettings(GameObject s)
	{
		CommonSettings common = s.AddComponent<CommonSettings>();
		// Each NGUI prefab gets the listed components, and then Wire fills their empty references.
		common.damageNguiInfoPrefab = NguiPrefab("DamageInfo", typeof(UILabel));
		common.pointsNguiInfoPrefab = NguiPrefab("PointsInfo", typeof(UILabel));
		common.botNguiWorldInfoPrefab = NguiPrefab("BotWorldInfo", typeof(NguiBotWorldInfoController));
		common.spellNguiInfoPrefab = NguiPrefab("SpellInfo", typeof(NguiSpellInfoController), typeof(MoveTo3D), typeof(BoxCollider));
		common.nguiKillInfoPrefab = NguiPrefab("KillInfo", typeof(NguiKillInfo));
		common.teamCountController = NguiPrefab("TeamCount", typeof(TeamCountController), typeof(MoveTo3D));
		common.handPrefab = NguiPrefab("Hand", typeof(NguiHandController), typeof(MoveTo3D));
		common.pointsIcon = NguiPrefab("PointsIcon", typeof(UISprite), typeof(MoveTo3D));
		GameObject spell = EngineLoop.NewPrefab("SimpleSpell");
		SimpleSpellController simpleSpell = spell.AddComponent<SimpleSpellController>();
		simpleSpell.spriteContainer = Child(spell.transform, "SpriteContainer").transform;
		// The sprite renderer sits on the SpriteContainer child, not on the spell's root.
		simpleSpell.spriteRenderer = simpleSpell.spriteContainer.gameObject.AddComponent<SpriteRenderer>();
		common.simpleSpellPrefab = spell.transform;
		common.fireBallPrefab = BulletPrefab<MainBulletFire>();
		common.iceBallPrefab = BulletPrefab<MainBulletIce>();
		common.poisonBallPrefab = BulletPrefab<MainBulletPoison>();
		common.fireBallFallPrefab = BulletPrefab<FallBulletFire>();
		common.iceBallFallPrefab = BulletPrefab<FallBulletIce>();
		common.poisonBallFallPrefab = BulletPrefab<FallBulletPoison>();
		common.healBallFallPrefab = BulletPrefab<FallBulletHeal>();
		// All seven explosion fields share one prefab, so every bullet kind explodes with the same
		// 0.5 s object.
		common.fireBallExplosePrefab = common.fireBallGroundExplosePrefab = common.iceBallExplosePrefab = common.iceBallGroundExplosePrefab
			= common.poisonBallExplosePrefab = common.poisonBallGroundExplosePrefab = common.healBallGroundExplosePrefab = ExplosionPrefab();

		HumanoidManagerSettings humanoids = s.AddComponent<HumanoidManagerSettings>();
		humanoids.botPrefab = HumanoidPrefab<BotController>("Bot");
		humanoids.robotPrefab = HumanoidPrefab<RobotController>("Robot");
		humanoids.robotSupportPrefab = HumanoidPrefab<RobotSupportController>("RobotSupport");

		s.AddComponent<BotSettings>();
		s.AddComponent<PlayerSettings>();
		ModifiersSettings modifiers = s.AddComponent<ModifiersSettings>();
		// Every modifier lasts 5 s. Heal and poison change health by 5 at speed 1.
		modifiers.healModifierSettings = new HealModifierSettings { lifeTime = 5f, healSpeed = 1f, healValue = 5 };
		modifiers.poisonModifierSettings = new PoisonModifierSettings { lifeTime = 5f, healthReduceSpeed = 1f, healthReduceValue = 5 };
		modifiers.speedIncreaseModifierSettings = new SpeedIncreaseModifierSettings { lifeTime = 5f, increaseValue = 1.5f };
		modifiers.speedReduceModifierSettings = new SpeedReduceModifierSettings { lifeTime = 5f, reduceValue = 1.5f };
		modifiers.shieldIncreaseModifierSettings = new ShieldIncreaseModifierSettings { lifeTime = 5f, icreaseValue = 0.2f };
		modifiers.shieldReduceModifierSettings = new ShieldReduceModifierSettings { lifeTime = 5f, reduceValue = 0.2f };
		modifiers.strengthIncreaseModifierSettings = new StrengthIncreaseModifierSettings { lifeTime = 5f, increaseValue = 0.5f };
		modifiers.strengthReduceModifierSettings = new StrengthReduceModifierSettings { lifeTime = 5f, reduceValue = 0.5f };
		SpellAnimationsSettings animations = s.AddComponent<SpellAnimationsSettings>();
		Array types = Enum.GetValues(typeof(SpellAnimationType));
		// There is one entry per SpellAnimationType value, in the enum's order. Each entry has 64
		// sprite slots that stay null.
		animations.apellAnimations = new SpellAnimationsSettings.SpellAnimation[types.Length];
		for(int i = 0; i < types.Length; i++)
		{
			animations.apellAnimations[i] = new SpellAnimationsSettings.SpellAnimation { spellAnimationType = (SpellAnimationType)types.GetValue(i), sprites = new Sprite[64] };
		}
		s.AddComponent<BuffPointsManagerSettings>();
		s.AddComponent<BulletsManagerSettings>();
		s.AddComponent<BulletsSettings>();
		s.AddComponent<PlayersManagerSettings>();
		s.AddComponent<TeamsManagerSettings>();
		GroundSignalsManagerSettings signals = s.AddComponent<GroundSignalsManagerSettings>();
		// Line and circle signals share one prefab, so the MainModel child added below is on both.
		signals.lineSignalPrefab = signals.circleSignalPrefab = EngineLoop.NewPrefab("Signal").transform;
		// The signal's sprite, which an explosion's ground circle colours.
		GameObject signalModel = new GameObject("MainModel");
		// Passing false keeps the child at the local origin of the signal rather than preserving a
		// world position.
		signalModel.transform.SetParent(signals.circleSignalPrefab, false);
		signalModel.AddComponent<SpriteRenderer>();
		s.AddComponent<TeamLogos>();
		AvatarsSettings avatars = s.AddComponent<AvatarsSettings>();
		AvatarsSettings.Avatar[] sets = new AvatarsSettings.Avatar[7];
		for(int i = 0; i < sets.Length; i++)
		{
			// Ids run from 1 to 7 with sprite names Avatar1 to Avatar7. For example, i = 0 gives
			// colour (0, 0.5, 1) and i = 6 gives (6/7, 0.5, 1/7).
			sets[i] = new AvatarsSettings.Avatar { id = i + 1, spriteName = "Avatar" + (i + 1), color = new Color(i / 7f, 0.5f, 1f - i / 7f) };
		}
		// The avatars array is private, so it is set by reflection.
		EngineLoop.SetField(avatars, "avatars", sets);
		s.AddComponent<OpenableSettings>();
		s.AddComponent<DifficultSettings>();
		AchievementsSettings achievements = s.AddComponent<AchievementsSettings>();
		achievements.nguiAchievementPrefab = NguiPrefab("NguiAchievement", typeof(NguiAchievementController));
		Array kinds = Enum.GetValues(typeof(AchievementsSettings.AchievementType));
		achievements.achievements = new AchievementsSettings.Achievement[kinds.Length];
		for(int i = 0; i < kinds.Length; i++)
		{
			// Each achievement's sprite name is its enum value's name.
			achievements.achievements[i] = new AchievementsSettings.Achievement { achievementType = (AchievementsSettings.AchievementType)kinds.GetValue(i), spriteName = kinds.GetValue(i).ToString() };
		}
	}

	// The NGUI camera with its two screen faders, then the seven anchors, each holding its panels.
	static void BuildNgui(GameObject ui)
	{
		GameObject nguiCamera = Child(ui.transform, "Camera");
		nguiCamera.AddComponent<Camera>();
		NguiCameraController nguiCameraController = nguiCamera.AddComponent<NguiCameraController>();
		foreach(string field in new[] { "cameraScreenFaderLevel1", "cameraScreenFaderLevel2" })
		{
			// Each fader object is named after the controller field it is assigned to, and it
			// holds its UISprite on a Sprite child.
			GameObject fader = Child(nguiCamera.transform, field);
			CameraScreenFader screenFader = fader.AddComponent<CameraScreenFader>();
			screenFader.hashUiSprite = Child(fader.transform, "Sprite").AddComponent<UISprite>();
			EngineLoop.SetField(nguiCameraController, field, screenFader);
		}
		foreach(Type anchor in new[] { typeof(TopAnchor), typeof(TopLeftAnchor), typeof(TopRightAnchor), typeof(CenterAnchor),
			typeof(BottomAnchor), typeof(BottomLeftAnchor), typeof(BottomRightAnchor) })
		{
			// Each anchor object is named after its type. The panel loops below search ui's
			// children, including inactive ones, so they must run after all seven anchors are
			// wired.
			GameObject a = Child(nguiCamera.transform, anchor.Name);
			a.AddComponent(anchor);
			Wire(a);
		}
		foreach(PanelPlayerSpells spells in ui.GetComponentsInChildren<PanelPlayerSpells>(true))
		{
			// These are the six card slots of every player spells panel found. Each slot gets a
			// UISprite and a UiSpriteModifier.
			foreach(Transform card in new[] { spells.card1, spells.card2, spells.card3, spells.card4, spells.card5, spells.card6 })
			{
				card.gameObject.AddComponent<UISprite>();
				card.gameObject.AddComponent<UiSpriteModifier>();
			}
		}
		foreach(ExtraPanel extra in ui.GetComponentsInChildren<ExtraPanel>(true))
		{
			extra.giveUpButton.gameObject.AddComponent<MoveTo3D>();
			extra.settingsButton.gameObject.AddComponent<MoveTo3D>();
		}
		// The named spots of the anchors' position holders: the death match's team counters come in from above to the
		// centre and then go up to the top left; shop cards come in from the right.
		Positions(ui.GetComponentInChildren<CenterAnchor>(true).panelPositionsHolder, "Team1CountStartPosition", new Vector3(-80, 400),
			"Team2CountStartPosition", new Vector3(80, 400), "Team1CountCenterPosition", new Vector3(-80, 0), "Team2CountCenterPosition", new Vector3(80, 0));
		// These two points are the top-left destinations of the team counters.
		Positions(ui.GetComponentInChildren<TopLeftAnchor>(true).panelPositionsHolder, "Team1CountPosition", new Vector3(-560, 320),
			"Team2CountPosition", new Vector3(-480, 320));
		// This is the point shop cards come in from.
		Positions(ui.GetComponentInChildren<BottomRightAnchor>(true).panelPositionsHolder, "CreateSpellPosition", new Vector3(700, -200));
	}

	static void Positions(PanelPositionsHolder holder, params object[] captionsAndPoints)
	{
		// PointHolder is a non-public nested type, so it is found by name and built through
		// reflection.
		Type pointHolder = typeof(PanelPositionsHolder).GetNestedType("PointHolder", BindingFlags.NonPublic);
		// Arguments come in caption-then-point pairs, so the count is half the argument count. A
		// trailing unpaired argument is dropped.
		Array holders = Array.CreateInstance(pointHolder, captionsAndPoints.Length / 2);
		for(int i = 0; i < holders.Length; i++)
		{
			// Passing true to CreateInstance allows a non-public parameterless constructor.
			object entry = Activator.CreateInstance(pointHolder, true);
			string caption = (string)captionsAndPoints[2 * i];
			EngineLoop.SetField(entry, "caption", caption);
			// Each point is a child of the holder named after its caption, placed at the given
			// local position.
			Transform point = Child(holder.transform, caption).transform;
			point.localPosition = (Vector3)captionsAndPoints[2 * i + 1];
			EngineLoop.SetField(entry, "point", point);
			holders.SetValue(entry, i);
		}
		EngineLoop.SetField(holder, "pointHolders", holders);
	}

	static MoveToPointManager BuildManagers(GameObject m)
	{
		m.AddComponent<CALRALIO.Humanoid.HumanoidManager>();
		m.AddComponent<BulletsManager>();
		m.AddComponent<SpellsManager>();
		m.AddComponent<CardsManager>();
		m.AddComponent<PlayersManager>();
		m.AddComponent<GroundSignalsManager>();
		m.AddComponent<HumanoidKillManager>();
		// Grounds is the container the ground manager is given.
		m.AddComponent<GroundManager>().groundContainer = Child(m.transform, "Grounds").transform;

		// The map: a ring of four points 20 apart, each calling its reinforcements from its two neighbours; the tutorial
		// points; the death-match arena with a respawn zone per team and the two player spawns.
		GameObject points = Child(m.transform, "MoveToPoints");
		MoveToPoint[] ring = new MoveToPoint[4];
		for(int i = 0; i < ring.Length; i++)
		{
			// Point1 to Point4 sit at (0,0,0), (20,0,0), (0,0,20) and (20,0,20). Here i % 2 picks
			// x and i / 2 picks z.
			ring[i] = Point(points, "Point" + (i + 1), new Vector3(i % 2 * 20, 0, i / 2 * 20));
		}
		for(int i = 0; i < ring.Length; i++)
		{
			// XOR with 1 and with 2 gives the two points that differ in one coordinate. For i = 0
			// these are ring[1] and ring[2]; for i = 3 they are ring[2] and ring[1]. The diagonal
			// point, i ^ 3, is never a neighbour.
			MoveToPoint[] neighbours = { ring[i ^ 1], ring[i ^ 2] };
			ring[i].nextMoveToPoints = neighbours;
			// The same neighbours array serves as the next points and as the SUPPORT action's
			// targets.
			ring[i].moveToPointActions = new[] { new MoveToPoint.MoveToPointAction { moveToPointActionType = MoveToPointActionTypes.SUPPORT, moveToPoints = neighbours } };
		}
		MoveToPoint point12 = Point(points, "Point12", new Vector3(64.19f, 0, 94.5f));
		MoveToPoint point13 = Point(points, "Point13", new Vector3(49.7f, 0, 94.5f));
		MoveToPoint demo = Point(points, "TutorialPoint", new Vector3(43.5f, 5.6f, -122f));
		// All three tutorial points are flagged, and only Point13 leads anywhere: to Point12.
		point12.isTutorial = point13.isTutorial = demo.isTutorial = true;
		point13.nextMoveToPoints = new[] { point12 };
		MoveToPoint arena = Point(points, "DeathMatch", new Vector3(0, 0, 200));
		arena.isDeathMatchPoint = true;
		for(int team = 1; team <= 2; team++)
		{
			RespawnZoneController zone = Child(arena.transform, "RespawnZone" + team).AddComponent<RespawnZoneController>();
			// The zones sit 8 units before and behind the arena centre in local z. Team 1 is at -8
			// and team 2 at +8, each 2 by 2.
			zone.transform.localPosition = new Vector3(0, 0, team == 1 ? -8 : 8);
			zone.team = team;
			zone.zoneWidth = zone.zoneLength = 2;
			// The player spawns are at world z 188 and 212, 12 units from the arena centre at z
			// 200, so they are farther out than the respawn zones.
			Point(points, "DeathMatchSpawnsPointPlayer" + team, new Vector3(0, 0, team == 1 ? 188 : 212));
		}
		MoveToPoint spawns = Point(points, "DeathMatchSpawnsPoint", new Vector3(20, 0, 200));
		// The arena's single SUPPORT action targets DeathMatchSpawnsPoint, 20 units to its side.
		arena.moveToPointActions = new[] { new MoveToPoint.MoveToPointAction { moveToPointActionType = MoveToPointActionTypes.SUPPORT, moveToPoints = new[] { spawns } } };
		// The manager is added after every point exists. Because the root is still inactive, its
		// Awake only runs on activation anyway.
		return m.AddComponent<MoveToPointManager>();
	}

	static MoveToPoint Point(GameObject parent, string name, Vector3 position)
	{
		MoveToPoint point = Child(parent.transform, name).AddComponent<MoveToPoint>();
		point.transform.position = position;
		// Every point gets a 2 by 2 zone and empty rather than null arrays. Callers such as the
		// ring loop then replace only the arrays they need.
		point.zoneWidth = point.zoneLength = 2;
		point.nextMoveToPoints = new MoveToPoint[0];
		point.randomMoveToPointCondition = new MoveToPoint.RandomMoveToPointCondition[0];
		point.moveToPointActions = new MoveToPoint.MoveToPointAction[0];
		return point;
	}

	// A fighter: the controller on a body with its animator, collider, agent and rigidbody; the model animator on the
	// main model, whose "sticky:MainModel" child holds the skinned mesh.
	static Transform HumanoidPrefab<T>(string name) where T : BotController
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		prefab.AddComponent<Animator>();
		prefab.AddComponent<CapsuleCollider>();
		prefab.AddComponent<NavMeshAgent>();
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<BotRunModeController>();
		T bot = prefab.AddComponent<T>();
		// The main model is a child of the controller's body, and its own Animator is the one
		// stored as stickAnimator.
		bot.mainModel = Child(prefab.transform, "MainModel").transform;
		bot.stickAnimator = bot.mainModel.gameObject.AddComponent<Animator>();
		SkinnedMeshRenderer mesh = Child(bot.mainModel, "sticky:MainModel").AddComponent<SkinnedMeshRenderer>();
		// The skinned mesh is the only renderer placed in the private modelsWithMaterial list.
		EngineLoop.SetField(bot, "modelsWithMaterial", new Renderer[] { mesh });
		// The constraint allows any BotController. Only robot types get an Engine child, and bots
		// and robot supports get none unless they derive from RobotController.
		if(bot is RobotController robot)
		{
			robot.engine = Child(prefab.transform, "Engine").transform;
		}
		return prefab.transform;
	}

	static Transform BulletPrefab<T>() where T : BulletController
	{
		// The prefab is named after the bullet type, for example MainBulletFire.
		GameObject prefab = EngineLoop.NewPrefab(typeof(T).Name);
		prefab.AddComponent<SphereCollider>();
		T bullet = prefab.AddComponent<T>();
		string[] phases = { "PhaseStart", "PhaseMove", "PhaseStop", "PhaseRestart", "PhaseRestartMove" };
		// Each of the five phases plays frames 0 to 5, changing frame every 0.05 s.
		bullet.particlePhases = Array.ConvertAll(phases, id => new BulletController.ParticlePhase { id = id, firstIndex = 0, lastIndex = 5, changeDelay = 0.05f });
		return prefab.transform;
	}

	static Transform ExplosionPrefab()
	{
		GameObject prefab = EngineLoop.NewPrefab("Explosion");
		// The explosion deactivates after 0.5 s.
		prefab.AddComponent<BulletAnimationDeactivateByTime>().lifeTime = 0.5f;
		return prefab.transform;
	}

	static Transform NguiPrefab(string name, params Type[] components)
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		foreach(Type type in components)
		{
			prefab.AddComponent(type);
		}
		Wire(prefab);
		return prefab.transform;
	}

	static GameObject Child(Transform parent, string name)
	{
		// Every object in the scene is created through this one helper.
		return EditorFill.Child(parent, name, false);
	}

	// Fills the empty serialized references of the game's and NGUI's scripts on g (see EditorFill).
	static void Wire(GameObject g)
	{
		// All the object's game and NGUI scripts are passed to EditorFill.
		foreach(MonoBehaviour script in g.GetComponents<MonoBehaviour>())
		{
			EditorFill.Fill(script, false);
		}
	}
}
