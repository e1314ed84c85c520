/*
 * Runs the main menu scene from MainMenuScene through the player's journeys. Each test resets the
 * engine loop and the game's statics, builds the scene, lets one frame start the engine, then
 * clicks serialized buttons. The results are read from panel visibility, prefs, the scene loader's
 * fields and the next loaded scene. The order of setup matters: prefs such as first_launch and the
 * present time are written before Build. Saved team sets, purchases and achievements go through
 * the settings objects that Build registers, so they sit between Build and the first frame.
 */
using System.Linq;
using UnityEngine;
using CALRALIO.Core;
using CALRALIO.Achivments;
using CALRALIO.LauncherScene;
using CALRALIO.MainMenuScene;
using CALRALIO.MainScene;
using CALRALIO.PanelBattleSettings;
using Xunit;
using Medal = CALRALIO.Achivments.AchievementsSettings.AchievementType;

public class MainMenuTests
{
	/// <summary>
	/// The engine singleton of the scene just built; it has a value only after MainMenuScene.Build.
	/// </summary>
	static GameEngineBase Engine { get { return GameEngineBase.GetInstance(); } }

	/// <summary>
	/// Reads an int pref under the class-type key; -1 when the key is missing, so an unwritten
	/// toggle fails the checks against 0.
	/// </summary>
	static int Pref(PrefsKeys.ClassType type, string key)
	{
		return PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(type, key), -1);
	}

	/// <summary>
	/// activeSelf of the object that holds the panel's serialized field; parents are not
	/// considered, so a button counts as shown even inside a hidden panel.
	/// </summary>
	static bool Shown(Component panel, string field)
	{
		return EngineLoop.GetField<Component>(panel, field).gameObject.activeSelf;
	}

	/// <summary>
	/// The first AudioSource in the scene that is playing a clip with this name, or null when none
	/// is; the mute checks expect that null.
	/// </summary>
	static AudioSource Playing(string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	static bool RunUntilScene(string name)
	{
		// Steps at most 2000 frames, stopping as soon as the level name matches; the return
		// compares again, so a load on the last frame still passes.
		for(int i = 0; i < 2000 && Application.loadedLevelName != name; i++) EngineLoop.Frame();
		return Application.loadedLevelName == name;
	}

	[Fact]
	public void J2_HubEnablesItsPartsAndShowsButtonsFromTeamsPurchasesAndAchievements()
	{
		EngineLoop.Reset();
		// Marks the main tutorial as done; the next test leaves this out and gets the first-launch
		// layout.
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 1);
		GameObject root = MainMenuScene.Build();
		// Team set 3 and the no_ads_and_no_internet purchase are saved before the first frame, so
		// the menu starts up with both.
		ObjectReferences.avatarsSettings.SaveMainTeamSetId(3, false);
		root.GetComponent<ModuleInAppSettings>().SaveBoughtInApp(InAppViewController.InAppTypes.no_ads_and_no_internet);
		EngineLoop.Frame();

		// After one frame every module and manager the hub depends on must be enabled.
		Assert.True(Engine.GetModule<ModuleMainMenu>().IfEnable() && Engine.GetModule<ModuleAdv>().IfEnable() && Engine.GetModule<ModuleInApp>().IfEnable()
			&& Engine.GetModule<ModuleAchievements>().IfEnable() && Engine.GetModule<ModuleLoadScene>().IfEnable());
		Assert.True(Engine.GetManager<ManagerMusic>().IfEnable() && Engine.GetManager<ManagerConnectionChecker>().IfEnable());
		PanelMainMenu menu = MainMenuScene.Panel<PanelMainMenu>();
		// With a saved team the new-tournament button stays hidden and team selection is offered
		// instead.
		Assert.False(Shown(menu, "buttonTournametNew"));
		Assert.True(Shown(menu, "buttonSelectTeam"));
		// The quick battle button is placed at (-250, -195) in this layout.
		Assert.Equal(new Vector2(-250f, -195f), EngineLoop.GetField<ButtonScaleController>(menu, "buttonQuickBattle").GetRectTransform().anchoredPosition);
		// The no-ads offer disappears after that purchase while the infinity offer stays.
		Assert.False(Shown(menu, "inAppNoAds"));
		Assert.True(Shown(menu, "inAppInfinity"));
		// With no achievement saved for the player, the achievements button stays hidden.
		Assert.False(Shown(menu, "buttonAchievements"));
		Assert.True(MainMenuScene.Panel<PanelBattleSettings>().gameObject.activeSelf);
	}

	[Fact]
	public void J2_FirstLaunchHidesTheBattleSettingsPanelAndLeavesOnlyTheTutorialButtons()
	{
		EngineLoop.Reset();
		// No first_launch pref is written here, so the menu starts in its first-launch state.
		MainMenuScene.Build();
		EngineLoop.Frame();

		Assert.False(MainMenuScene.Panel<PanelBattleSettings>().gameObject.activeSelf);
		PanelMainMenu menu = MainMenuScene.Panel<PanelMainMenu>();
		Assert.All(new[] { "buttonShowBattleSettings", "buttonTournamet", "buttonAchievements", "buttonPresent", "buttonEarnAchievement", "inAppNoAds", "inAppInfinity" },
			button => Assert.False(Shown(menu, button)));
		Assert.True(Shown(menu, "buttonQuickBattle"));
	}

	[Fact]
	public void J3_QuickMatchWithSavedTeamLoadsTheBattleAgainstAFreeSpecialSet()
	{
		EngineLoop.Reset();
		MainMenuScene.Build();
		// Team set 3 is saved, so quick battle goes straight to a battle instead of to team
		// selection.
		ObjectReferences.avatarsSettings.SaveMainTeamSetId(3, false);
		EngineLoop.Frame();

		MainMenuScene.Click(MainMenuScene.Panel<PanelMainMenu>(), "buttonQuickBattle");

		SceneLoaderObject loader = SceneLoaderObject.GetInstance();
		// The player's set 3 is marked busy and becomes the ally; the opponent is a different free
		// set.
		Assert.True(ObjectReferences.avatarsSettings.GetAvatarById(3).IfBusy());
		Assert.Equal(3, loader.allySet);
		Assert.NotEqual(3, loader.oppositeSet);
		Assert.InRange(loader.oppositeSet, 1, 5); // sets 6 and 7 are locked
		Assert.False(loader.loadBattleSceneFromTurnament);
		// The battle scene has to finish loading within 2000 frames.
		Assert.True(RunUntilScene(loader.battleSceneName));
	}

	[Theory]
	[InlineData(false, "buttonQuickBattle")]
	[InlineData(true, "buttonSelectTeam")]
	public void J3_WithoutSavedTeamOrWithSelectTeamTheTournamentSceneLoadsForTeamSelection(bool savedTeam, string button)
	{
		EngineLoop.Reset();
		SceneLoaderObject loader = SceneLoaderObject.GetInstance();
		// The flag is cleared before Build so that the check after the click shows the click set
		// it.
		loader.loadTurnamentSceneFromQuickMatch = false;
		MainMenuScene.Build();
		// The first case has no saved team and presses quick battle; the second has a saved team
		// and presses select team.
		if(savedTeam) ObjectReferences.avatarsSettings.SaveMainTeamSetId(3, false);
		EngineLoop.Frame();

		MainMenuScene.Click(MainMenuScene.Panel<PanelMainMenu>(), button);

		Assert.True(loader.loadTurnamentSceneFromQuickMatch);
		Assert.True(RunUntilScene(loader.tournamentSceneName));
	}

	[Fact]
	public void J9_AchievementsButtonShowsTheSavedSetAndThePresentAddsAMedalAndPoints()
	{
		EngineLoop.Reset();
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 1);
		// The present time is one second in the past, so the present is ready on the first frame.
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.MAIN_MENU_COMMON, "SecondLeftForPresent"), CALRALIO_Helper.GetCurrentTimeInS() - 1);
		MainMenuScene.Build();
		// P_TurnamentWin is saved as the player's only achievement, so the view opened below must
		// list exactly that one.
		ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer(new[] { ObjectReferences.achievementsSettings.GetAchivment(Medal.P_TurnamentWin) }.ToList());
		EngineLoop.Frame();
		PanelMainMenu menu = MainMenuScene.Panel<PanelMainMenu>();
		Transform canvas = Engine.GetCanvas<CanvasInterface>().GetTransform();

		MainMenuScene.Click(menu, "buttonAchievements");
		AchievementsView view = canvas.GetComponentsInChildren<AchievementsView>().Single();
		Assert.Equal(Medal.P_TurnamentWin, view.GetComponentsInChildren<AchievmentController>().Single().GetAchievement().achievementType);

		MainMenuScene.Click(menu, "buttonPresent");
		// The present's medal is the last entry of the -1 list and falls in O_Medal1..O_Medal4.
		Medal present = ObjectReferences.achievementsSettings.ExecuteAchivments(-1).Last().achievementType;
		Assert.InRange(present, Medal.O_Medal1, Medal.O_Medal4);
		Assert.Equal(3, PointsObject.GetInstance().GetPoints());
		// The cooldown restarts at 1800 s (30 minutes); 1799 allows for a second passing during
		// the test.
		Assert.InRange(ObjectReferences.commonSettings.GetSecondLeftForPresent(), 1799, 1800);
		// The button is disabled until the new cooldown runs out.
		Assert.False(menu.GetButtonPresentController().IfButtonEnable());
	}

	[Fact]
	public void J9_PresentBeforeItsCooldownGivesNothing()
	{
		EngineLoop.Reset();
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 1);
		// No present time is written, so clicking the present gives no medal and no points.
		MainMenuScene.Build();
		EngineLoop.Frame();

		MainMenuScene.Click(MainMenuScene.Panel<PanelMainMenu>(), "buttonPresent");

		Assert.False(ObjectReferences.achievementsSettings.IfHasAchivments(-1));
		Assert.Equal(0, PointsObject.GetInstance().GetPoints());
		Assert.InRange(ObjectReferences.commonSettings.GetSecondLeftForPresent(), 479, 480); // the first present comes after 8 minutes
	}

	[Fact]
	public void J13_AfterABattleNoAdIsShownAndAWatchedRewardedVideoGivesAMedalAndPoints()
	{
		EngineLoop.Reset();
		PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TUTORIAL_MAIN, "first_launch"), 1);
		// A battle scene is loaded and left through LoadMainMenuScene, so the menu is entered as
		// after a battle.
		Application.LoadLevel(SceneLoaderObject.GetInstance().battleSceneName);
		EngineLoop.Frame();
		SceneLoaderObject.GetInstance().LoadMainMenuScene();
		MainMenuScene.Build();
		EngineLoop.Frame();
		Transform canvas = Engine.GetCanvas<CanvasInterface>().GetTransform();
		// Coming back from the battle opens no achievements view.
		Assert.Empty(canvas.GetComponentsInChildren<AchievementsView>());

		MainMenuScene.Click(MainMenuScene.Panel<PanelMainMenu>(), "buttonEarnAchievement");
		// Fifty frames pass between the earn button and the QuestionView's apply button.
		EngineLoop.Frames(50);
		MainMenuScene.Click(MainMenuScene.Panel<QuestionView>(), "buttonApply");

		// Exactly one medal is granted, and it lies in the O_Medal1..O_Medal4 range.
		Assert.InRange(ObjectReferences.achievementsSettings.ExecuteAchivments(-1).Single().achievementType, Medal.O_Medal1, Medal.O_Medal4);
		Assert.Equal(8, PointsObject.GetInstance().GetPoints());
		// The rewarded-video cooldown restarts at 1200 s (20 minutes).
		Assert.InRange(ObjectReferences.commonSettings.GetSecondLeftForRewardAdvShow(), 1199, 1200);
		Assert.False(MainMenuScene.Panel<PanelMainMenu>().GetButtonEarnAchievementController().IfButtonEnable());
	}

	[Fact]
	public void J14_MenuMusicPlaysAndTheTogglesSilenceMusicAndSounds()
	{
		EngineLoop.Reset();
		GameObject root = MainMenuScene.Build();
		EngineLoop.Frame();
		// The menu's background clip starts looped on the first frame.
		Assert.True(Playing("Background_atmospheric").loop);
		CommonPage1 page = root.GetComponentInChildren<CommonPage1>(true);

		MainMenuScene.Click(page, "buttonMusic");
		MainMenuScene.Click(page, "buttonSounds");

		// Each toggle writes 0 to its pref.
		Assert.Equal(0, Pref(PrefsKeys.ClassType.MUSIC, "MusicEnabled"));
		Assert.Equal(0, Pref(PrefsKeys.ClassType.MUSIC, "SoundsEnabled"));
		Assert.Null(Playing("Background_atmospheric"));
		// Playing either clip again after muting starts no audio, which shows both toggles are
		// respected.
		Engine.GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Background_atmospheric, true);
		Engine.GetManager<ManagerMusic>().PlayAudioClip(ManagerMusicSettings.MusicType.Event_common);
		Assert.Null(Playing("Background_atmospheric"));
		Assert.Null(Playing("Event_common"));
	}

	[Theory]
	[InlineData("no_ads_and_no_internet")]
	[InlineData("infinity")]
	public void J17_ConnectionCheckCallsTheBridgeOnlyAfterTwoBattlesAndNotForABuyer(string sku)
	{
		EngineLoop.Reset();
		GameObject root = MainMenuScene.Build();
		CALRALIO.MainMenuScene.CommonSettings common = root.GetComponent<CALRALIO.MainMenuScene.CommonSettings>();
		// One battle is counted before the first frame, so the checker's start-up check returns
		// early.
		common.IncreaseBattlesPlayedCount();
		EngineLoop.Frame();
		ManagerConnectionChecker checker = Engine.GetManager<ManagerConnectionChecker>();
		Assert.True(checker.IfChecked()); // one battle: returned before the bridge

		common.IncreaseBattlesPlayedCount();
		checker.CheckConnection();
		Assert.False(checker.IfChecked()); // went on to the Android bridge

		// Either SKU marks the player as a buyer.
		root.GetComponent<GooglePlayInAppBilling>().OnInAppPurchaseFinishedAction(sku);
		// The checker is disabled and enabled again before the next check, which then runs with
		// the purchase recorded.
		checker.Disable();
		checker.Enable();
		checker.CheckConnection();
		// For a buyer the check completes without going on to the bridge, even with two battles
		// played.
		Assert.True(checker.IfChecked());
	}
}
