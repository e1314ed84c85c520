/*
 * Hooks a bot into the humanoid jump cycle: on ACTIVATING_JUMPING it takes a pooled circle ground
 * signal and plays it at the bot's position, and on JUMPING_FINISH_ACTIVATE it resets the
 * controller's rotate task.
 */
using UnityEngine;
using CALRALIO.Ground.Signals;
using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Bot;

//механизм прыжка:

public class BotJumpMode : HumanoidJumpMode {

	//public
	
	public BotJumpMode() {
		jumpModeLayer = 0;
		// The circle is raised by this Y offset, so at zero it sits at the controller's own
		// height.
		signalModifyPossitionY = 0.0f;
	}
	
	protected override void UpdateInherit () {
				
	}
	
	protected override void JumpingStateChangedInherit( JumpState jumpState ) {
		
		switch (jumpState) {
			//1
		case JumpState.ACTIVATING_JUMPING:
			
			//сигнал визуального прыжка
			GroundSignalsAnimationSimpleCircle groundSignalsDefaultCircle = ObjectReferences.groundSignalsManager.GetAnimationPoolContainer<GroundSignalsAnimationSimpleCircle>().GetObject();
			
			groundSignalsDefaultCircle.Activete(GetHumanoidController().GetPosition().ModifyAddValues(0, signalModifyPossitionY, 0), 2, 2f);
			
			break;
			
			//3 готов
		case JumpState.JUMPING_FINISH_ACTIVATE:
			
			GetHumanoidController().ResetRotateTask();
			
			break;
		}
	}

	protected override void PauseInherit () {
		
	}

	protected override void ResumeInherit () {
		
	}
}
