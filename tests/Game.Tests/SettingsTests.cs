/*
 * Tests opening, buying and applying battle and tournament settings in the main menu, and how
 * difficulty changes health in the tournament and battle scenes. Most tests start from Menu(),
 * which resets, skips the tutorial, builds the menu with the extra art and spells and runs one
 * frame. The last two build TournamentScene and BattleScene instead. Results are read back both
 * through the settings objects and as raw PlayerPrefs text through Pref.
 */
using System;
using System.Linq;
using UnityEngine;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.MainMenuScene;
using CALRALIO.MainScene;
using CALRALIO.PanelBattleSettings;
using CALRALIO.Settings;
using CALRALIO.Types.SpellTypes;
using Xunit;
using BattleSettings = CALRALIO.Settings.OpenableSettings.BattleSettings;
using TournamentSettings = CALRALIO.Settings.OpenableSettings.TournamentSettings;
using GameObjectType = CALRALIO.Types.GameObjectTypes.GameObjectType;

public class SettingsTests
{
	static PrefsObject Prefs { get { return PrefsObject.GetInstance(); } }

	static string Pref(PrefsKeys.ClassType type, string key)
	{
		// A key saved as a string is returned as is; otherwise the int stored under it is returned
		// as text, or "-1" when the key is missing. This lets settings written either way be
		// compared as strings.
		return PlayerPrefs.GetString(PrefsKeys.GetKey(type, key), PlayerPrefs.GetInt(PrefsKeys.GetKey(type, key), -1).ToString());
	}

	/// <summary>
	/// The main menu after its tutorial, started by one frame, with what the editor also holds there: the check-box art,
	/// three spells to pick the two cards from, and the Image on each page-1 button (opening a card tints it).
	/// </summary>
	static GameObject Menu()
	{
		EngineLoop.Reset();
		Prefs.SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 1);
		GameObject root = MainMenuScene.Build();
		// The check-box sprites are set after Build because commonSettings exists only once the
		// scene has registered it.
		ObjectReferences.commonSettings.checkBoxSprite = Resources.Load<Sprite>("CheckBox");
		ObjectReferences.commonSettings.checkBoxUncheckedSprite = Resources.Load<Sprite>("CheckBoxUnchecked");
		Page1 page1 = root.GetComponentInChildren<Page1>(true);
		// Three spells replace the two from MainMenuScene, so each card's next button has a spell
		// to move to that the other card does not hold.
		page1.spells = Array.ConvertAll(new[] { SpellType.FALL_FIRE_BULLET, SpellType.FALL_HEAL_BULLET, SpellType.FALL_ICE_BULLET }, spell => new Page1.Spell { spellType = spell });
		EngineLoop.Frame();
		return root;
	}

	static void Press(Component owner, string buttonField)
	{
		// Presses a ButtonController field; MainMenuScene.Click works on ButtonScaleController
		// fields.
		EngineLoop.GetField<ButtonController>(owner, buttonField).OnPointerClick(null);
	}

	static int Views<T>(GameObject root) where T : Component
	{
		// Counts only active components under CanvasInterface, because GetComponentsInChildren is
		// called without includeInactive.
		return root.transform.Find("CanvasInterface").GetComponentsInChildren<T>().Length;
	}

	[Fact]
	public void J11_OpeningTakes20PointsAndApplyWritesTheValuesTheBattleReads()
	{
		GameObject root = Menu();
		PanelBattleSettings panel = MainMenuScene.Panel<PanelBattleSettings>();
		Page1 page1 = root.GetComponentInChildren<Page1>(true);
		OpenableSettings openable = ObjectReferences.openableSettings;

		// Four opens at 20 points each: 85 - 4 × 20 = 5 points left.
		PointsObject.GetInstance().AddPoints(85);
		for(int i = 0; i < 4; i++) MainMenuScene.Click(panel, "buttonOpen");
		Assert.Equal(5, PointsObject.GetInstance().GetPoints());
		Assert.Equal("1", Pref(PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, "RoundTimeLevel1_opened"));
		Assert.Equal("1", Pref(PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, "SecondCardCustomizationLevel1_opened"));
		// Each paid opening shows its own AchievementsView, so four opens give 4 views.
		Assert.Equal(4, Views<AchievementsView>(root));
		Assert.True(ObjectReferences.achievementsSettings.IfMainPlayerHasAchivment(CALRALIO.Achivments.AchievementsSettings.AchievementType.S_ButtleSettings));

		// One step left on the round-time bar gives 60 after apply; one step left on the players
		// bar gives 4.
		Press(EngineLoop.GetField<Progressbar>(page1, "progressbarGameTimer"), "arrowLeft");
		Press(page1, "card1NextButton"); // fire -> ice, skipping heal, which card 2 holds
		Press(page1, "card2NextButton"); // heal -> fire, skipping ice
		Press(EngineLoop.GetField<Progressbar>(root.GetComponentInChildren<TurnamentPage1>(true), "progressbarNumberOfPlayers"), "arrowLeft");
		// Easy is stored as difficulty value 1.
		MainMenuScene.Click(root.GetComponentInChildren<PanelDifficulty>(true), "buttonEasy");
		// Values reach the prefs only through apply; the reads below come after it.
		MainMenuScene.Click(panel, "buttonApply");

		Assert.Equal("60", Pref(PrefsKeys.ClassType.OPENABLE_BATTLE_SETTINGS, "RoundTimeLevel1_value"));
		Assert.Equal("4", Pref(PrefsKeys.ClassType.OPENABLE_TOURNAMENT_SETTINGS, "NumberOfPlayers_value"));
		Assert.Equal("1", Pref(PrefsKeys.ClassType.DIFFICULT, "value"));
		Assert.Equal(60, int.Parse(openable.GetBattleSettingValue(BattleSettings.RoundTimeLevel1)));
		Assert.Equal(SpellType.FALL_ICE_BULLET, openable.GetFirstCard());
		Assert.Equal(SpellType.FALL_FIRE_BULLET, openable.GetSecondCard());

		// Restoring purchases does not record battle_settings as bought.
		MainMenuScene.Click(root.GetComponentInChildren<CommonPage1>(true), "buttonRestorePurchases");
		Assert.False(root.GetComponent<ModuleInAppSettings>().IfBoughtInApp(InAppViewController.InAppTypes.battle_settings));
	}

	[Fact]
	public void OpeningWithFewerThan20PointsKeepsTheSettingLockedAndTakesNothing()
	{
		GameObject root = Menu();
		// 19 is one short of the price of 20, so the opening is refused and no points are taken.
		PointsObject.GetInstance().AddPoints(19);
		MainMenuScene.Click(MainMenuScene.Panel<PanelBattleSettings>(), "buttonOpen");

		Assert.Equal(19, PointsObject.GetInstance().GetPoints());
		Assert.False(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.RoundTimeLevel1));
		Assert.Equal(0, Views<AchievementsView>(root));
	}

	[Fact]
	public void J12_UnpaidBuyRecordsNothingAndOnlyTheFinishedPurchaseRecordsAndOpensIt()
	{
		GameObject root = Menu();
		// Five frames pass before the offers are clicked.
		EngineLoop.Frames(5);
		ModuleInAppSettings inApp = root.GetComponent<ModuleInAppSettings>();
		// The infinity offer's inner button and the panel's pay button, clicked first, open no
		// purchase view in the canvas.
		MainMenuScene.Click(EngineLoop.GetField<InAppButtonController>(MainMenuScene.Panel<PanelMainMenu>(), "inAppInfinity"), "buttonScript");
		MainMenuScene.Click(MainMenuScene.Panel<PanelBattleSettings>(), "buttonPay");
		Assert.Equal(0, Views<InAppViewController>(root));

		// The purchase view is opened directly through the module, and its next button is pressed.
		GameEngineBase.GetInstance().GetModule<ModuleInApp>().Activate(InAppViewController.InAppTypes.battle_settings);
		MainMenuScene.Click(root.GetComponentInChildren<InAppViewController>(), "buttonNext");
		EngineLoop.Frames(5);
		// Going through the view without the purchase callback records nothing and opens nothing.
		Assert.False(inApp.IfBoughtInApp(InAppViewController.InAppTypes.battle_settings));
		Assert.False(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.RoundTimeLevel1));
		Assert.Equal(0, Views<AchievementsView>(root));

		// Only the billing callback with the battle_settings SKU records the purchase as "bought"
		// and opens the settings.
		root.GetComponent<GooglePlayInAppBilling>().OnInAppPurchaseFinishedAction("battle_settings");
		EngineLoop.Frames(50);
		Assert.Equal("bought", Pref(PrefsKeys.ClassType.IN_APP_PURCHASE, "battle_settings"));
		Assert.True(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.IncreaseShieldSpell));
		// That purchase opens battle settings only; tournament set 6 stays locked.
		Assert.False(ObjectReferences.openableSettings.IfOpenedTournamentSetting(TournamentSettings.AvatarSet6));
		Assert.True(root.GetComponentInChildren<Page1>(true).IfAllOpened() && root.GetComponentInChildren<Page2>(true).IfAllOpened());
		Assert.Equal(0, Views<InAppViewController>(root));
		// The purchase's AchievementsView carries this title.
		Assert.Equal("Thanks you for purchase", EngineLoop.GetField<UnityEngine.UI.Text>(root.GetComponentInChildren<AchievementsView>(), "title").text);
		Assert.True(ObjectReferences.achievementsSettings.IfMainPlayerHasAchivment(CALRALIO.Achivments.AchievementsSettings.AchievementType.S_ButtleSettings));
	}

	[Fact]
	public void InfinityOpensBattleAndTournamentSettingsAndHidesTheMenuOffers()
	{
		GameObject root = Menu();
		// The infinity callback arrives straight after Menu(), with no purchase view opened.
		root.GetComponent<GooglePlayInAppBilling>().OnInAppPurchaseFinishedAction("infinity");

		Assert.True(ObjectReferences.openableSettings.IfOpenedBattleSetting(BattleSettings.FirstCardCustomizationLevel1));
		Assert.True(ObjectReferences.openableSettings.IfOpenedTournamentSetting(TournamentSettings.AvatarSet7));
		Assert.True(root.GetComponentInChildren<TurnamentPage1>(true).IfAllOpened());
		PanelMainMenu menu = MainMenuScene.Panel<PanelMainMenu>();
		Assert.False(EngineLoop.GetField<InAppButtonController>(menu, "inAppNoAds").gameObject.activeSelf);
		Assert.False(EngineLoop.GetField<InAppButtonController>(menu, "inAppInfinity").gameObject.activeSelf);
		// The view shown after the purchase lists five achievements.
		Assert.Equal(5, root.GetComponentInChildren<AchievementsView>().GetComponentsInChildren<AchievmentController>().Length);
	}

	[Fact]
	public void J15_FirstLaunchForcesEasyWithNormalDisabledAndThePreBattleStatsGiveThePlayer120MoreHealth()
	{
		EngineLoop.Reset();
		// The tournament scene is entered with false and built with the difficulty pref unset,
		// which is the first-launch case.
		SceneLoaderObject.GetInstance().LoadTurnamentScene(false);
		CALRALIO.MainScene.GameEngine engine = TournamentScene.Build();
		EngineLoop.Frame();
		int selected = -1;
		// The callback records the selected team's id; -1 means no selection has happened yet.
		engine.GetModule<ModuleSelectTeam>().OnSelectCompleted += id => selected = id;
		PanelDifficulty difficulty = engine.GetPanel<PanelDifficulty>();
		Assert.Equal(PrefsKeys.Difficult.Easy, difficulty.GetDifficult());

		// Pressing normal is ignored on first launch: after the selection the stored difficulty is
		// still 1, the value Easy writes.
		TournamentScene.Click(difficulty, "buttonNormal");
		TournamentScene.Click(engine.GetPanel<PanelSelectTeam>(), "playButton");
		Assert.True(TournamentScene.RunUntil(() => selected != -1));
		Assert.Equal("1", Pref(PrefsKeys.ClassType.DIFFICULT, "value"));

		EngineLoop.Frame();
		AvatarManager avatars = engine.GetManager<AvatarManager>();
		PanelMainPlayerPreBattle preBattle = engine.GetPanel<PanelMainPlayerPreBattle>();
		// The main player is shown against the first avatar that is not the main player.
		preBattle.ActivateAvatars(avatars.GetMainPlayerAvatar(), avatars.GetAvatarControllerList().First(avatar => !avatar.IfMainPlayer()));
		// 280 - 160 = 120 extra health for the player on Easy.
		Assert.Equal("280", EngineLoop.GetField<UnityEngine.UI.Text>(preBattle, "avatar1HealhText").text);
		Assert.Equal("160", EngineLoop.GetField<UnityEngine.UI.Text>(preBattle, "avatar2HealhText").text);
	}

	[Fact]
	public void OnVeryEasyTheBattleStartsTeam1sPlayerWith240MoreHealth()
	{
		EngineLoop.Reset();
		// VeryEasy is written before the battle scene is built, so the battle reads it at launch.
		Prefs.SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.DIFFICULT, "value"), (int)PrefsKeys.Difficult.VeryEasy);
		BattleScene.Build();
		Assert.True(BattleScene.RunUntilLaunched());

		// Team 1's player bot has 400 health, which is 160 + 240.
		Assert.Equal(400, UnityEngine.Object.FindObjectsOfType<BotController>().Single(bot => bot.GetTeam() == 1 && bot.GetGameObjectType() == GameObjectType.PLAYER).GetHealth());
	}
}
