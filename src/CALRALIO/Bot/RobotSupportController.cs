using UnityEngine;

namespace CALRALIO.Bot {
	/// <summary>
	/// The support robot: a bot whose main model can be posed directly (team selection).
	/// </summary>
	public class RobotSupportController : BotController {

		public Transform GetMainModel () {
			return mainModel;
		}
	}
}
