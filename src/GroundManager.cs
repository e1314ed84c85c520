/*
 * Once a second, during physics steps, checks the camera position against each ground tile's
 * rectangle expanded by 35 units. Tiles in range are activated and the rest are deactivated, and
 * each call is made only when the tile's state would change. The tiles are collected once in Awake
 * from groundContainer's children.
 */
using CALRALIO.Core;
using UnityEngine;

public class GroundManager : MonoBehaviour
{
  public Transform groundContainer;

  private CALRALIO_Timer checkGroundTimer;
  private GroundController[] groundControllers;

  private void Awake()
  {
    ObjectReferences.groundManager = this;

    checkGroundTimer = new CALRALIO_Timer();

    // Without the includeInactive argument, GetComponentsInChildren skips inactive objects, so
    // tiles already inactive at Awake are never tracked.
    groundControllers = groundContainer.gameObject.GetComponentsInChildren<GroundController>();
  }

  private void Start()
  {
  }

  private void FixedUpdate()
  {
    if (checkGroundTimer.IfReady())
    {
      checkGroundTimer.Wait(1);

      Vector3 cameraPosition = ObjectReferences.cameraController.GetPosition();

      foreach (GroundController groundController in groundControllers)
      {
        if (IfInZone(cameraPosition, groundController, 35))
        {
          if (!groundController.IfActive())
          {
            groundController.Activate();
          }
        }
        else
        {
          if (groundController.IfActive())
          {
            groundController.Deactivate();
          }
        }
      }
    }
  }

  /// <summary>
  /// The tile's start and end points have their y compared against the world z. Example: start
  /// (0,0), end (10,10) and expander 35 accept x and z from -35 to 45, edges included.
  /// </summary>
  public bool IfInZone(Vector3 position, GroundController groundController, float extraExpander)
  {
    float RX = position.x;
    float RZ = position.z;
    float QX = groundController.GetStartPoint().x - extraExpander;
    float SX = groundController.GetEndPoint().x + extraExpander;
    float QZ = groundController.GetStartPoint().y - extraExpander;
    float SZ = groundController.GetEndPoint().y + extraExpander;

    return (RX >= QX && RX <= SX && RZ >= QZ && RZ <= SZ);
  }
}
