/*
 * Runs a wandering chain of line signals inside the zone. Activation places one line at a random
 * point with a random angle. Each time a line starts shrinking, the next line starts from that
 * line's first point, turned by a random offset. If the line left the zone, the offset is chosen
 * to turn it back; if it went too far out, the next line restarts at the local origin.
 */
using UnityEngine;

namespace CALRALIO.Ground.Signals {
  public class GroundSignalsDefaultRandom : GroundSignalsAnimation {
    private readonly Vector3 defaultPosition = new Vector3(0f, 0f, 0f);


    public GroundSignalsDefaultRandom() : base() {
    }

    /// <summary>
    /// In a tournament scene, the model is moved to the "MainScene_Ground" layer and given unit
    /// scale before the usual setup.
    /// </summary>
    private void CreateGroundSignalController(Vector3 position, float angle) {
      GroundSignalController groundSignalController = this.GetGroundLineSignalController();
      if(SceneLoaderObject.GetInstance().IfTurnamentScene()) {
        groundSignalController.GetMainModelGameObject().layer = LayerMask.NameToLayer("MainScene_Ground");
        groundSignalController.GetMainModelGameObject().transform.localScale = new Vector3(1f, 1f, 1f);
      }
      
      groundSignalController
        .SetBehaviourType(GroundSignalController.BehaviourType.INCREASE_AND_REDUCE_WITH_FORWARD_MOVE)
        .SetScale(new Vector3(1f, 0.01f, 1f))
        .SetScaleChangeVector(new Vector3(0f, 0f, 1f), angle)
        .SetZoneRange(this.GetZoneWidth(), this.GetZoneLength())
        
        .Activate(position, 0.5f)
      ;
    }


    protected override void UpdateInherit() {
      
    }

    protected override void ActiveteInherit(Vector3 position, float zoneWidth, float zoneLength) {
      // The starting angle is one of these seven values, in degrees.
      int[] angles = new int[7]{ 0, 45, 90, 135, -45, -90, -135 };

      float xRange = this.GetZoneWidth() / 2f;
      float zRange = this.GetZoneLength() / 2f;

      // The float overload picks a point within half the zone on each axis; for a zone 10 wide, x
      // falls between -5 and 5.
      float x = (float) Random.Range(-xRange, xRange);
      float z = (float) Random.Range(-zRange, zRange);
      Vector3 newPosition = new Vector3(x, 0f, z);

      this.CreateGroundSignalController(newPosition, angles[ Random.Range(0, angles.Length) ]);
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

    /// <summary>
    /// Called when a line starts shrinking, and spawns its successor, which keeps the chain going.
    /// </summary>
    protected override void ListenerReduceStartedActionInherit(GroundSignalController groundSignalController) {
      int[] angles;
      // A line out on the left or bottom turns by a positive offset, and one out on the right or
      // top turns by a negative offset; a line still inside may turn by any of the seven offsets.
      if(groundSignalController.IfZoneRangeOut()) {
        switch(groundSignalController.GetZoneRangeOutSide()) {
          case GroundSignalController.ZoneRangeOutSide.LEFT:
            angles = new int[3] { 45, 90, 135 };
          break;
          case GroundSignalController.ZoneRangeOutSide.RIGHT:
            angles = new int[3] { -45, -90, -135 };
          break;
          case GroundSignalController.ZoneRangeOutSide.TOP:
            angles = new int[3] { -45, -90, -135 };
          break;
          case GroundSignalController.ZoneRangeOutSide.BOTTOM:
            angles = new int[3] { 45, 90, 135 };
          break;
          default:
            angles = new int[3] { 45, 90, 135 };
          break;
        }
      } else {
        angles = new int[7]{ 0, 45, 90, 135, -45, -90, -135 };
      }

      Vector3 newPosition;
      if(groundSignalController.IfZoneRangeOutTooFar()) {
        newPosition = this.defaultPosition;
      } else {
        newPosition = groundSignalController.GetFirstPoint();
      }

      // The new angle is relative to the old one; for example, 90 plus -45 gives 45.
      this.CreateGroundSignalController(newPosition, groundSignalController.GetAngle() + angles[ Random.Range(0, angles.Length) ]);
    }
  }
}
