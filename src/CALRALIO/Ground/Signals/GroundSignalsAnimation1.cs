/*
 * Starts a single line signal at the local origin that grows and shrinks while moving forward.
 * Every other hook is empty.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Ground.Signals {
  public class GroundSignalsAnimation1 : GroundSignalsAnimation {
     

    public GroundSignalsAnimation1() : base() {
    }


    protected override void UpdateInherit() {
      
    }

    /// <summary>
    /// The line starts flat with a y scale of 0.01, changes scale along z with a 0 angle, and
    /// activates with 0.5, the same value GroundSignalsDefaultRandom uses.
    /// </summary>
    protected override void ActiveteInherit(Vector3 position, float zoneWidth, float zoneLength) {
      GroundSignalController groundSignalController = this.GetGroundLineSignalController();
      groundSignalController
        .SetBehaviourType(GroundSignalController.BehaviourType.INCREASE_AND_REDUCE_WITH_FORWARD_MOVE)
        .SetScale(new Vector3(1f, 0.01f, 1f))
        .SetScaleChangeVector(new Vector3(0f, 0f, 1f), 0f)
        .Activate(new Vector3(0f, 0f, 0f), 0.5f);
    }

    protected override void DeactiveteInherit() { 
      
    }

    protected override void PauseInherit() {
      
    }

    protected override void ResumeInherit() {
      
    }

    protected override void ListenerActivateActionInherit(GroundSignalController groundSignalController) {
      
    }

    protected override void ListenerDeactivateActionInherit(GroundSignalController groundSignalController) {
      
    }

    protected override void ListenerReduceStartedActionInherit(GroundSignalController groundSignalController) {
      
    }
  }
}
