using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Types.BulletTypes;
using CALRALIO.Types.ModifierTypes;
using CALRALIO.Types.SpellTypes;

/// <summary>
/// What each team did in the current battle, for the rewards. The reporters pass the acting team
/// (caster or shooter) as team and the team of the humanoid reached as targetTeam: ally means the
/// same team as the actor, opposite the other one. Bullet overloads come from fall bullets.
/// </summary>
public class BattleStatisticObject
{
	/// <summary>
	/// A heal of an ally at or below this health percent counts as a rescue.
	/// </summary>
	private const int RescueHealthPercent = 30;

	/// <summary>
	/// Kills of one team less than this many seconds apart form a series: its second kill makes a
	/// double kill, its third a multi kill.
	/// </summary>
	private const float KillSeriesDelay = 2f;

	public class Stats
	{
		public int kills;
		public int doubleKillsCount;
		public int multyKillsCount;
		public int allyRescued;

		public float allyHealTotal;
		public float allyHealByFallBullet;
		internal float oppositeHealTotal;
		internal float oppositeHealByFallBullet;

		internal float allyDamageTotal;
		internal float allyDamageByFallBullet;
		public float oppositeDamageTotal;
		public float oppositeDamageByFallBullet;

		/// <summary>
		/// Fall bullet impacts, and those whose net effect (enemies hurt or allies healed, minus
		/// the reverse) was positive.
		/// </summary>
		internal int fallBulletShots;
		internal int fallBulletGoodShots;

		/// <summary>
		/// Good: a harmful modifier taken off an ally or a helpful one off an opponent; bad: the
		/// reverse.
		/// </summary>
		internal int removedModifiersGood;
		internal int removedModifiersBad;

		internal int killSeries;
		internal CALRALIO_Timer killSeriesTimer;

		/// <summary>
		/// The share (0-100) of this team's fall bullet damage that hit its own allies.
		/// </summary>
		public float GetAllyDamagePercentByFallBullet()
		{
			return Percent(allyDamageByFallBullet, oppositeDamageByFallBullet);
		}

		/// <summary>
		/// The share (0-100) of this team's fall bullet heal that went to opponents.
		/// </summary>
		public float GetOppositeHealPercentByFallBullet()
		{
			return Percent(oppositeHealByFallBullet, allyHealByFallBullet);
		}

		public bool IfRemovedModdifiersRelevantStateGood()
		{
			return removedModifiersGood > removedModifiersBad;
		}

		private static float Percent(float part, float rest)
		{
			return part + rest > 0 ? part * 100 / (part + rest) : 0;
		}
	}

	private static BattleStatisticObject instance;

	private Dictionary<int, Stats> statsByTeam = new Dictionary<int, Stats>();

	public static BattleStatisticObject GetInstance()
	{
		return instance ?? (instance = new BattleStatisticObject());
	}

	public void ResetStatistics()
	{
		statsByTeam.Clear();
	}

	public Stats GetStats(int team)
	{
		Stats stats;
		if(!statsByTeam.TryGetValue(team, out stats))
			statsByTeam[team] = stats = new Stats();
		
		return stats;
	}

	public void AddDamage(SpellType type, int team, int targetTeam, float amount)
	{
		AddDamage(team, targetTeam, amount, false);
	}

	public void AddDamage(BulletType type, int team, int targetTeam, float amount)
	{
		AddDamage(team, targetTeam, amount, true);
	}

	public void AddHeal(SpellType type, int team, int targetTeam, float amount, float targetHealthPercent)
	{
		AddHeal(team, targetTeam, amount, targetHealthPercent, false);
	}

	public void AddHeal(BulletType type, int team, int targetTeam, float amount, float targetHealthPercent)
	{
		AddHeal(team, targetTeam, amount, targetHealthPercent, true);
	}

	/// <summary>
	/// hitCount is the impact's net amount: positive when it did more good than harm.
	/// </summary>
	public void AddBulletShotInfo(BulletType type, int team, int hitCount)
	{
		Stats stats = GetStats(team);
		stats.fallBulletShots++;
		if(hitCount > 0) stats.fallBulletGoodShots++;
	}

	/// <summary>
	/// damageMadeByPlayer is the team whose player last hurt the killed humanoid, team the killed
	/// humanoid's team. Killing one's own gives no credit.
	/// </summary>
	public void KilledInfo(int damageMadeByPlayer, int team)
	{
		if(damageMadeByPlayer == team)
			return;
		
		Stats stats = GetStats(damageMadeByPlayer);
		stats.kills++;
		
		if(stats.killSeriesTimer != null && !stats.killSeriesTimer.IfReady())
			stats.killSeries++;
		else
			stats.killSeries = 1;
		
		stats.killSeriesTimer = new CALRALIO_Timer().Wait(KillSeriesDelay);
		
		if(stats.killSeries == 2) stats.doubleKillsCount++;
		else if(stats.killSeries == 3) stats.multyKillsCount++;
	}

	public void RemoveModifier(int team, int targetTeam, ModifierType modifier)
	{
		Stats stats = GetStats(team);
		
		if(IfHarmful(modifier) == (team == targetTeam))
			stats.removedModifiersGood++;
		else
			stats.removedModifiersBad++;
	}

	private void AddDamage(int team, int targetTeam, float amount, bool byFallBullet)
	{
		Stats stats = GetStats(team);
		
		if(team == targetTeam)
		{
			stats.allyDamageTotal += amount;
			if(byFallBullet) stats.allyDamageByFallBullet += amount;
		}
		else
		{
			stats.oppositeDamageTotal += amount;
			if(byFallBullet) stats.oppositeDamageByFallBullet += amount;
		}
	}

	private void AddHeal(int team, int targetTeam, float amount, float targetHealthPercent, bool byFallBullet)
	{
		Stats stats = GetStats(team);
		
		if(team == targetTeam)
		{
			stats.allyHealTotal += amount;
			if(byFallBullet) stats.allyHealByFallBullet += amount;
			if(targetHealthPercent <= RescueHealthPercent) stats.allyRescued++;
		}
		else
		{
			stats.oppositeHealTotal += amount;
			if(byFallBullet) stats.oppositeHealByFallBullet += amount;
		}
	}

	private static bool IfHarmful(ModifierType modifier)
	{
		switch(modifier)
		{
			case ModifierType.POISON:
			case ModifierType.SPEED_REDUCE:
			case ModifierType.SHIELD_REDUCE:
			case ModifierType.STRENGTH_REDUCE:
			case ModifierType.CONFUSION:
				return true;
		}
		
		return false;
	}
}
