using System;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;
using CALRALIO.Achivments;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;
using CALRALIO.MainMenuScene;
using CALRALIO.PanelBattleSettings;
using CALRALIO.Settings;
using CALRALIO.Types.SpellTypes;

/// <summary>
/// The main menu scene as the editor would hold it: the root with the scene's GameEngine, its settings, the
/// self-registering settings scripts and the billing plug-in, and the CanvasInterface with the panels the code looks
/// up. With the main menu's scene name loaded, it is built inactive with the serialized fields set, then activated
/// (as Launcher.BuildLauncherScene does); the engine starts on the next frame.
/// </summary>
public static class MainMenuScene
{
	public static GameObject Build()
	{
		Application.LoadLevel(SceneLoaderObject.GetInstance().mainMenuSceneName);
		EngineLoop.Frame();
		GameObject root = new GameObject("GameEngine");
		root.SetActive(false);
		CALRALIO.MainMenuScene.GameEngine engine = root.AddComponent<CALRALIO.MainMenuScene.GameEngine>();

		SceneLoaderSettings loader = root.AddComponent<SceneLoaderSettings>();
		EngineLoop.SetField(loader, "panelSceneLoaderPrefab", Prefab<PanelSceneLoaderController>().GetComponent<RectTransform>());
		ModuleInAppSettings inApp = root.AddComponent<ModuleInAppSettings>();
		EngineLoop.SetField(inApp, "inAppViewPrefab", Prefab<InAppViewController>().GetComponent<RectTransform>());
		EngineLoop.SetField(engine, "settings", new ManagerSettingsBase[] {
			loader, inApp, root.AddComponent<CALRALIO.MainMenuScene.CommonSettings>(), root.AddComponent<ManagerMusicSettings>() });

		root.AddComponent<GooglePlayInAppBilling>();
		root.AddComponent<global::CommonSettings>();
		root.AddComponent<OpenableSettings>();
		root.AddComponent<DifficultSettings>();
		AvatarsSettings avatars = root.AddComponent<AvatarsSettings>();
		AvatarsSettings.Avatar[] sets = new AvatarsSettings.Avatar[7];
		for(int i = 0; i < sets.Length; i++) sets[i] = new AvatarsSettings.Avatar { id = i + 1 };
		EngineLoop.SetField(avatars, "avatars", sets);
		AchievementsSettings achievements = root.AddComponent<AchievementsSettings>();
		achievements.uiAchievementsView = Prefab<AchievementsView>().GetComponent<RectTransform>();
		achievements.uiAchievement = Prefab<AchievmentController>().GetComponent<RectTransform>();
		achievements.achievements = Array.ConvertAll((AchievementsSettings.AchievementType[])Enum.GetValues(typeof(AchievementsSettings.AchievementType)),
			type => new AchievementsSettings.Achievement { achievementType = type, description = type.ToString() });

		GameObject canvas = Child(root, "CanvasInterface");
		Add(Child(canvas, "PanelMainMenu"), typeof(PanelMainMenu));
		PanelBattleSettings battleSettings = (PanelBattleSettings)Add(Child(canvas, "PanelBattleSettings"), typeof(PanelBattleSettings));
		Add(Child(canvas, "QuestionView"), typeof(QuestionView));
		GameObject fader = Child(canvas, "PanelSceneFader");
		Add(fader, typeof(CameraScreenFader));
		Add(fader, typeof(PanelSceneFader));
		FillBattleSettingsLists(battleSettings);
		EngineLoop.SetField(engine, "canvases", new CanvasBase[] { canvas.AddComponent<CanvasInterface>() });

		root.SetActive(true);
		return root;
	}

	/// <summary>The click the UI event system gives the button held in the owner's serialized field.</summary>
	public static void Click(Component owner, string buttonField)
	{
		EngineLoop.GetField<ButtonScaleController>(owner, buttonField).OnPointerClick(null);
	}

	public static T Panel<T>() where T : PanelBase
	{
		return GameEngineBase.GetInstance().GetPanel<T>();
	}

	/// <summary>The lists of the battle settings pages: slider levels, hand cards, spells and the two spell cards.</summary>
	static void FillBattleSettingsLists(PanelBattleSettings panel)
	{
		foreach(Progressbar bar in panel.GetComponentsInChildren<Progressbar>(true))
		{
			EngineLoop.SetField(bar, "values", Array.ConvertAll(new int[5], i => new Progressbar.ValuesHolder { text = new Text[0] }));
		}
		Page1 page1 = panel.GetComponentInChildren<Page1>(true);
		page1.cards = Array.ConvertAll(new int[6], i => (Image)Add(Child(page1.gameObject, "card"), typeof(Image)));
		page1.spells = new[] {
			new Page1.Spell { spellType = SpellType.FALL_FIRE_BULLET }, new Page1.Spell { spellType = SpellType.FALL_HEAL_BULLET } };
		Page2 page2 = panel.GetComponentInChildren<Page2>(true);
		EngineLoop.SetField(page2, "cards", Array.ConvertAll(new[] { SpellType.MASS_SHILD_INCREASE, SpellType.MASS_SPEED_INCREASE }, spell =>
		{
			GameObject card = Child(page2.gameObject, spell.ToString());
			Add(card, typeof(ButtonController));
			CardSettingsController controller = (CardSettingsController)Add(card, typeof(CardSettingsController));
			controller.spellType = spell;
			controller.closed = true;
			return controller;
		}));
	}

	static GameObject Prefab<T>() where T : Component
	{
		GameObject prefab = EngineLoop.NewPrefab(typeof(T).Name);
		prefab.AddComponent<RectTransform>();
		Add(prefab, typeof(T));
		return prefab;
	}

	static GameObject Child(GameObject parent, string name)
	{
		return EditorFill.Child(parent.transform, name, true);
	}

	/// <summary>Adds the component and fills what the scene leaves unset, as the editor would (see EditorFill).</summary>
	static Component Add(GameObject g, Type type)
	{
		Component added = EditorFill.Add(g, type);
		EditorFill.Fill(added, true);
		return added;
	}
}
