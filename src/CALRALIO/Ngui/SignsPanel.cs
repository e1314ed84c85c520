/*
 * Keeps sign counts for two teams. Each team has a current value and a total; AddValue raises
 * both, while ReduceValue lowers only the current value. Team 1 is shown in this panel only when
 * isTeam1Enable is set. Otherwise its label and sign are hidden and its value goes to the separate
 * team-1 panel reached through the bottom right anchor. Every call raises OnChangeSignsCountEvent,
 * even when the team number is neither 1 nor 2 and nothing changed.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
	public class SignsPanel : Panel {

		public delegate void SignsDelegate();
		public event SignsDelegate OnChangeSignsCountEvent;

		public UILabel team1CountLable, team2CountLable;
		public Transform team1Sign, team2Sign;

		private int team1Count, team2Count;
		/// <summary>
		/// Totals are reset in InitializeInherit. For example, AddValue(1, 5) followed by
		/// ReduceValue(1, 2) leaves a count of 3 and a total of 5.
		/// </summary>
		private int team1TotalCount, team2TotalCount;

		private bool isTeam1Enable;

		protected override void InitializeInherit ()
		{
			team2CountLable.text = team2Count.ToString ();

			team1TotalCount = 0;
			team2TotalCount = 0;

			if (isTeam1Enable) {
				team1CountLable.text = team1Count.ToString ();
			} else {
				team1CountLable.gameObject.SetActive (false);
				team1Sign.gameObject.SetActive (false);
			}
		    UpdateSignsPosition();
		}

		private void UpdateSignsPosition() {
		}

		public void SetColors(Color team1, Color team2)
		{
			team1CountLable.gradientTop = team1;
			team2CountLable.gradientTop = team2;
		}

		public void AddValue(int team, int count)
		{
			if (team == 1) {
				team1Count += count;
				team1TotalCount += count;

				if (isTeam1Enable) {
					team1CountLable.text = team1Count.ToString ();
				} else {
					CALRALIO.Core.ObjectReferences.bottomRightAnchor.GetPanelTeam1SingsCount ().SetValue (team1Count);
				}
			} else if (team == 2) {
				team2Count += count;
				team2TotalCount += count;
				team2CountLable.text = team2Count.ToString ();
			}

			if (OnChangeSignsCountEvent != null)
				OnChangeSignsCountEvent ();

			UpdateSignsPosition ();
		}

		public void ReduceValue(int team, int count)
		{
			if (team == 1) {
				team1Count -= count;
				if (isTeam1Enable) {
					team1CountLable.text = team1Count.ToString ();
				} else {
					CALRALIO.Core.ObjectReferences.bottomRightAnchor.GetPanelTeam1SingsCount ().SetValue (team1Count);
				}
			} else if (team == 2) {
				team2Count -= count;
				team2CountLable.text = team2Count.ToString ();
			}

			if (OnChangeSignsCountEvent != null)
				OnChangeSignsCountEvent ();

			UpdateSignsPosition();
		}

		/// <summary>
		/// Any team number other than 1 reads team 2's values.
		/// </summary>
		public int GetTotalSingsCount(int team)
		{
			return team == 1 ? team1TotalCount : team2TotalCount;
		}

		public int GetSingsCount(int team)
		{
			return team == 1 ? team1Count : team2Count;
		}
 	}
}
