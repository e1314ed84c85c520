/*
 * Shows team 1's count in a label, with a sign placed to its left at a distance based on the text
 * length. PointsAlarm makes the label flash red and white, driven by a timer checked in
 * FixedUpdate.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ngui
{
	public class PanelTeam1SingsCount : Panel {
	
		public UILabel team1CountLable;
		public Transform team1Sign;

		private bool isPointsAlarm;
		private CALRALIO_Timer pointsAlarmTimer;
		int pointsAlarmCount;

		protected override void InitializeInherit ()
		{
			team1CountLable.text = 0.ToString ();
			UpdateSignsPosition ();
		}

		private void FixedUpdate()
		{
			// Every 0.2 s the colour toggles and the counter goes up by one. The alarm ends on the
			// first switch back to white at count 6 or more, which is three red-white cycles.
			if (isPointsAlarm) {
				if (pointsAlarmTimer.IfReady ()) {
					pointsAlarmTimer.Wait (0.2f);
					pointsAlarmCount++;
					if (team1CountLable.color != new Color (1, 0, 0)) {
						team1CountLable.color = new Color (1, 0, 0);
					} else {
						team1CountLable.color = new Color (1, 1, 1);
						if (pointsAlarmCount >= 6) 
							isPointsAlarm = false;
					}
				}
			}
		}

		public void SetColor(Color value)
		{
			team1CountLable.gradientTop = value;
		}
		
		private void UpdateSignsPosition ()
		{
			// Each character moves the sign 13 further left. For example, "42" puts it at x = -20
			// - 26 = -46.
			team1Sign.localPosition = new Vector3 (-20 - (team1CountLable.text.Length * 13), 0f, 0f);
		}
		
		public void SetValue (int count)
		{
			team1CountLable.text = count.ToString ();
			UpdateSignsPosition ();
		}

		/// <summary>
		/// Restarts the alarm from zero with a fresh timer, even if one is already running.
		/// </summary>
		public void PointsAlarm()
		{
			isPointsAlarm = true;
			pointsAlarmCount = 0;
			pointsAlarmTimer = new CALRALIO_Timer ();
		}
	}
}
