using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALRALIO.Bot;
using CALRALIO.Bot.AiTasks2;
using CALRALIO.Bullets;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.MoveToPoints;
using CALRALIO.Ngui;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.GameObjectTypes;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.MoveTaskTypes;
using CALRALIO.Types.SpellTypes;
using Xunit;

public class BattleTests
{
	static List<HumanoidController> Fighters(int team)
	{
		return ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers().Where(h => h.GetTeam() == team).ToList();
	}

	static HumanoidController FirstEnemy(int maxFrames)
	{
		for(int i = 0; i < maxFrames && Fighters(2).Count == 0; i++)
		{
			EngineLoop.Frame();
		}
		return Fighters(2).First();
	}

	// A shot as the weapon makes it, then the physics engine's part: the bullet's trigger meets the victim's collider.
	static void Hit(HumanoidController shooter, HumanoidController victim, BulletType bulletType)
	{
		Vector3 muzzle = shooter.GetPosition() + new Vector3(0, 0.75f, 0);
		ObjectReferences.bulletsManager.CreateBullet(shooter, bulletType, victim, muzzle, (victim.GetPosition() - shooter.GetPosition()).normalized, shooter.GetStrength());
		BulletController bullet = ObjectReferences.bulletsManagerSettings.GetBulletControllers().Last();
		EngineLoop.Send(bullet, "OnTriggerEnter", victim.GetComponent<CapsuleCollider>());
	}

	static void Kill(HumanoidController shooter, HumanoidController victim)
	{
		while(!victim.IfDead())
		{
			Hit(shooter, victim, BulletType.FIRE_BULLET);
		}
	}

	// The player's fall spell as its tap on the ground launches it: from 5 above the spot, falling onto it.
	static void CastFallFire(BotController player, Vector3 spot)
	{
		Vector3 target = spot + new Vector3(0, 0.2f, 0);
		Vector3 source = target + new Vector3(0, 5, 0);
		ObjectReferences.bulletsManager.CreateFallBullet(player, 1, BulletType.FALL_FIRE_BULLET, source, target, (target - source).normalized, 1f);
		BattleScene.Run(0.5f);
	}

	static int KillPoints(GameObjectType type)
	{
		return type == GameObjectType.PLAYER ? 70 : type == GameObjectType.GENERAL ? 40 : type == GameObjectType.SOLDER ? 20 : 10;
	}

	[Fact]
	public void J7_BattleSpawnsFightsScoresRespawnsThenEndsInTheDeathMatch()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build(roundTime: 60);
		Assert.True(BattleScene.RunUntilLaunched());
		SignsPanel signs = ObjectReferences.topRightAnchor.GetSignsPanel();

		// The player and its squad stand in the zone of one move-to point; the AI sends the player on to the next point.
		BotController player = scene.gameManager.GetMainBotController();
		MoveToPoint start = UnityEngine.Object.FindObjectsOfType<MoveToPoint>().First(p => scene.moveToPointManager.IfInZone(player.GetPosition(), p));
		Assert.True(Fighters(1).Count > 1);
		Assert.All(Fighters(1), h => Assert.True(scene.moveToPointManager.IfInZone(h.GetPosition(), start)));
		BattleScene.Run(1);
		Assert.NotEqual(start, player.GetCurrentMoveToPoint());
		Assert.Equal(player.GetCurrentMoveToPoint().GetPosition(), player.GetNavMeshAgent().destination);

		// Reinforcements bring the enemy, whose AI takes a target.
		HumanoidController enemy = FirstEnemy(1000);
		BattleScene.Run(1);
		Assert.True(enemy.IfHasTarget());

		// An ice bullet hit: 8 damage times the shooter's strength 1.5, halved by the shield, and the slowing modifier.
		int health = enemy.GetHealth();
		Hit(player, enemy, BulletType.ICE_BULLET);
		Assert.Equal(health - 6, enemy.GetHealth());
		Assert.True(enemy.IfHasModifier(ModifierType.SPEED_REDUCE));

		// The player's fall fire spell finishes the enemy: its team's points go to team 1, and the kill is the player's.
		while(enemy.GetHealth() > 45)
		{
			Hit(player, enemy, BulletType.FIRE_BULLET);
		}
		int team1Points = signs.GetTotalSingsCount(1);
		CastFallFire(player, enemy.GetPosition());
		Assert.True(enemy.IfDead());
		Assert.Equal(team1Points + KillPoints(enemy.GetGameObjectType()), signs.GetTotalSingsCount(1));
		Assert.Equal(1, BattleStatisticObject.GetInstance().GetStats(1).kills);

		// The player's death gives team 2 its 70 points; the player comes back 6 s later.
		int team2Points = signs.GetTotalSingsCount(2);
		Kill(Fighters(2).FirstOrDefault() ?? enemy, player);
		Assert.Equal(team2Points + 70, signs.GetTotalSingsCount(2));
		BattleScene.Run(5.9f);
		Assert.True(player.IfDead());
		BattleScene.Run(0.2f);
		Assert.False(player.IfDead());
		Assert.Equal(160, player.GetHealth());

		// The round's end starts the death match: each team has 30 credits, one more per 100 points above 900, and every
		// fighter placed in the arena has spent one.
		Assert.True(BattleScene.RunUntilDeathMatch());
		int[] credits = { 0, 30 + Math.Max(0, (signs.GetTotalSingsCount(1) - 900) / 100), 30 + Math.Max(0, (signs.GetTotalSingsCount(2) - 900) / 100) };
		for(int team = 1; team <= 2; team++)
		{
			Assert.Equal(credits[team], scene.gameModule.DeathMatchCreditsLeftCount(team) + Fighters(team).Count);
		}

		// Killing team 2's fighters as they come uses up its credits (kills score no points now); then team 1 has won.
		int[] points = { signs.GetTotalSingsCount(1), signs.GetTotalSingsCount(2) };
		bool? allyWin = null;
		scene.gameManager.OnDeathMatchFinished += (win, duel, left1, left2) => allyWin = win;
		for(int i = 0; i < 200 && allyWin == null; i++)
		{
			foreach(HumanoidController fighter in Fighters(2))
			{
				Kill(player, fighter);
			}
			BattleScene.Run(1);
		}
		Assert.True(allyWin);
		Assert.Empty(Fighters(2));
		Assert.Equal(0, scene.gameModule.DeathMatchCreditsLeftCount(2));
		Assert.Equal(points, new[] { signs.GetTotalSingsCount(1), signs.GetTotalSingsCount(2) });
	}

	[Fact]
	public void ACastRefusedDuringTheCastAnimationLeavesTheSpellItFires()
	{
		EngineLoop.Reset();
		BattleScene.Build();
		Assert.True(BattleScene.RunUntilLaunched());
		HumanoidController enemy = FirstEnemy(1000);
		HumanoidWeapon weapon = enemy.GetHumanoidWeapon();
		for(int i = 0; i < 1000 && !(enemy.IfHasTarget() && EngineLoop.GetField<CALRALIO_Timer>(weapon, "shotTimer").IfReady()); i++)
		{
			EngineLoop.Frame();
		}
		weapon.AddSpellToContainer(SpellType.FIRE_BULLET, 1).AddSpellToContainer(SpellType.ICE_BULLET, 1);

		// The fire cast is paid and its animation starts; an ice cast before the shot is refused, so the shot is fire.
		weapon.UseSpell(SpellType.FIRE_BULLET);
		weapon.UseSpell(SpellType.ICE_BULLET);
		weapon.ListenerAnimationShotEvent();
		Assert.Equal(BulletType.FIRE_BULLET, ObjectReferences.bulletsManagerSettings.GetBulletControllers().Last().GetBulletType());
		Assert.True(weapon.IfHasBullet(SpellType.ICE_BULLET));
	}

	[Fact]
	public void AMoveToThePositionTheHumanoidStandsAtEnds()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build();
		Assert.True(BattleScene.RunUntilLaunched());
		BotController player = scene.gameManager.GetMainBotController();
		// The bot AI's walk to a point, driven alone: the humanoid is already there.
		player.DeactivateHumanoidAi();
		var move = new MoveToPosition(MoveTaskType.MOVE_TO_POSITION, player, player.GetPosition());
		for(int i = 0; i < 10 && !move.IfFinished(); i++)
		{
			move.Update();
			EngineLoop.Frame();
		}
		Assert.True(move.IfFinished());
	}

	[Fact]
	public void KillPointsGoToTheOtherTeamByTheVictimsType()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build();
		Assert.True(BattleScene.RunUntilLaunched());
		SignsPanel signs = ObjectReferences.topRightAnchor.GetSignsPanel();
		foreach(GameObjectType type in new[] { GameObjectType.PLAYER, GameObjectType.GENERAL, GameObjectType.SOLDER, GameObjectType.ROBOT, GameObjectType.ROBOT_SUPPORT })
		{
			for(int team = 1; team <= 2; team++)
			{
				int points = signs.GetTotalSingsCount(3 - team);
				scene.gameManager.KillHumanoidAddPoints(type, team, null);
				Assert.Equal(points + KillPoints(type), signs.GetTotalSingsCount(3 - team));
			}
		}
	}

	[Fact]
	public void J16_HudCountersFollowTheBattle()
	{
		EngineLoop.Reset();
		BattleScene.Objects scene = BattleScene.Build(roundTime: 60);
		Assert.True(BattleScene.RunUntilLaunched());
		SignsPanel signs = ObjectReferences.topRightAnchor.GetSignsPanel();
		UILabel timer = ObjectReferences.topLeftAnchor.GetPanelGameTimer().timerLable;
		BattleScene.Run(0.5f);
		int secondsShown = int.Parse(timer.text);
		BattleScene.Run(10);
		Assert.Equal(secondsShown - 10, int.Parse(timer.text));

		// A hit shows its damage over the victim; each kill shows on the killing team's points counter.
		BotController player = scene.gameManager.GetMainBotController();
		HumanoidController enemy = FirstEnemy(1000);
		Hit(player, enemy, BulletType.ICE_BULLET);
		Assert.Contains(ObjectReferences.bottomLeftAnchor.GetDamageInfoPanel().GetComponentsInChildren<UILabel>(), label => label.text == "-6");
		UILabel team1Points = ObjectReferences.bottomRightAnchor.GetPanelTeam1SingsCount().team1CountLable;
		int shown = int.Parse(team1Points.text);
		Kill(player, enemy);
		Assert.Equal((shown + KillPoints(enemy.GetGameObjectType())).ToString(), team1Points.text);
		shown = int.Parse(signs.team2CountLable.text);
		Kill(Fighters(2).FirstOrDefault() ?? enemy, player);
		Assert.Equal((shown + 70).ToString(), signs.team2CountLable.text);

		// The round's clock stops at 0 and leaves; the death match's counters show each team's credits as they are spent.
		Assert.True(BattleScene.RunUntilDeathMatch());
		Assert.Equal("0", timer.text);
		Assert.False(timer.gameObject.activeInHierarchy);
		BattleScene.Run(2);
		TeamCountController[] counters = ObjectReferences.topLeftAnchor.GetPanelHumanoidCount().GetComponentsInChildren<TeamCountController>();
		Assert.Equal(2, counters.Length);
		for(int team = 1; team <= 2; team++)
		{
			Assert.Equal(scene.gameModule.DeathMatchCreditsLeftCount(team).ToString(), counters[team - 1].countLable.text);
		}
	}
}
