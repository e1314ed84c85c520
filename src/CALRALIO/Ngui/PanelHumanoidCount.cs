/*
 * Creates per-team count widgets and stores the two team colors. Team 1 gets the
 * Team1CountStartPosition point from the center anchor, and any other team value gets the team 2
 * point and color. GetColor returns whatever SetColors last stored.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
    public class PanelHumanoidCount : Panel
    {
        private Color team1;
        private Color team2;

        protected override void InitializeInherit()
        {

        }

        public TeamCountController CreateTeamCountController(int team)
        {
            string positionID = team == 1 ? "Team1CountStartPosition" : "Team2CountStartPosition";
            Transform transformCountController = CALRALIO_Helper.Instantiate(ObjectReferences.commonSettings.GetTeamCountController(), GetTransform(), ObjectReferences.centerAnchor.GetPanelPositionsHolder().GetPosition(positionID), false);

            return transformCountController.GetComponent<TeamCountController>();
        }

        public void SetColors(Color team1, Color team2)
        {
            this.team1 = team1;
            this.team2 = team2;
        }

        public Color GetColor(int team)
        {
            return team == 1 ? team1 : team2;
        }
    }
}
