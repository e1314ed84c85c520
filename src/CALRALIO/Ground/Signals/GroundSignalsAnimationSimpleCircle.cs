/*
 * Grows a single circle signal from a tiny size up to 4.1 and fades it out once it is large
 * enough. When the circle deactivates, the whole animation deactivates with it. A 0.05 s timer
 * paces the fade and follows pause and resume.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ground.Signals {
  public class GroundSignalsAnimationSimpleCircle : GroundSignalsAnimation {
    private GroundSignalController groundSignalController;
    private CALRALIO_Timer updateColor;


    public GroundSignalsAnimationSimpleCircle() : base() {
    }
    
    /// <summary>
    /// The circle is reset to opaque white because pooled controllers keep their previous colour.
    /// The deactivate listener added here is removed again in ListenerDeactivateAction, so repeated
    /// activations do not stack handlers.
    /// </summary>
    protected override void ActiveteInherit(Vector3 position, float zoneWidth, float zoneLength) {
        this.groundSignalController = this.GetGroundCircleSignalController();
        this.groundSignalController.GetSpriteRenderer().color = new Color(1f, 1f, 1f, 1f);
        this.groundSignalController.OnDeactivateAction += this.ListenerDeactivateAction;
        this.updateColor = new CALRALIO_Timer().Wait(0.05f);

        this.groundSignalController
          .SetBehaviourType(GroundSignalController.BehaviourType.INCREASE)
          .SetScale(new Vector3(0.01f, 0.01f, 1f))
          .SetScaleChangeVector(new Vector3(1f, 0f, 1f), 0f)
          .SetIncreaseUpTo(4.1f)
          .Activate(new Vector3(0f, 0f, 0f), 2f);
    }

    /// <summary>
    /// Every 0.05 s, once the x scale passes 0.65, the alpha drops by 0.1; going from 1 to 0 takes
    /// 10 ticks, about 0.5 s.
    /// </summary>
    protected override void UpdateInherit() {
      if(!this.updateColor.IfReady()) return;
      this.updateColor.Wait(0.05f);

      if(this.groundSignalController.GetTransform().localScale.x > 0.65f) {
        float newAlpha = this.groundSignalController.GetSpriteRenderer().color.a - 0.1f;
        this.groundSignalController.GetSpriteRenderer().color = new Color(1f, 1f, 1f, newAlpha);
      }
    }

    /// <summary>
    /// The handler unsubscribes before calling Deactivete, so the pooled controller no longer
    /// points back at this animation when it is reused.
    /// </summary>
    private void ListenerDeactivateAction(GroundSignalController lineController) {
      this.groundSignalController.OnDeactivateAction -= this.ListenerDeactivateAction;
      this.Deactivete();
    }


    protected override void DeactiveteInherit() { 
      
    }

    protected override void PauseInherit() {
      // The null checks cover Pause or Resume being called before the first activation creates the
      // timer.
      if(this.updateColor != null) { this.updateColor.Pause(); }
    }

    protected override void ResumeInherit() {
      if(this.updateColor != null) { this.updateColor.Resume(); }
    }

    protected override void ListenerActivateActionInherit(GroundSignalController groundSignalController) {
      
    }

    protected override void ListenerDeactivateActionInherit(GroundSignalController groundSignalController) {
      
    }

    protected override void ListenerReduceStartedActionInherit(GroundSignalController groundSignalController) {
      
    }
  }
}
