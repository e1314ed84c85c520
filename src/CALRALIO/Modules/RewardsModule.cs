/*
 * Computes the end-of-battle rewards for both teams and shows them. Activate reads each team's
 * battle statistics and turns them into ranked reward candidates through ProcessBattleStatistic
 * and RememberEarnedRewards. AddAchievements keeps the top two candidates per team. A gold medal
 * then comes either from the summed priorities or from IfGoldMedalEarned, which compares card,
 * credit and humanoid counts. Only team 1's totals feed the points added to PointsObject, and
 * after the rewards panel opens the next button loads the following scene until Deactivate
 * detaches the listener.
 */
namespace CALRALIO.Modules
{
    using UnityEngine;
    using CALRALIO.Core;
    using System;
    using CALRALIO.BattleScene;
    using System.Collections.Generic;
    using AchievementsSettings = CALRALIO.Achivments.AchievementsSettings;

	public class RewardsModule : MonoBehaviour 
    {
        public RewardsModule(){}

		private void Awake()
		{
			// Registers this instance in the shared ObjectReferences so other code can reach it.
			ObjectReferences.rewardsModule = this;
		}

		public void Activate( bool allyWin, bool wasDuel, int team1HumanoidsLeft, int team2HumanoidsLeft )
		{
			if( SceneLoaderObject.GetInstance().loadBattleSceneFromTurnament )
			{
				// Only tournament battles store the winner, as "main" for an ally win and "bot"
				// otherwise.
				PrefsObject.GetInstance().SetPref( PrefsKeys.GetKey(PrefsKeys.ClassType.BATTLE_FIELD, "prevBattleWinner" ), 
				                                   allyWin ? "main" : "bot" );
			}

			List<Achivments.AchievementsSettings.Achievement> achievementsForTeam1 = new List<Achivments.AchievementsSettings.Achievement>();
			List<Achivments.AchievementsSettings.Achievement> achievementsForTeam2 = new List<Achivments.AchievementsSettings.Achievement>();
			//Ачивки за победу в поединке оформляем после подсчета всех наград
			int pointsEarned = 3;	
			
			//Бонус к очкам за победу
			if( allyWin )
			{
				pointsEarned += 2;
			}
			
			List<EarnedRewards> earnedRewardsList1 = new List<EarnedRewards>();
			List<EarnedRewards> earnedRewardsList2 = new List<EarnedRewards>();
			
			BattleStatisticObject.Stats team1Statistic = BattleStatisticObject.GetInstance().GetStats(1);
			BattleStatisticObject.Stats team2Statistic = BattleStatisticObject.GetInstance().GetStats(2);
			// T_FirstBlood is offered only while owner id -1 does not have it yet. It goes to team
			// 1 with priority 51, one above the highest statistic-based priority, so it always
			// sorts first.
			if(!ObjectReferences.achievementsSettings.IfHasAchivment(-1, AchievementsSettings.AchievementType.T_FirstBlood))
			{
				RememberEarnedRewards( earnedRewardsList1, 51, AchievementsSettings.AchievementType.T_FirstBlood );
			}
			
			ProcessBattleStatistic( earnedRewardsList1, team1Statistic );
			ProcessBattleStatistic( earnedRewardsList2, team2Statistic );
			
			// Each total is the sum of at most two kept priorities, so with the values used here
			// team 1 ranges from 0 to 101 and team 2 from 0 to 100.
			int achievementsForTeam1Total = AddAchievements( earnedRewardsList1, achievementsForTeam1 );
			int achievementsForTeam2Total = AddAchievements( earnedRewardsList2, achievementsForTeam2 );
			
			bool goldenMedalForTeam1 = false;
			bool goldenMedalForTeam2 = false;
			
			// Both counts are read up front because IfGoldMedalEarned receives both teams' values,
			// swapped for team 2.
			int team1CreditLeft = ObjectReferences.gameModule.DeathMatchCreditsLeftCount( 1 );
			int team2CreditLeft = ObjectReferences.gameModule.DeathMatchCreditsLeftCount( 2 );
			
			//'каждая Ачивка= 10% от её ценности даёт очки+'
			pointsEarned += achievementsForTeam1Total / 10;
			
			
			//Ачивку вычисляем отдельно поскольку превышающая по сумме очков остальные 
			if( achievementsForTeam1Total >= 70 )
			{
				// A total of 70 or more grants T_ButtleWinIncredible and the gold medal directly,
				// plus 3 points. Worked example: an ally win with team 1 total 101 gives 3 + 2 +
				// 10 + 3 = 18 points.
				achievementsForTeam1.Add( ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_ButtleWinIncredible) );
				goldenMedalForTeam1 = true;
				
				pointsEarned += 3;
			}
			else
			{
				goldenMedalForTeam1 = IfGoldMedalEarned( 1, allyWin, team1CreditLeft, team1HumanoidsLeft, team2CreditLeft, team2HumanoidsLeft, 
				                                          achievementsForTeam1 );
			}
			
			if( achievementsForTeam2Total >= 70 )
			{
				// Team 2 can earn the same medal from its own total, but nothing it earns changes
				// pointsEarned.
				achievementsForTeam2.Add( ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_ButtleWinIncredible ) );
				goldenMedalForTeam2 = true;
			}
			else
			{
				// Arguments are mirrored: team 2 counts as the winner when the ally side lost, and
				// its own credits and humanoids come first.
				goldenMedalForTeam2 = IfGoldMedalEarned( 2, !allyWin, team2CreditLeft, team2HumanoidsLeft, team1CreditLeft, team1HumanoidsLeft, 
				                                          achievementsForTeam2 );
			}
			
			//'За победу в поединке- медаль /'
			if( allyWin )
			{
				if( goldenMedalForTeam1 )
				{
					// Battle medals are inserted at index 0 so they lead each list. The winner
					// gets P_ButtleWinLvl1 with a gold medal and Lvl2 without, and the loser gets
					// the matching Participate level.
					achievementsForTeam1.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleWinLvl1 ) );
				}
				else
				{
					achievementsForTeam1.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleWinLvl2 ) );
				}
				
				if( goldenMedalForTeam2 )
				{
					achievementsForTeam2.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleParticipateLvl1) );
				}
				else
				{
					achievementsForTeam2.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleParticipateLvl2 ) );
				}
			}
			else
			{
				if( goldenMedalForTeam2 )
				{
					achievementsForTeam2.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleWinLvl1 ) );
				}
				else
				{
					achievementsForTeam2.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleWinLvl2 ) );
				}
				
				if( goldenMedalForTeam1 )
				{
					achievementsForTeam1.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleParticipateLvl1) );
				}
				else
				{
					achievementsForTeam1.Insert( 0, ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.P_ButtleParticipateLvl2 ) );
				}
			}
			
			// Only team 1's list is saved for the main player; both lists are saved per avatar id
			// only in tournament mode.
			ObjectReferences.achievementsSettings.SaveAchivmentsForMainPlayer( achievementsForTeam1 );
			
			if( SceneLoaderObject.GetInstance().loadBattleSceneFromTurnament )
			{
				ObjectReferences.achievementsSettings.SaveAchivments( achievementsForTeam1, ObjectReferences.avatarsSettings.GetAllyAvatar().id );
				ObjectReferences.achievementsSettings.SaveAchivments( achievementsForTeam2, ObjectReferences.avatarsSettings.GetOppositeAvatar().id );
			}
			
			PointsObject.GetInstance().AddPoints( pointsEarned );
			
			// The panel receives the winning side's list first and the losing side's second,
			// whichever team that is.
			ObjectReferences.topAnchor.GetPanelRewards().Activate( allyWin, pointsEarned, 
			                                                        allyWin ? achievementsForTeam1 : achievementsForTeam2,
			                                                        allyWin ? achievementsForTeam2 : achievementsForTeam1  );
			
			ObjectReferences.bottomAnchor.GetPanelRewardsClose().Activate();
			// Each Activate call adds this handler and Deactivate removes it, so the two calls
			// should be paired.
			ObjectReferences.bottomAnchor.GetPanelRewardsClose().OnNextButtonClick += ListenerNextButtonClick;
		}
		
		public void Deactivate()
		{
			ObjectReferences.bottomAnchor.GetPanelRewardsClose().OnNextButtonClick -= ListenerNextButtonClick;
		}

		private void ListenerNextButtonClick()
		{
			(GameEngineBase.GetInstance() as GameEngine).LoadNextScene();
		}

		/// <summary>
		/// Adds a candidate for every condition that holds; several can match, and AddAchievements
		/// later keeps only the two highest priorities.
		/// </summary>
		private void ProcessBattleStatistic( List<EarnedRewards> earnedReards, BattleStatisticObject.Stats stats )
		{
			if( stats.multyKillsCount > 0 )
			{
				RememberEarnedRewards( earnedReards, 50, AchievementsSettings.AchievementType.T_Assasin );
			}
			
			if( stats.kills > 10 && stats.allyRescued > 0 && stats.doubleKillsCount > 0 && 
			   stats.doubleKillsCount > 0 && stats.IfRemovedModdifiersRelevantStateGood() )
			{
				RememberEarnedRewards( earnedReards, 50, AchievementsSettings.AchievementType.T_Strategy );
			}
			
			if( stats.doubleKillsCount > 1 )
			{
				RememberEarnedRewards( earnedReards, 30, AchievementsSettings.AchievementType.T_Killer );
			}
			if( stats.allyRescued > 3 )
			{
				RememberEarnedRewards( earnedReards, 30, AchievementsSettings.AchievementType.T_Savier );
			}
			// Healer needs more than 1500 healing from falling bullets, more than 3000 healing in
			// all, and a GetOppositeHealPercentByFallBullet value below 11. Damager mirrors this
			// for damage.
			if( stats.allyHealByFallBullet > 1500 && stats.allyHealTotal > 3000 && stats.GetOppositeHealPercentByFallBullet() < 11 )
			{
				RememberEarnedRewards( earnedReards, 25, AchievementsSettings.AchievementType.T_Healer );
			}
			if( stats.oppositeDamageByFallBullet > 1500 && stats.oppositeDamageTotal > 3000 && stats.GetAllyDamagePercentByFallBullet() < 11 )
			{
				RememberEarnedRewards( earnedReards, 25, AchievementsSettings.AchievementType.T_Damager );
			}
		}
		
		//''Победа с перевесом. свои юниты сильнее. сколько кредитов противника осталось
		private bool IfGoldMedalEarned( int team, bool winner, int allyCreditsLeft, int allyHumanoidsLeft, int oppositeCreditsLeft, int oppositeHumanoidsLeft, 
		                                List<Achivments.AchievementsSettings.Achievement> teamAchievements )
		{
			// Card counts come back as ally/opposite pairs for both teams alike; the team argument
			// decides which difference is tested.
			int activeAlly;
			int activeOpposite;
			ObjectReferences.cardsManager.GetActiveCardsCount( out activeAlly, out activeOpposite );
			
			int passiveAlly;
			int passiveOpposite;
			ObjectReferences.cardsManager.GetPassiveCardsCount( out passiveAlly, out passiveOpposite );
			
			if( winner )
			{
				
				// In the winner branch, a card-count lead adds T_ButtleWinIncredible and returns
				// true. Otherwise, more than 9 remaining credits plus humanoids (e.g. 4 + 6 = 10)
				// gives the medal without that achievement.
				if( team == 1 )
				{
					if( (passiveOpposite - passiveAlly >= 2) || 
					   ( (activeOpposite - activeAlly >= 1) && (passiveOpposite - passiveAlly >= 1) ) )
					{
						teamAchievements.Add( ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_ButtleWinIncredible) );
						return true;
					}
				}
				else
				{
					if( (passiveAlly - passiveOpposite >= 2) || 
					   ( (activeAlly - activeOpposite >= 1) && (passiveAlly - passiveOpposite >= 1) ) )
					{
						teamAchievements.Add( ObjectReferences.achievementsSettings.GetAchivment(AchievementsSettings.AchievementType.T_ButtleWinIncredible) );
						return true;
					}
				}
				
				if( allyCreditsLeft + allyHumanoidsLeft > 9 )
				{
					return true;
				}
			}
			else
			{
				// In the loser branch, an opponent left with fewer than 2 credits and fewer than 5
				// humanoids (e.g. 1 and 3) earns this team the medal.
				if( oppositeCreditsLeft < 2 && oppositeHumanoidsLeft < 5 )
				{
					return true;
				}
				
				// Failing that, the opponent's credits plus humanoids must be under 10 and this
				// team's card difference must also hold.
				if( oppositeCreditsLeft + oppositeHumanoidsLeft < 10 )
				{
					if( team == 1 )
					{
						if( activeOpposite - activeAlly >= 1 || passiveOpposite - passiveAlly >= 2 )
						{
							return true;
						}	
					}
					else
					{
						if( activeAlly - activeOpposite >= 1 || passiveAlly - passiveOpposite >= 2 )
						{
							return true;
						}	
					}
					
				}
			}
			
			return false;
		}

		private void RememberEarnedRewards( List<EarnedRewards> earnedRewardsList, int priority, AchievementsSettings.AchievementType achievementType )
		{
			// Only records the candidate; the achievement itself is looked up later in
			// AddAchievements.
			earnedRewardsList.Add( new EarnedRewards(){priority = priority, achievementType = achievementType} );
		}
		
		private int AddAchievements( List<EarnedRewards> earnedReardsList, List<Achivments.AchievementsSettings.Achievement> achievementList )
		{
			if( earnedReardsList.Count == 0 )
			{
				return 0;
			}

			int result = 0;
			// Sorts in place by descending priority through EarnedRewards.CompareTo, and the loop
			// keeps the first two. For example, priorities 30, 50 and 25 keep 50 and 30 and return
			// 80. The order among equal priorities is not guaranteed.
			earnedReardsList.Sort();

			for( int i = 0; i < earnedReardsList.Count; i++ )
			{
				if(i < 2)
				{
					result += earnedReardsList[i].priority;
					achievementList.Add( ObjectReferences.achievementsSettings.GetAchivment( earnedReardsList[i].achievementType ) );
				}
				else 
				{
				break;
				}
			}
			
			return result;
		}

		/// <summary>
		/// A reward candidate: its priority both ranks it and counts toward the team total.
		/// </summary>
		private class EarnedRewards : IComparable<EarnedRewards>
		{
			internal int priority;
			internal AchievementsSettings.AchievementType achievementType;

			public EarnedRewards()
			{
			}
			
			public int CompareTo( EarnedRewards other )
			{
				// Sorts in descending priority, so the highest values come first.
				return other.priority.CompareTo(priority);
			}
		}
    }
}
