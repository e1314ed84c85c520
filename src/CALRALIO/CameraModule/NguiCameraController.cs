/*
 * Registers itself in ObjectReferences on Awake and exposes its Camera and two inspector-assigned
 * screen faders. The camera reference is null until Awake has run.
 */
using UnityEngine;

namespace CALRALIO.CameraModule {
  public class NguiCameraController : MonoBehaviour {

    private new Camera camera;

    [SerializeField]
    private CameraScreenFader cameraScreenFaderLevel1;

    [SerializeField]
    private CameraScreenFader cameraScreenFaderLevel2;


    /// <summary>
    /// Other code that reads ObjectReferences.nguiCameraController gets this instance only after
    /// this Awake runs.
    /// </summary>
    void Awake() {
      CALRALIO.Core.ObjectReferences.nguiCameraController = this;
      this.camera = this.gameObject.GetComponent<Camera>();
    }

    public Camera GetCamera() {
      return this.camera;
    }

    public CameraScreenFader GetCameraScreenFaderLevel1() {
      return this.cameraScreenFaderLevel1;
    }

    public CameraScreenFader GetCameraScreenFaderLevel2() {
      return this.cameraScreenFaderLevel2;
    }
  }
}
