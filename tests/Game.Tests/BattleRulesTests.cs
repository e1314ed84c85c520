/*
 * Checks timed humanoid modifiers and per-team battle statistics. The modifier tests give a robot
 * of strength 1 a strength increase of +0.5 for 2 s. They step the engine in 0.02 s frames and
 * call the modifiers' Update after each frame. The statistics tests reset the
 * BattleStatisticObject singleton, feed it damage, heals, modifier removals and kills, and read
 * the sums per team.
 */
using CALRALIO.Bot;
using CALRALIO.Humanoid;
using CALRALIO.Modifiers.Settings;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.SpellTypes;
using UnityEngine;
using Xunit;

public class BattleRulesTests
{
	// --- Modifiers: timed on the game's clock, paused with their humanoid ---

	// The owner stays inactive (never woken), so only the modifiers drive it.
	private static HumanoidModifiers NewModifiers(out HumanoidController owner)
	{
		// The assertions rest on these numbers: 1 + 0.5 gives 1.5, and 2 s is 100 frames of 0.02
		// s.
		ModifiersSettings settings = new GameObject("ModifiersSettings").AddComponent<ModifiersSettings>();
		settings.strengthIncreaseModifierSettings = new StrengthIncreaseModifierSettings { increaseValue = 0.5f, lifeTime = 2f };
		GameObject robot = new GameObject("Robot");
		robot.SetActive(false);
		owner = robot.AddComponent<RobotSupportController>().SetStrength(1f);
		return new HumanoidModifiers(owner);
	}

	private static void Run(HumanoidModifiers modifiers, int frames)
	{
		for(int i = 0; i < frames; i++)
		{
			EngineLoop.Frame(0.02f);
			// Called by hand, as the modifiers are made with new rather than added as a component.
			modifiers.Update();
		}
	}

	[Fact]
	public void ModifierLastsItsSettingsLifeTimeThenTakesItsEffectBack()
	{
		EngineLoop.Reset();
		HumanoidController owner;
		HumanoidModifiers modifiers = NewModifiers(out owner);

		modifiers.AddModifier(ModifierType.STRENGTH_INCREASE, -1);
		Run(modifiers, 50);
		modifiers.AddModifier(ModifierType.STRENGTH_INCREASE, -1); // restarts the 2 s, no second effect
		Assert.Equal(1.5f, owner.GetStrength(), 3);

		// Re-added at 1 s: 1.9 s later it is still on, though the first 2 s have passed; at 2.1 s
		// it ends and the 0.5 is taken back.
		Run(modifiers, 95);
		Assert.True(modifiers.IfHasModifier(ModifierType.STRENGTH_INCREASE));
		Run(modifiers, 10);
		Assert.False(modifiers.IfHasModifier(ModifierType.STRENGTH_INCREASE));
		Assert.Equal(1f, owner.GetStrength(), 3);
	}

	[Fact]
	public void PausedModifierDoesNotRunDown()
	{
		EngineLoop.Reset();
		HumanoidController owner;
		HumanoidModifiers modifiers = NewModifiers(out owner);

		// Lasts 1 s: the 5 s spent paused must not count, so it is still on 0.9 s after Resume and
		// gone at 1.1 s.
		modifiers.AddModifier(ModifierType.STRENGTH_INCREASE, 1f);
		modifiers.Pause();
		Run(modifiers, 250);
		modifiers.Resume();
		Run(modifiers, 45);
		Assert.True(modifiers.IfHasModifier(ModifierType.STRENGTH_INCREASE));
		Run(modifiers, 10);
		Assert.False(modifiers.IfHasModifier(ModifierType.STRENGTH_INCREASE));
	}

	// --- Battle statistics, per acting team, as RewardsModule reads them ---

	[Fact]
	public void StatisticsAreSummedForTheActingTeam()
	{
		EngineLoop.Reset();
		BattleStatisticObject statistic = BattleStatisticObject.GetInstance();
		statistic.ResetStatistics();

		// Team 1's opposite damage is 90 + 80 = 170, 90 of it by fall bullet; the 10 hits its own
		// team.
		statistic.AddDamage(BulletType.FALL_FIRE_BULLET, 1, 2, 90);
		statistic.AddDamage(BulletType.FALL_FIRE_BULLET, 1, 1, 10);
		statistic.AddDamage(SpellType.LIGHTNING_ELECTRIC, 1, 2, 80);
		// Team 1 heals its own side 50 + 30 = 80; team 2's only heal, 40 on team 1, is by fall
		// bullet, hence its 100 percent.
		statistic.AddHeal(BulletType.FALL_HEAL_BULLET, 1, 1, 50, 20);
		statistic.AddHeal(SpellType.MASS_HEAL, 1, 1, 30, 80);
		statistic.AddHeal(BulletType.FALL_HEAL_BULLET, 2, 1, 40, 10);
		statistic.RemoveModifier(1, 1, ModifierType.POISON);
		statistic.RemoveModifier(1, 2, ModifierType.SHIELD_INCREASE);
		statistic.RemoveModifier(2, 2, ModifierType.SPEED_INCREASE);

		BattleStatisticObject.Stats team1 = statistic.GetStats(1);
		Assert.Equal(170f, team1.oppositeDamageTotal);
		Assert.Equal(90f, team1.oppositeDamageByFallBullet);
		Assert.Equal(10f, team1.GetAllyDamagePercentByFallBullet());
		Assert.Equal(80f, team1.allyHealTotal);
		Assert.Equal(50f, team1.allyHealByFallBullet);
		Assert.Equal(1, team1.allyRescued);
		Assert.True(team1.IfRemovedModdifiersRelevantStateGood());

		BattleStatisticObject.Stats team2 = statistic.GetStats(2);
		Assert.Equal(100f, team2.GetOppositeHealPercentByFallBullet());
		Assert.Equal(0, team2.allyRescued);
		Assert.False(team2.IfRemovedModdifiersRelevantStateGood());
	}

	[Fact]
	public void KillsCloseInTimeMakeDoubleAndMultiKills()
	{
		EngineLoop.Reset();
		BattleStatisticObject statistic = BattleStatisticObject.GetInstance();
		statistic.ResetStatistics();

		// These three in one instant make the single double and multi kill; the fourth, 3 s later,
		// adds to neither.
		statistic.KilledInfo(1, 2);
		statistic.KilledInfo(1, 2);
		statistic.KilledInfo(1, 2);
		EngineLoop.Frames(150, 0.02f);
		statistic.KilledInfo(1, 2);
		statistic.KilledInfo(1, 1); // one's own humanoid: no credit

		BattleStatisticObject.Stats team1 = statistic.GetStats(1);
		Assert.Equal(4, team1.kills);
		Assert.Equal(1, team1.doubleKillsCount);
		Assert.Equal(1, team1.multyKillsCount);
	}
}
