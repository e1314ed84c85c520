/*
 * Holds the inspector list of avatar sets and chooses among them. At Start, sets 6 and 7 are
 * disabled unless their tournament settings are opened. A random free and enabled set can be
 * picked and then marked busy, and ally and opposite sets are found through the ids held by
 * SceneLoaderObject. The chosen team ids for tournament and quick match are kept in prefs.
 */
using System.Linq;

using UnityEngine;

using CALRALIO.Types;
using CALRALIO.Core;

namespace CALRALIO.Settings
{
	public class AvatarsSettings : MonoBehaviour
	{
		[SerializeField]
		private Avatar[] avatars;

		private void Awake()
		{
			ObjectReferences.avatarsSettings = this;
		}

		/// <summary>
		/// Runs in Start, after the scene objects' Awake calls, so
		/// ObjectReferences.openableSettings is expected to be registered by then.
		/// </summary>
		private void Start()
		{
			foreach (Avatar avatar in avatars) {
				if (avatar.id == 6) {
					if (!ObjectReferences.openableSettings.IfOpenedTournamentSetting (OpenableSettings.TournamentSettings.AvatarSet6)) {
						avatar.Disable ();
					}
				} else if (avatar.id == 7) {
					if (!ObjectReferences.openableSettings.IfOpenedTournamentSetting (OpenableSettings.TournamentSettings.AvatarSet7)) {
						avatar.Disable ();
					}
				}
			}
		}

		public int GetSetsCount()
		{
			return avatars.Length;
		}

		public Avatar GetAvatarByIndex(int index)
		{
			// No range check; an index outside 0 to GetSetsCount() - 1 throws.
			return avatars[index];
		}

		public Avatar GetAvatarById(int id)
		{
			return FindAvatarById(id);
		}

		public Avatar GetAllyAvatar()
		{
			return FindAvatarById(SceneLoaderObject.GetInstance().allySet);
		}

		public Avatar GetOppositeAvatar()
		{
			return FindAvatarById(SceneLoaderObject.GetInstance().oppositeSet);
		}

		public int GetRandomSpecialSetId(int dependsOnSetId)
		{
			return GetRandomSetId();
		}

		public int GetRandomSetId()
		{
			// Starts at a random index and walks forward with wraparound until it is back at the
			// start, so each set is tried once, e.g. with 5 sets and start 3 the order is 3, 4, 0,
			// 1, 2; -1 is returned if all are busy or disabled.
			int randomIndex = Random.Range(0, avatars.Length);
			if (!avatars[randomIndex].IfBusy() && avatars[randomIndex].IfEnable())
			{
				return avatars[randomIndex].id;
			}
			int iterator = randomIndex;
			while (true)
			{
				++iterator;
				if (iterator == avatars.Length)
				{
					iterator = 0;
				}
				if (iterator == randomIndex)
				{
					break;
				}
				if (!avatars[iterator].IfBusy() && avatars[iterator].IfEnable())
				{
					return avatars[iterator].id;
				}
			}
			return -1;
		}

		public void MakeBusySet(int id)
		{
			Avatar avatar = FindAvatarById(id);
			// An unknown id is ignored.
			if (avatar != null)
			{
				avatar.MakeBusy();
			}
		}

		public bool IfHasSelectedSetId(bool forTurnament)
		{
			if (forTurnament)
			{
				return PrefsObject.GetInstance().IfHas(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "turnamentMyTeam"));
			}
			return PrefsObject.GetInstance().IfHas(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "quickMatchMyTeam"));
		}

		public void SaveMainTeamSetId(int id, bool forTurnament)
		{
			if (forTurnament)
			{
				PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "turnamentMyTeam"), id);
			}
			else
			{
				PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "quickMatchMyTeam"), id);
			}
		}

		public int GetMainTeamSetId(bool forTurnament)
		{
			if (forTurnament)
			{
				// -1 is returned when no team has been saved for that mode.
				return PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "turnamentMyTeam"), -1);
			}
			return PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.TEAM_SELECT, "quickMatchMyTeam"), -1);
		}

		private Avatar FindAvatarById(int id)
		{
			return avatars.FirstOrDefault(avatar => avatar.id == id);
		}

		[System.Serializable]
		public class Avatar
		{
			public string spriteName;
			public int id;
			public Color color;
			public Sprite forBattle;
			public Sprite forTurnamet;

			/// <summary>
			/// Neither flag is serialized, being private fields of a serializable class, so every
			/// set starts free and enabled.
			/// </summary>
			private bool isBusy = false;
			private bool enable = true;

			public void Enable()
			{
				enable = true;
			}

			public void Disable()
			{
				enable = false;
			}

			public bool IfEnable()
			{
				return enable;
			}

			public void MakeBusy()
			{
				isBusy = true;
			}

			public bool IfBusy()
			{
				return isBusy;
			}
		}
	}
}
