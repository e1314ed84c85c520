using System.Collections.Generic;
using System.Linq;
using CALRALIO.Bot;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Modules;
using CALRALIO.Ngui;
using CALRALIO.Types.BulletTypes;
using UnityEngine;
using Xunit;
using Achievement = CALRALIO.Achivments.AchievementsSettings.AchievementType;

/// <summary>The battle's rewards (J8), first-launch tutorial (J10), and pause, give up and restart (J18).</summary>
public class BattleFlowTests
{
	static ExtraPanel Extra { get { return ObjectReferences.topLeftAnchor.GetExtraPanel(); } }

	static string TimerLabel { get { return ObjectReferences.topLeftAnchor.GetPanelGameTimer().timerLable.text; } }

	/// <summary>The click NGUI sends to the button held in the owner's (possibly private) field.</summary>
	static void Click(object owner, string buttonField)
	{
		EngineLoop.Send(EngineLoop.GetField<Component>(owner, buttonField), "OnClick");
	}

	/// <summary>A tap on the battlefield, through the camera listener panel.</summary>
	static void Tap()
	{
		Click(ObjectReferences.bottomRightAnchor.GetCameraListenerPanel(), "listenerButton");
	}

	static bool RunUntilScene(string name, int maxFrames = 2000)
	{
		for(int i = 0; i < maxFrames && Application.loadedLevelName != name; i++)
		{
			EngineLoop.Frame();
		}
		return Application.loadedLevelName == name;
	}

	static Achievement[] Saved(int setId)
	{
		return ObjectReferences.achievementsSettings.ExecuteAchivments(setId).Select(a => a.achievementType).ToArray();
	}

	// The player's kill as the statistics count it: fire bullets weaken the victim (the physics engine's part: the
	// bullet's trigger meets it), then the player's fall fire spell lands on it.
	static void Kill(BotController player, HumanoidController victim)
	{
		while(victim.GetHealth() > 45)
		{
			ObjectReferences.bulletsManager.CreateBullet(player, BulletType.FIRE_BULLET, victim, player.GetPosition() + Vector3.up, Vector3.forward, 1f);
			EngineLoop.Send(ObjectReferences.bulletsManagerSettings.GetBulletControllers().Last(), "OnTriggerEnter", victim.GetComponent<CapsuleCollider>());
		}
		Vector3 target = victim.GetPosition() + new Vector3(0, 0.2f, 0);
		ObjectReferences.bulletsManager.CreateFallBullet(player, 1, BulletType.FALL_FIRE_BULLET, target + new Vector3(0, 5, 0), target, new Vector3(0, -1, 0), 1f);
		BattleScene.Run(0.5f);
	}

	static List<HumanoidController> Enemies()
	{
		return ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers().Where(h => h.GetTeam() == 2 && !h.IfDead()).ToList();
	}

	[Fact]
	public void J8_RewardsOfAWonTournamentBattleAreSavedForBothSetsAndAddedToThePoints()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build(fromTournament: true, roundTime: 60);
		Assert.True(BattleScene.RunUntilDeathMatch());
		Assert.Equal("bot", PlayerPrefs.GetString("BATTLE_FIELD.prevBattleWinner"));

		// The player kills three enemies in a row (a multi kill); then the death match ends with team 1 the winner.
		BotController player = scene.gameManager.GetMainBotController();
		for(int i = 0; i < 20 && Enemies().Count < 3; i++)
		{
			BattleScene.Run(0.5f);
		}
		foreach(HumanoidController enemy in Enemies().Take(3))
		{
			Kill(player, enemy);
		}
		scene.gameManager.OnDeathMatchFinished(true, false, 10, 0);
		BattleScene.Run(4);

		// 3, +2 for the win, +10 for First Blood (51) and Assassin (50), +3 as their sum is at least 70.
		Assert.Equal(18, PointsObject.GetInstance().GetPoints());
		Achievement[] winner = { Achievement.P_ButtleWinLvl1, Achievement.T_FirstBlood, Achievement.T_Assasin, Achievement.T_ButtleWinIncredible };
		Assert.Equal(winner, Saved(-1));
		Assert.Equal(winner, Saved(1));
		Assert.Equal(new[] { Achievement.P_ButtleParticipateLvl2 }, Saved(2));
		Assert.Equal("main", PlayerPrefs.GetString("BATTLE_FIELD.prevBattleWinner"));
		Assert.Equal(1, PlayerPrefs.GetInt("COMMON.battlesPlayedCount"));
		BattleScene.Run(3);
		Assert.Equal("+18", EngineLoop.GetField<UILabel>(ObjectReferences.topAnchor.GetPanelRewards(), "recievedPointsCountLable").text);

		// "Next" goes back to the tournament map.
		Click(ObjectReferences.bottomAnchor.GetPanelRewardsClose(), "nextButton");
		Assert.True(RunUntilScene("Main"));
	}

	[Fact]
	public void LostQuickBattleGivesTheBasePointsAndSavesOnlyThePlayersMedals()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build(roundTime: 60);
		Assert.True(BattleScene.RunUntilDeathMatch());
		scene.gameManager.OnDeathMatchFinished(false, false, 0, 10);
		BattleScene.Run(4);

		// 3, and +5 for First Blood (51); no win bonus.
		Assert.Equal(8, PointsObject.GetInstance().GetPoints());
		Assert.Equal(new[] { Achievement.P_ButtleParticipateLvl2, Achievement.T_FirstBlood }, Saved(-1));
		Assert.False(ObjectReferences.achievementsSettings.IfHasAchivments(1));
		Assert.False(PlayerPrefs.HasKey("BATTLE_FIELD.prevBattleWinner"));

		Click(ObjectReferences.bottomAnchor.GetPanelRewardsClose(), "nextButton");
		Assert.True(RunUntilScene("MainMenu"));
	}

	[Fact]
	public void J10_FirstLaunchTutorialRunsItsStepsWithTheSpellDemoThenIsMarkedDone()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build(firstLaunch: true);
		Assert.True(BattleScene.RunUntilLaunched());
		PanelPlayerSpells spells = ObjectReferences.bottomAnchor.GetPanelPlayerSpells();
		NguiHandController hand = ObjectReferences.centerAnchor.GetNguiHandController();
		Transform camera = scene.cameraController.GetTransform();
		Assert.Equal(new Vector3(69.96f, 0, 94.5f), scene.gameManager.GetMainBotOppoditeTeamController().GetPosition());

		// The hand comes out on the paused battle and points at the pause button.
		BattleScene.Run(6);
		Assert.True(GameModule.IfBattleGamePaused());
		Assert.True(hand.gameObject.activeSelf);
		Assert.Equal(Extra.transform, hand.transform.parent);

		// Pause, then the heal card's "?" opens the spell demo after the fade: four soldiers, the card, the hand on it.
		EngineLoop.Send(Extra.pauseButton, "OnClick");
		Click(spells.GetSecondNguiSpell(), "faqButton");
		Vector3 battleView = camera.localPosition;
		BattleScene.Run(5);
		Assert.Equal(4, ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers().Count(h => h.GetPosition().z < -119f));
		Assert.Equal(new Vector3(38.5f, 11.2f, -122.6f), camera.localPosition);
		Assert.Equal(spells.GetSecondNguiSpell().GetSpellType(), ObjectReferences.bottomLeftAnchor.GetPanelTutorial().GetSpellController().GetSpellType());
		Assert.Equal("HAND_CARD_CLICK_SHOW", EngineLoop.GetField<object>(scene.tutorialModule, "task").ToString());

		// Back to the battle, then resume; the player casts heal and fire with a tap each, and the tutorial is done.
		Click(ObjectReferences.bottomLeftAnchor.GetPanelTutorialButtons(), "backButton");
		BattleScene.Run(4);
		Assert.Equal(battleView, camera.localPosition);
		EngineLoop.Send(Extra.pauseButton, "OnClick");
		EngineLoop.Send(spells.GetSecondNguiSpell(), "OnClick");
		Tap();
		BattleScene.Run(2);
		Assert.Equal(0, PlayerPrefs.GetInt("TUTORIAL_MAIN.first_launch"));
		EngineLoop.Send(spells.GetFirstNguiSpell(), "OnClick");
		Tap();
		BattleScene.Run(2);
		Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_MAIN.first_launch"));
		Assert.False(scene.gameModule.IfTutorialMode());
		Assert.False(GameModule.IfBattleGamePaused());
	}

	[Fact]
	public void J18_PauseFreezesTheBattleResumeGoesOnAndGiveUpReturnsToTheMainMenu()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build();
		Assert.True(BattleScene.RunUntilLaunched());
		BattleScene.Run(1);
		List<HumanoidController> fighters = ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers();
		CALRALIO_Timer team2Shop = EngineLoop.GetField<CALRALIO_Timer>(ObjectReferences.cardsManager, "team2BuyCardTimer");

		// Pause: the round timer, the fighters and the card shops stand still.
		EngineLoop.Send(Extra.pauseButton, "OnClick");
		string left = TimerLabel;
		BattleScene.Run(3);
		Assert.True(GameModule.IfBattleGamePaused());
		Assert.Equal(left, TimerLabel);
		Assert.All(fighters, h => Assert.True(h.IfPaused()));
		Assert.True(team2Shop.IfPaused());

		// Resume: all of it goes on.
		EngineLoop.Send(Extra.pauseButton, "OnClick");
		BattleScene.Run(2);
		Assert.False(GameModule.IfBattleGamePaused());
		Assert.Equal(int.Parse(left) - 2, int.Parse(TimerLabel));
		Assert.All(fighters, h => Assert.False(h.IfPaused()));
		Assert.False(team2Shop.IfPaused());

		// Give up (its button shows while paused): a quick battle goes back to the main menu.
		EngineLoop.Send(Extra.pauseButton, "OnClick");
		EngineLoop.Send(Extra.giveUpButton, "OnClick");
		Assert.True(scene.engine.uiRoot.activeSelf);
		Assert.True(RunUntilScene("MainMenu"));
		Assert.Equal("Battle", SceneLoaderObject.GetInstance().prevSceneName);
	}

	[Fact]
	public void RestartReloadsTheBattleScene()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build();
		Assert.True(BattleScene.RunUntilLaunched());

		EngineLoop.Send(Extra.pauseButton, "OnClick");
		EngineLoop.Send(Extra.restartButton, "OnClick");
		EngineLoop.Frame();
		Assert.True(scene.gameModule == null);
	}
}
