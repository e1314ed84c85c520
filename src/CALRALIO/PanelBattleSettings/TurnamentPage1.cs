/*
 * Unlocks avatar sets 6 and 7 and converts the number-of-players setting between its stored string
 * and a progressbar level. The values "3" to "7" map to levels 0 to 4. Each unlock hides the
 * matching icon, raises the progressbar's closed level by one and is recorded, so IfAllOpened can
 * check whether both have been unlocked. When the progressbar reports that its closed part was
 * reached, an attention message is shown and OnClosedClicked is raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO;
using CALRALIO.Core;
using static CALRALIO.Settings.OpenableSettings;
using CALRALIO.MainScene;

namespace CALRALIO.PanelBattleSettings
{
    public class TurnamentPage1 : MonoBehaviour
    {
		public Action OnClosedClicked = null;

		[SerializeField] private AttentionController attentionNeedOpenMoreSets = null;
		[SerializeField] private GameObject attentionChangesEffect = null;
		[SerializeField] private Progressbar progressbarNumberOfPlayers = null;

		[SerializeField] private Image avatar6Icon = null;
		[SerializeField] private Image avatar7Icon = null;

		/// <summary>
		/// Sets recorded by OpenTournamentSettings. A repeated call adds a duplicate, which
		/// IfAllOpened tolerates because it only tests membership.
		/// </summary>
		private List<TournamentSettings> OpenTournamentSettingsList = new List<TournamentSettings>();



		private void Awake()
		{
			progressbarNumberOfPlayers.OnClosedReached += ListenerProgressbarNumberOfPlayersClosedReached;
		}


		public void OpenTournamentSettings(TournamentSettings tournamentSettings)
		{
			switch (tournamentSettings)
			{
				case TournamentSettings.AvatarSet6:
					avatar6Icon.gameObject.SetActive(false);
					progressbarNumberOfPlayers.IncreaseClosedLevel(1);
					OpenTournamentSettingsList.Add(TournamentSettings.AvatarSet6);
					break;
				case TournamentSettings.AvatarSet7:
					avatar7Icon.gameObject.SetActive(false);
					progressbarNumberOfPlayers.IncreaseClosedLevel(1);
					OpenTournamentSettingsList.Add(TournamentSettings.AvatarSet7);

					// Once set 7 is unlocked, the set 6 icon takes set 7's position.
					avatar6Icon.GetComponent<RectTransform>().anchoredPosition = avatar7Icon.GetComponent<RectTransform>().anchoredPosition;
					break;
			}
		}

		public void SetTournamentSettings(TournamentSettings tournamentSettings)
		{
			// The value is read for every setting, but only NumberOfPlayers is applied.
			string value = ObjectReferences.openableSettings.GetTournamentSettingValue(tournamentSettings);

			switch (tournamentSettings)
			{
				case TournamentSettings.NumberOfPlayers:
					{
						int result = 0;

						// int.Parse throws on text that is not a number. Numbers outside 3 to 7
						// fall through and leave level 0. Example: "5" gives level 2.
						switch (int.Parse( value) )
						{
							case 3:
								result = 0;
								break;
							case 4:
								result = 1;
								break;
							case 5:
								result = 2;
								break;
							case 6:
								result = 3;
								break;
							case 7:
								result = 4;
								break;
						}

						progressbarNumberOfPlayers.SetSelectedLevel(result);

						break;
					}
			}
		}

		public string GetTournamentSettings(TournamentSettings tournamentSettings)
		{
			string result = string.Empty;

			switch (tournamentSettings)
			{
				case TournamentSettings.NumberOfPlayers:
					{
						// This is the inverse of SetTournamentSettings: level 3 gives "6". A level
						// outside 0 to 4, or any other setting, returns an empty string.
						int selectedLevel = progressbarNumberOfPlayers.GetSelectedLevel();

						switch (selectedLevel)
						{
							case 0:
								result = "3";
								break;
							case 1:
								result = "4";
								break;
							case 2:
								result = "5";
								break;
							case 3:
								result = "6";
								break;
							case 4:
								result = "7";
								break;
						}

						break;
					}
			}

			return result;
		}

		public bool IfAllOpened()
		{
			return OpenTournamentSettingsList.Contains(TournamentSettings.AvatarSet6) && OpenTournamentSettingsList.Contains(TournamentSettings.AvatarSet7);
		}



		#region Listeners

		private void ListenerProgressbarNumberOfPlayersClosedReached(Progressbar script)
		{
			attentionNeedOpenMoreSets.Show();

			if (OnClosedClicked != null)
			{
				OnClosedClicked();
			}
		}

		#endregion
	}
}
