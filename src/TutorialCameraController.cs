/*
 * Gives cached access to this object's transform, GameObject and attached CameraScreenFader, with
 * each looked up on first use.
 */
using UnityEngine;
using CALRALIO.Core;

public class TutorialCameraController : MonoBehaviour {
  private Transform hashTransform;
  private GameObject hashGameObject;
  private CameraScreenFader hashCameraScreenFader;


  public Transform GetTransform() {
    return this.hashTransform ?? (this.hashTransform = base.transform);
  }

  public GameObject GetGameObject() {
    return this.hashGameObject ?? (this.hashGameObject = base.gameObject);
  }

  public Vector3 GetPosition() {
    return this.GetTransform().position;
  }

  /// <summary>
  /// The ?? cache repeats the GetComponent lookup while the result is still null.
  /// </summary>
  public CameraScreenFader GetCameraScreenFader() {
    return this.hashCameraScreenFader ?? (this.hashCameraScreenFader = base.GetComponent<CameraScreenFader>());
  }
}
