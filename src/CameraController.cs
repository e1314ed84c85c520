/*
 * Follows a target transform from behind and above, smoothly matching its yaw. It adjusts the
 * height with a two-finger pinch clamped to 6–8 and raises OnCameraMoveAction after each follow
 * step. Outside the main scene, it relays shot-button clicks as OnShotButtonClickAction with the
 * panel's touch position, subject to pause and tutorial rules. Follow runs in LateUpdate only
 * while it is neither paused nor stopped.
 */
using UnityEngine;
using CALRALIO.Ngui;
using CALRALIO.Core;
using CALRALIO.Modules;

public class CameraController : MonoBehaviour {
  private Transform hashTransform;
  private Camera hashCamera;

  public delegate void ShotButtonClickAction(Vector2 screenPoint);
  public event ShotButtonClickAction OnShotButtonClickAction;

  public delegate void CameraMoveAction(Vector3 position);
  public event CameraMoveAction OnCameraMoveAction;

  public bool isMainScene = false;
  public bool isTutorialMode = false;

  private Transform target;
  private bool isTargetFollowPaused = false;
  private bool isTargetFollowStoped = false;

  private float followTargetSpeed;
  private float rotateToTargetSpeed;
  private float zoomSpeed = 0.2f;
  private float zoomMinDist = 6f;
  private float zoomMaxDist = 8f;

  /// <summary>
  /// Static, so the zoom height is shared by all instances and survives scene reloads.
  /// </summary>
  private static float offsetY = 8f;

	void Awake() {
    ObjectReferences.cameraController = this;
    this.isTargetFollowPaused = false;
    this.isTargetFollowStoped = false;
    // This resets any value set in the inspector, so tutorial mode must be enabled through
    // EnableTutorialMode.
    this.isTutorialMode = false;

    this.followTargetSpeed = 3f;
    this.rotateToTargetSpeed = 1f;

	}

  void Start() {
    if(!this.isMainScene) {
      // Subscription happens in Start, after every Awake has run, so other objects have had their
      // chance to fill ObjectReferences.
      ObjectReferences.bottomRightAnchor.GetCameraListenerPanel().OnShotButtonClickAction += this.ListenerShotButtonClickAction;
    }
  }

	void LateUpdate() {
    if(!this.isTargetFollowPaused && !this.isTargetFollowStoped) {
      this.TargetFollow();
    }
    this.ZoomCheckAndroid();
  }

  private void ZoomCheckUnity () {
    if (Input.GetAxis("Mouse ScrollWheel")<0) {
      offsetY += zoomSpeed;
      offsetY = Mathf.Clamp(offsetY, zoomMinDist, zoomMaxDist);
    } else if (Input.GetAxis("Mouse ScrollWheel")>0) { 
      offsetY -= zoomSpeed;
      offsetY = Mathf.Clamp(offsetY, zoomMinDist, zoomMaxDist);
    }
  }
  private void ZoomCheckAndroid() {
    if(Input.touchCount == 2) { 
      Touch touchZero = Input.GetTouch(0);
      Touch touchOne = Input.GetTouch(1);
      Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
      Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
      // The pinch change is the old finger distance minus the new one. Spreading the fingers from
      // 100 to 110 px gives -10, times 0.2 is -2, which lowers offsetY from 8 to 6 (zoom in).
      float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude; 
      float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

      float zoomVector = prevTouchDeltaMag - touchDeltaMag;
      // we down, we go up
      offsetY += zoomVector*zoomSpeed;
      offsetY = Mathf.Clamp(offsetY, zoomMinDist, zoomMaxDist);
    }
  }

  public float GetOffsetY() {
    return offsetY;
  }

  private void TargetFollow() {
    if(this.GetTarget() != null) {
      // Vector3.Angle is unsigned, so the turn side supplies the sign that turns it into a yaw
      // angle.
      float angleY = Vector3.Angle(this.GetTarget().forward, new Vector3(0, 0, 1));
      float turnSide = CALRALIO_Helper.GetTurnSideBetweenVectors(this.GetTarget().forward, new Vector3(0, 0, 1), Vector3.up);
      angleY *= -turnSide;

      // Only the yaw is replaced; the pitch and roll of the current rotation are kept, and the
      // lerp eases toward the target at deltaTime times 1 each frame.
      this.GetTransform().rotation = Quaternion.Lerp(
        this.GetTransform().rotation, 
        Quaternion.Euler(this.GetTransform().rotation.eulerAngles.ModifyReplaceValues(null, angleY, null)),
        Time.deltaTime * this.rotateToTargetSpeed
      );

      Vector3 cameraTargetForward = (-this.GetTransform().forward);

      // The goal point is 4 units back along the camera's horizontal backward direction, and
      // offsetY times its vertical component; the position approaches it at deltaTime times 3 per
      // frame.
      this.GetTransform().position = Vector3.Lerp(
        this.GetPosition(), 
        (this.GetTarget().position).ModifyAddValues(cameraTargetForward.x*4f, cameraTargetForward.y*offsetY, cameraTargetForward.z*4f), 
        Time.deltaTime * followTargetSpeed
      );

      if(this.OnCameraMoveAction != null) { this.OnCameraMoveAction.Invoke(this.GetPosition()); }
    }
  }

  /// <summary>
  /// Jumps straight to the follow position with a fixed height factor of 8 instead of offsetY. It
  /// needs a non-null target.
  /// </summary>
  public void WrapToTarget() {
    this.GetTransform().rotation = this.GetTransform().rotation;
    Vector3 cameraTargetForward = (-this.GetTransform().forward);

    this.GetTransform().position =
      (this.GetTarget().position).ModifyAddValues(cameraTargetForward.x*4f, cameraTargetForward.y*8f, cameraTargetForward.z*4f);
  }

  /// <summary>
  /// The stop and pause flags are independent; following resumes only when both are cleared.
  /// </summary>
  public void StopTargetFollow() {
    this.isTargetFollowStoped = true;
  }

  public void StartTargetFollow() {
    this.isTargetFollowStoped = false;
  }

  public void PauseTargetFollow() {
    this.isTargetFollowPaused = true;
  }

  public void ResumeTargetFollow() {
    this.isTargetFollowPaused = false;
  }

  private void ListenerShotButtonClickAction() {
    // While the battle is paused and this camera is not in tutorial mode, a click passes only if
    // the game module is in tutorial mode with a heal shot.
    if( GameModule.IfBattleGamePaused() && !this.IfTutorialMode() ) {
      if(!ObjectReferences.gameModule.IfTutorialMode() || !ObjectReferences.gameModule.IfTutorialHealShot()) {
        return;
      }
    }

    Vector2 worldPoint = ObjectReferences.bottomRightAnchor.GetCameraListenerPanel().GetTouchPosition(true);
    if(this.OnShotButtonClickAction != null) { this.OnShotButtonClickAction.Invoke(worldPoint); }
  }

  public void EnableTutorialMode() {
    this.isTutorialMode = true;
  }

  public void DisableTutorialMode() {
    this.isTutorialMode = false;
  }

  public bool IfTutorialMode() {
    return this.isTutorialMode;
  }

  public Transform GetTransform() {
    return this.hashTransform ?? (this.hashTransform = base.transform);
  }

  public Camera GetCamera() {
    return this.hashCamera ?? (this.hashCamera = base.GetComponent<Camera>());
  }

  public CameraController SetTarget(Transform value) { this.target = value; return this; }
  public Transform GetTarget() { return this.target; }
  public Vector3 GetPosition() { return this.GetTransform().position; }
}
