/*
 * Keeps the inspector-filled catalog of achievement definitions and stores, per set id, a list of
 * earned achievements as JSON in prefs; -1 is the main player. Saving reads the stored list first
 * and writes it back with the new entries appended. Loading turns each stored type back into its
 * catalog entry with its battle id. The loaded list feeds both the has-achievement checks and the
 * summed, capped stat bonuses.
 */
using System.Linq;
using System.Collections.Generic;

using CALRALIO.Core;

using UnityEngine;

namespace CALRALIO.Achivments
{

	public class AchievementsSettings : MonoBehaviour
	{
		public Transform nguiAchievementPrefab;
		public RectTransform uiAchievementsView;

		public RectTransform uiAchievement;
		public RectTransform tournamentMedalPrefab;

		/// <summary>
		/// Catalog searched by GetAchivment; loaded achievements are copies of these entries with
		/// only the battle id changed.
		/// </summary>
		public Achievement[] achievements;

		[System.Serializable]
		public struct Achievement
		{
			public string spriteName;
			public AchievementType achievementType;
			public Sprite sprite;
			[Multiline]
			public string description;
			private int battleId;
			public int GetBattleSid()
			{
				return battleId;
			}
			/// <summary>
			/// Achievement is a struct, so this changes the variable it is called on and returns a
			/// copy; called on a list element or a returned value it only changes a temporary.
			/// </summary>
			public Achievement SetBattleSid(int value)
			{
				battleId = value;
				return this;
			}
		}

		/// <summary>
		/// Bonuses granted by achievements; GetAchievementStatsForSet sums these and caps the
		/// totals.
		/// </summary>
		public class AchievementStats
		{
			public int health;
			public float shield;
			public float strength;
		}

		public enum AchievementType
		{
			O_Medal1,
			O_Medal2,
			O_Medal3,
			O_Medal4,
			P_ButtleParticipateLvl1,
			P_ButtleParticipateLvl2,
			P_ButtleWinLvl1,
			P_ButtleWinLvl2,
			P_TurnamentParticipateLvl1,
			P_TurnamentParticipateLvl2,
			P_TurnamentWin,
			S_ButtleSettings,
			S_NoAds,
			S_NoWiFi,
			S_PillowForMedals,
			S_TurnamentSettings,
			T_Assasin,
			T_ButtleWinIncredible,
			T_Damager,
			T_Duel,
			T_FirstBlood,
			T_Healer,
			S_Infinity,
			T_Killer,
			T_Savier,
			T_Strategy,
		}

		public void Awake()
		{
			ObjectReferences.achievementsSettings = this;
		}

		public void SaveAchivmentsForMainPlayer(List<Achievement> achievements)
		{
			SaveAchivments(achievements, -1);
		}

		/// <summary>
		/// Appends rather than replaces: stored entries are written first, then the given ones,
		/// with no duplicate check, so a set holding 2 achievements saved with 1 more ends up with
		/// 3.
		/// </summary>
		public void SaveAchivments(List<Achievement> achievements, int setId)
		{
			JSONObject root = new JSONObject(JSONObject.Type.OBJECT);


			JSONObject jAchiivmnts = new JSONObject(JSONObject.Type.ARRAY);
			List<Achievement> oAchievements = ExecuteAchivments(setId);

			foreach (Achievement oAchievement in oAchievements) {
				JSONObject jAchiivmnt = new JSONObject(JSONObject.Type.OBJECT);
				// The type is stored as its enum integer, so reordering or inserting
				// AchievementType members changes what saved data means.
				jAchiivmnt.AddField("type", (int)oAchievement.achievementType);
				jAchiivmnt.AddField("bSid", oAchievement.GetBattleSid());
				jAchiivmnts.Add(jAchiivmnt);
			}		

			foreach (Achievement achievement in achievements)
			{
				JSONObject jAchiivmnt = new JSONObject(JSONObject.Type.OBJECT);
				jAchiivmnt.AddField("type", (int)achievement.achievementType);
				jAchiivmnt.AddField("bSid", achievement.GetBattleSid());
				jAchiivmnts.Add(jAchiivmnt);
			}

			root.AddField("achievements", jAchiivmnts);

			// The key combines the ACHIEVEMENT class type with "set" plus the id, e.g. "set-1" for
			// the main player; the load, check and reset methods build the same key.
			PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set" + setId), root.Print(false));
		}

		public void ExecuteAchivmentsForMainPlayer()
		{
			ExecuteAchivments(-1);
		}

		public List<Achievement> ExecuteAchivments(int setId)
		{
			List<Achievement> achievements = new List<Achievement>();

			string achievementData = PrefsObject.GetInstance().GetPref<string>(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set" + setId));
			// Nothing stored for this set yields an empty list.
			if (achievementData == null)
			{
				return achievements;
			}
			JSONObject jAchievementList = new JSONObject(achievementData);

			if (jAchievementList.HasField("achievements"))
			{
				List<JSONObject> jAchivments = jAchievementList.GetField("achievements").list;

				foreach (JSONObject jAchivment in jAchivments)
				{
					JSONObject jAchivmentJson = new JSONObject(jAchivment.Print(false));

					// A type missing from the catalog gives the default struct, whose type value 0
					// is O_Medal1 and whose sprite and description are null.
					Achievement achivment = GetAchivment((AchievementType)(int)jAchivmentJson.GetField("type").n);
					achivment.SetBattleSid((int)jAchivmentJson.GetField("bSid").n);
					achievements.Add(achivment);
				}
			}

			return achievements;
		}
	
		/// <summary>
		/// Checks only that the key exists, not that the stored list has any entries.
		/// </summary>
		public bool IfHasAchivments(int setId)
		{
			return PrefsObject.GetInstance().IfHas(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set" + setId));
		}
		
		public bool IfMainPlayerHasAchivment(AchievementType achievementType)
		{
			return IfHasAchivment(-1, achievementType);
		}
		
		public bool IfHasAchivment(int setId, AchievementType achievementType)
		{
			List<Achievement> achievements = ObjectReferences.achievementsSettings.ExecuteAchivments(setId);
			return achievements.Any(a => a.achievementType == achievementType);
		}

		public void ResetAchivments(int setId)
		{
			PrefsObject.GetInstance().Delete(PrefsKeys.GetKey(PrefsKeys.ClassType.ACHIEVEMENT, "set" + setId));
		}

		public Transform GetNguiAchievementPrefab()
		{
			return nguiAchievementPrefab;
		}

		public Achievement GetAchivment(AchievementType achievementType)
		{
			return achievements.FirstOrDefault(achievement => achievement.achievementType == achievementType);
		}

		public AchievementStats GetAchievementStatsForSet(int setId)
		{
			AchievementStats achievementStats = new AchievementStats();

			List<Achievement> achievements = ExecuteAchivments(setId);
			foreach (Achievement achievement in achievements)
			{
				AchievementStats temp = GetAchievementStats(achievement.achievementType);
				achievementStats.health += temp.health;
				achievementStats.shield += temp.shield;
				achievementStats.strength += temp.strength;
			}

			// Caps are health 80, shield 0.1 and strength 0.5, e.g. six T_ButtleWinIncredible sum
			// to health 18, shield 0.12 and strength 0.6, which become 18, 0.1 and 0.5.
			if (achievementStats.health > 80)
			{
				achievementStats.health = 80;
			}
			if (achievementStats.shield > 0.1f)
			{
				achievementStats.shield = 0.1f;
			}
			if (achievementStats.strength > 0.5f)
			{
				achievementStats.strength = 0.5f;
			}
			return achievementStats;
		}

		/// <summary>
		/// Each type maps to a fixed bonus; the medals and every type not listed give all zeros.
		/// </summary>
		public AchievementStats GetAchievementStats(AchievementType achievementType)
		{
			switch (achievementType)
			{
				case AchievementType.P_ButtleParticipateLvl1:
				return new AchievementStats() { health = 2 };
				
				case AchievementType.P_ButtleParticipateLvl2:
				return new AchievementStats() { health = 1 };
				
				case AchievementType.P_ButtleWinLvl1:
				return new AchievementStats() { health = 4 };
				
				case AchievementType.P_ButtleWinLvl2:
				return new AchievementStats() { health = 2 };
				
				case AchievementType.T_ButtleWinIncredible:
				return new AchievementStats() { health = 3, shield = 0.02f, strength = 0.1f };
				
				case AchievementType.T_Healer:
				return new AchievementStats() { health = 3 };
				
				case AchievementType.T_Savier:
				return new AchievementStats() { health = 5, shield = 0.02f };
				
				case AchievementType.T_Damager:
				return new AchievementStats() { strength = 0.05f };
				
				case AchievementType.T_Killer:
				return new AchievementStats() { health = 3, strength = 0.05f };
				
				case AchievementType.T_Assasin:
				return new AchievementStats() { shield = 0.02f, strength = 0.1f };
				
				case AchievementType.T_Strategy:
				return new AchievementStats() { health = 5, strength = 0.1f };

				case AchievementType.O_Medal1:
				case AchievementType.O_Medal2:
				case AchievementType.O_Medal3:
				case AchievementType.O_Medal4:
				default:
				return new AchievementStats();
			}
		}
	}
}
