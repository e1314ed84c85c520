/*
 * Tests of the tournament scene: team selection and unlocking a set, the quick-match path,
 * building, saving and restoring the map, pathfinding over bridges, chained avatar moves, and the
 * meeting that leads into a battle and back. Each test resets the engine loop, calls
 * LoadTurnamentScene, optionally seeds PrefsObject with a saved tournament, then builds the scene
 * and steps frames. It drives the scene through Click and RunUntil from TournamentScene. Prefs,
 * points and the scene loader are singletons shared with the scene, so prefs written before Build
 * are what the scene reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using CALRALIO.Achivments;
using CALRALIO.Core;
using CALRALIO.MainScene;
using CALRALIO.Settings;
using CALRALIO.Types.SpellTypes;
using Medal = CALRALIO.Achivments.AchievementsSettings.AchievementType;
using static TournamentScene;

public class TournamentTests
{
	/// <summary>
	/// Every access fetches the singleton. Tests use it both to seed state before Build and to
	/// check what the scene wrote.
	/// </summary>
	static PrefsObject Prefs { get { return PrefsObject.GetInstance(); } }

	[Fact]
	public void J4_TeamSelectionOpensSet6ForPointsAndSavesTheTeamAndDifficulty()
	{
		EngineLoop.Reset();
		// False takes the tournament flow, as the turnamentMyTeam key checked below shows. The
		// quick-match test passes true instead.
		SceneLoaderObject.GetInstance().LoadTurnamentScene(false);
		GameEngine engine = Build();
		EngineLoop.Frame();
		// It starts at -1 so RunUntil can wait for OnSelectCompleted to replace it with the chosen
		// set id.
		int selected = -1;
		engine.GetModule<ModuleSelectTeam>().OnSelectCompleted += id => selected = id;
		PanelSelectTeam selectTeam = engine.GetPanel<PanelSelectTeam>();
		PanelOpenSet openSet = engine.GetPanel<PanelOpenSet>();

		Click(selectTeam, "prevButton"); // wraps round to the last set, 7
		Assert.Same(ObjectReferences.avatarsSettings.GetAvatarById(7).forBattle, engine.GetSettings<SettingsCommon>().GetCanvasPlayerAvatar().sprite);
		Renderer displayPlayer = Object.FindObjectOfType<CALRALIO.Bot.BotController>().GetComponentInChildren<Renderer>();
		Assert.Same(Resources.Load<Material>("HumanoidSets/Set7/Player"), displayPlayer.material);
		// A second step back goes from set 7 to set 6, which is locked, so the open-set panel is
		// shown.
		Click(selectTeam, "prevButton");
		Assert.True(openSet.IfEnable()); // set 6 is locked
		// With no points the open click does nothing: no opened flag is saved.
		Click(openSet, "buttonOpen");
		Assert.False(Prefs.IfHas("OPENABLE_TOURNAMENT_SETTINGS.AvatarSet6_opened"));
		// 20 points pay for set 6 exactly; after the second click the flag is 1 and the balance is
		// 0.
		PointsObject.GetInstance().AddPoints(20);
		Click(openSet, "buttonOpen");
		Assert.Equal(1, Prefs.GetPref<int>("OPENABLE_TOURNAMENT_SETTINGS.AvatarSet6_opened"));
		Assert.Equal(0, PointsObject.GetInstance().GetPoints());

		Click(engine.GetPanel<PanelDifficulty>(), "buttonVeryEasy");
		Click(selectTeam, "playButton");
		// The team pref is written on the play click itself. The selection event arrives only
		// after further frames, hence RunUntil.
		Assert.Equal(6, Prefs.GetPref<int>("TEAM_SELECT.turnamentMyTeam"));
		Assert.True(RunUntil(() => selected != -1));
		Assert.Equal(6, selected);
		Assert.Equal((int)PrefsKeys.Difficult.VeryEasy, Prefs.GetPref<int>("DIFFICULT.value"));

		// The map opens with the player count of the tournament settings, "5" as saved.
		EngineLoop.Frame();
		AvatarManager avatars = engine.GetManager<AvatarManager>();
		Assert.Equal(5, avatars.GetAvatarControllerList().Count);
		Assert.Equal(6, avatars.GetMainPlayerAvatar().GetSetId());
	}

	[Fact]
	public void J4_AfterAQuickMatchSelectionTheTeamIsSavedForQuickMatchesAndTheBattleLoads()
	{
		EngineLoop.Reset();
		SceneLoaderObject.GetInstance().LoadTurnamentScene(true);
		GameEngine engine = Build();
		EngineLoop.Frame();

		Click(engine.GetPanel<PanelSelectTeam>(), "playButton");
		// Without any set change the default set 1 is kept. It is saved under the quick-match key
		// only, and the tournament key stays absent.
		Assert.True(RunUntil(() => Application.loadedLevelName == "Battle"));
		Assert.Equal(1, Prefs.GetPref<int>("TEAM_SELECT.quickMatchMyTeam"));
		Assert.False(Prefs.IfHas("TEAM_SELECT.turnamentMyTeam"));
		SceneLoaderObject loader = SceneLoaderObject.GetInstance();
		Assert.False(loader.loadBattleSceneFromTurnament);
		Assert.Equal(1, loader.allySet);
		Assert.InRange(loader.oppositeSet, 2, 5); // a free set that is open
	}

	// A saved tournament of three: bridges in a chain 1-6-7-8-12-14 (and 8-2-3-... on), every point worth 4 cards
	// in battle but point 14 worth none.
	static readonly int[][] Bridges = { new[] { 1, 6 }, new[] { 6, 7 }, new[] { 7, 8 }, new[] { 8, 12 }, new[] { 12, 14 }, new[] { 8, 2 }, new[] { 2, 3 },
		new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 9 }, new[] { 9, 10 }, new[] { 10, 11 }, new[] { 11, 13 }, new[] { 13, 15 }, new[] { 15, 16 },
		new[] { 16, 17 }, new[] { 17, 3 }, new[] { 9, 4 }, new[] { 10, 5 } };

	/// <summary>
	/// Writes every pref of a saved tournament. Three avatars of sets 1, 2 and 3 stand at pointIds
	/// and hold cards[i]. Set 1 is active and has no move in progress (-1). One MASS_HEAL card lies
	/// at cardPoint. The Bridges chain and the point bonuses complete the save. Call it before
	/// Build or Reload so the scene restores this state.
	/// </summary>
	static void SaveTournament(int[] pointIds, int[][] cards, int cardPoint)
	{
		Prefs.SetPref("TEAM_SELECT.turnamentMyTeam", 1);
		Prefs.SetArray("AVATARS.avatarSetIds", new[] { 1, 2, 3 });
		Prefs.SetArray("AVATARS.avatarPointIds", pointIds);
		for(int i = 0; i < 3; i++)
		{
			Prefs.SetArray("AVATARS.avatarCardStatistics" + i, cards[i]);
		}
		Prefs.SetPref("AVATARS.activeAvatarSetId", 1);
		Prefs.SetPref("AVATARS.activeAvatarMovingToPoint", -1);
		Prefs.SetPref("CARDS.turnsIncrementer", 0);
		Prefs.SetArray("CARDS.pointsWithCardsIds", new[] { cardPoint });
		Prefs.SetArray("CARDS.cardTypes", new[] { (int)SpellType.MASS_HEAL });
		// Bridges are stored as two parallel arrays; index i of each gives bridge i, 19 in all.
		Prefs.SetArray("MAP_MANAGER.bridgesBasePoints", Bridges.Select(b => b[0]).ToArray());
		Prefs.SetArray("MAP_MANAGER.bridgesSecondPoints", Bridges.Select(b => b[1]).ToArray());
		// Range(1, 17) yields ids 1 to 17, so entry id - 1 holds point id's bonus: 4 everywhere
		// except 0 at point 14.
		Prefs.SetArray("MAP_MANAGER.pointsBonuses", Enumerable.Range(1, 17).Select(id => id == 14 ? 0 : 4).ToArray());
	}

	/// <summary>
	/// Card statistics are stored as spell type ints. For example, Cards(2, SpellType.MASS_HEAL)
	/// gives two MASS_HEAL entries.
	/// </summary>
	static int[] Cards(int count, SpellType type = SpellType.FALL_FIRE_BULLET)
	{
		return Enumerable.Repeat((int)type, count).ToArray();
	}

	/// <summary>
	/// Looks up the controller by id. Tests compare the result by reference with Assert.Same.
	/// </summary>
	static MoveToPointController Point(GameEngine engine, int id)
	{
		return engine.GetManager<MapManager>().FindMoveToPointController(id);
	}

	[Fact]
	public void J5_TheMapIsBuiltPlayedSavedAndRestoredAndAnAutoBattleEndsTheTournament()
	{
		EngineLoop.Reset();
		SceneLoaderObject.GetInstance().LoadTurnamentScene(false);
		// Only the team is saved, so the map, avatars and card are generated fresh: 17 points, 19
		// bridges, 3 avatars.
		Prefs.SetPref("TEAM_SELECT.turnamentMyTeam", 1);
		GameEngine engine = Build();
		EngineLoop.Frame();
		PanelMoveToPoints map = engine.GetPanel<PanelMoveToPoints>();
		AvatarManager avatarManager = engine.GetManager<AvatarManager>();
		List<AvatarController> avatars = avatarManager.GetAvatarControllerList();
		Assert.Equal(17, map.GetPanelPoints().childCount);
		Assert.Equal(19, map.GetPanelBridges().childCount);
		Assert.Equal(3, avatars.Count); // no player count saved: 3
		// Each avatar is the object standing on its own point, and no two avatars share a point.
		Assert.All(avatars, avatar => Assert.Same(avatar, avatar.GetCurrentPoint().GetCurrentGameObject()));
		Assert.Equal(3, avatars.Select(avatar => avatar.GetCurrentPoint()).Distinct().Count());
		Assert.Same(avatars[0], avatarManager.GetActiveAvatarController());
		Assert.Equal(1, avatars[0].GetSetId());

		// Losing focus saves the whole state.
		engine.OnApplicationFocus(false);
		Assert.Equal(avatars.Select(avatar => avatar.GetSetId()), Prefs.GetArray<int>("AVATARS.avatarSetIds"));
		Assert.Equal(avatars.Select(avatar => avatar.GetCurrentPoint().GetId()), Prefs.GetArray<int>("AVATARS.avatarPointIds"));
		Assert.Equal(new[] { avatars[0].GetCards()[0].GetSpellType() }, Prefs.GetArray<int>("AVATARS.avatarCardStatistics0").Select(t => (SpellType)t));
		Assert.Equal(19, Prefs.GetArray<int>("MAP_MANAGER.bridgesSecondPoints").Length);
		// Bonuses are saved in point id order, 1 to 17, matching SaveTournament's layout.
		Assert.Equal(Enumerable.Range(1, 17).Select(id => Point(engine, id).GetCardsBonus()), Prefs.GetArray<int>("MAP_MANAGER.pointsBonuses"));
		int cardPoint = Prefs.GetArray<int>("CARDS.pointsWithCardsIds").Single();
		Assert.Equal(GameObjectType.CARD, Point(engine, cardPoint).GetCurrentGameObject().GetGameObjectType());
		Assert.Equal(1, Prefs.GetPref<int>("AVATARS.activeAvatarSetId"));

		// The next start restores a saved tournament: the main player at 1 next to a card at 6; the second avatar at 12,
		// two cards short of the full set, next to the weak third at 14.
		SaveTournament(new[] { 1, 12, 14 }, new[] { Cards(1), Cards(13), Cards(2) }, 6);
		engine = Reload();
		avatars = engine.GetManager<AvatarManager>().GetAvatarControllerList();
		Assert.Equal(new[] { 1, 12, 14 }, avatars.Select(avatar => avatar.GetCurrentPoint().GetId()));
		Assert.Equal(new[] { 1, 13, 2 }, avatars.Select(avatar => avatar.GetCardsCount()));

		// The main player's turn: only points across its bridges take a click; stepping on the card picks it up.
		Click(Point(engine, 17));
		// Point 1's only bridge leads to 6, so the click on 17 is ignored and the avatar's
		// moving-to point stays its own point 1.
		Assert.Same(Point(engine, 1), avatars[0].GetMovingToPoint());
		// Point 6 holds the saved MASS_HEAL card; on arrival it is appended after the avatar's one
		// FALL_FIRE_BULLET card.
		Click(Point(engine, 6));
		Assert.True(RunUntil(() => avatars[0].GetCurrentPoint().GetId() == 6));
		Assert.Equal(new[] { SpellType.FALL_FIRE_BULLET, SpellType.MASS_HEAL }, avatars[0].GetCards().Select(card => card.GetSpellType()));

		// The second avatar's choice: the weak neighbour. The auto battle hands it the two cards of the full set; the
		// loser is sent away with a blank card; the tournament ends with 10 points and the place medals.
		Assert.True(RunUntil(() => avatars[1].GetCardsCount() == 15));
		Assert.Equal(1, avatars[2].GetCardsCount());
		// The third avatar, which stood at 14, is no longer moving to 14.
		Assert.NotSame(Point(engine, 14), avatars[2].GetMovingToPoint());
		Assert.Equal(10, PointsObject.GetInstance().GetPoints());
		AchievementsSettings medals = ObjectReferences.achievementsSettings;
		// Set 2 gets the win medal and set 1, the main player, gets the participation medal.
		Assert.True(medals.IfHasAchivment(2, Medal.P_TurnamentWin));
		Assert.True(medals.IfHasAchivment(1, Medal.P_TurnamentParticipateLvl1));
		Assert.True(medals.IfMainPlayerHasAchivment(Medal.P_TurnamentParticipateLvl1));
		// The statistics panel is checked only once the bottom-right buttons show. Exactly one
		// image there carries the win medal's sprite.
		Assert.True(RunUntil(() => engine.GetPanel<PanelButtonsBottomRight>().IfEnable()));
		Assert.Equal(1, engine.GetPanel<PanelPlayersStatistics>().GetComponentsInChildren<UnityEngine.UI.Image>()
			.Count(image => image.sprite == medals.GetAchivment(Medal.P_TurnamentWin).sprite));
	}

	[Fact]
	public void APointThatNoBridgeReachesHasNoPathToIt()
	{
		EngineLoop.Reset();
		SceneLoaderObject.GetInstance().LoadTurnamentScene(false);
		SaveTournament(new[] { 1, 6, 9 }, new[] { Cards(1), Cards(1), Cards(1) }, 12);
		// Only the bridge ending at 14, {12, 14}, is replaced by {12, 7}. The count stays at 19
		// and point 14 is left with no bridge.
		int[][] bridges = Bridges.Select(bridge => bridge[1] == 14 ? new[] { 12, 7 } : bridge).ToArray();
		Prefs.SetArray("MAP_MANAGER.bridgesBasePoints", bridges.Select(b => b[0]).ToArray());
		Prefs.SetArray("MAP_MANAGER.bridgesSecondPoints", bridges.Select(b => b[1]).ToArray());
		GameEngine engine = Build();
		EngineLoop.Frame();
		MapManager map = engine.GetManager<MapManager>();

		// 12 is still reachable along 1-6-7-8-12, so the path ends at 12.
		Assert.Equal(12, map.GetPathToPoint(Point(engine, 1), Point(engine, 12)).GetLastPoint().GetId());
		Assert.Null(map.GetPathToPoint(Point(engine, 1), Point(engine, 14)));
	}

	[Fact]
	public void AMoveThatAFinishedMoveStartsIsCarriedOut()
	{
		EngineLoop.Reset();
		SceneLoaderObject.GetInstance().LoadTurnamentScene(false);
		SaveTournament(new[] { 1, 6, 9 }, new[] { Cards(1), Cards(1), Cards(1) }, 12);
		GameEngine engine = Build();
		EngineLoop.Frame();
		// The third avatar stands at point 9, which has bridges to 10 and on to 11.
		AvatarController avatar = engine.GetManager<AvatarManager>().GetAvatarControllerList()[2];

		// A chained move: on reaching 10, the avatar goes on to 11.
		avatar.OnChangePointFinishedEvent += (script, isWrap) => { if(script.GetCurrentPoint() == Point(engine, 10)) script.MoveToPoint(Point(engine, 11), true); };
		avatar.MoveToPoint(Point(engine, 10), true, true);
		Assert.True(RunUntil(() => avatar.GetCurrentPoint() == Point(engine, 11), 100));
	}

	[Fact]
	public void J6_MeetingTheMainPlayerShowsThePreBattleStatsAndTheBattleResultDecidesTheMeeting()
	{
		EngineLoop.Reset();
		SceneLoaderObject.GetInstance().LoadTurnamentScene(false);
		// The main player at 1, holding 2 MASS_HEAL cards, borders the second avatar at 6, holding
		// 3 LIGHTNING_ELECTRIC cards, through bridge 1-6. The card lies at 9.
		SaveTournament(new[] { 1, 6, 14 }, new[] { Cards(2, SpellType.MASS_HEAL), Cards(3, SpellType.LIGHTNING_ELECTRIC), Cards(1) }, 9);
		Prefs.SetPref("DIFFICULT.value", (int)PrefsKeys.Difficult.VeryEasy);
		GameEngine engine = Build();
		// A T_Strategy medal is saved for set 1 before the first frame runs.
		ObjectReferences.achievementsSettings.SaveAchivments(new List<AchievementsSettings.Achievement> { ObjectReferences.achievementsSettings.GetAchivment(Medal.T_Strategy) }, 1);
		EngineLoop.Frame();
		List<AvatarController> avatars = engine.GetManager<AvatarManager>().GetAvatarControllerList();

		Click(Point(engine, 6));
		PanelMainPlayerPreBattle preBattle = engine.GetPanel<PanelMainPlayerPreBattle>();
		Assert.True(RunUntil(() => preBattle.IfEnable()));
		EngineLoop.Frames(150);
		string[] stats = { "avatar1HealhText", "avatar1ShieldText", "avatar1StrengthText", "avatar2HealhText", "avatar2ShieldText", "avatar2StrengthText" };
		// The texts are read by field name, avatar 1 first, only after 150 more frames.
		Assert.Equal(new[] { "405", "50%", "64", "160", "50%", "60" }, stats.Select(field => EngineLoop.GetField<UnityEngine.UI.Text>(preBattle, field).text));

		// The next click loads the battle. The loader carries sets 1 and 2 and each side's cards
		// as passive cards. Target point 6 is saved as the active avatar's move in progress.
		Click(preBattle, "nextButton");
		Assert.True(RunUntil(() => Application.loadedLevelName == "Battle"));
		SceneLoaderObject loader = SceneLoaderObject.GetInstance();
		Assert.True(loader.loadBattleSceneFromTurnament);
		Assert.Equal(new[] { 1, 2 }, new[] { loader.allySet, loader.oppositeSet });
		Assert.Equal(Enumerable.Repeat(SpellType.MASS_HEAL, 2), loader.GetPassiveCards(1));
		Assert.Equal(Enumerable.Repeat(SpellType.LIGHTNING_ELECTRIC, 3), loader.GetPassiveCards(2));
		Assert.Equal(6, Prefs.GetPref<int>("AVATARS.activeAvatarMovingToPoint"));

		// Back from the battle, which the main player won.
		Prefs.SetPref("BATTLE_FIELD.prevBattleWinner", "main");
		loader.LoadTurnamentScene(false);
		engine = Reload();
		avatars = engine.GetManager<AvatarManager>().GetAvatarControllerList();
		// The main player finishes its move onto 6, and the winner pref is removed once it has
		// been applied.
		Assert.True(RunUntil(() => avatars[0].GetCurrentPoint().GetId() == 6 && !Prefs.IfHas("BATTLE_FIELD.prevBattleWinner")));
		Assert.Equal(new[] { 4, 1 }, new[] { avatars[0].GetCardsCount(), avatars[1].GetCardsCount() });
		// The losing second avatar has left point 6.
		Assert.NotEqual(6, avatars[1].GetCurrentPoint().GetId());
	}
}
