/*
 * Draws and animates the link between two MoveToPointController points. RotationActivate measures
 * the two points' local positions and stretches, offsets and turns the bridge to span them, either
 * at once or through the ROTATE animation. Update runs two independent channels: task fades the
 * MainModel image colour for ActivateClicks and DeactivateClicks, and task2 drives the rotation,
 * so both can play together. Each channel advances its counter at twice real time and, because the
 * Lerp functions clamp, reaches its target and ends after about half a second.
 */
namespace CALRALIO.MainScene
{
    using CALRALIO.Core;
    using UnityEngine.UI;
    using UnityEngine;

	public class MoveToPointBridgeController : MonoBehaviour
	{
        private Transform hashTransform;
        private GameObject hashGameObject;
        private Image hashMainModelImage;
        private RectTransform hashBridgeRectTransform;
        private RectTransform hashMainModelRectTransform;

        /// <summary>
        /// Only toggled and read here; no behaviour in this class depends on it.
        /// </summary>
        public bool bridgeActive = true;

        /// <summary>
        /// RotationActivate reads both ends, so both must be assigned, through
        /// AddMoveToPointController or otherwise, before it is called.
        /// </summary>
        public MoveToPointController basePoint;
        public MoveToPointController secondPoint;

        /// <summary>
        /// task handles colour fades and task2 handles rotation, keeping the two animations
        /// independent.
        /// </summary>
        private Task task = Task.NONE;
        private Task task2 = Task.NONE;

        private ColorChangeTask colorChangeTask;
        private RotationChangeTask rotationChangeTask;

        /// <summary>
        /// Start and target colours of a fade plus its progress, counted from 0 upward.
        /// </summary>
        struct ColorChangeTask
        {
            internal Color startColor;
            internal Color finalColor;
            internal float passTimeCounter;
        }

        /// <summary>
        /// Start and target values for the main model height, the Bridge child's Y offset and the
        /// local rotation, all interpolated together by one counter.
        /// </summary>
        struct RotationChangeTask
        {
            internal float startScaleY;
            internal float finalScaleY;
            internal float startPositionY;
            internal float finalPositionY;
            internal Quaternion startRotation;
            internal Quaternion finalRotation;
            internal float passTimeCounter;
        }

        enum Task
        {
            NONE,
            ACTIVATE_GLOW,
            DEACTIVATE_GLOW,
            ROTATE,
        }

        // Update is called once per frame
        void Update() {

            if (this.task == Task.ACTIVATE_GLOW || this.task == Task.DEACTIVATE_GLOW) {
                // With the counter doubled, t reaches 1 after 0.5 s; Color.Lerp clamps t, so the
                // colour then equals the target exactly and the equality check ends the fade.
                this.colorChangeTask.passTimeCounter += Time.deltaTime * 2f;
                this.GetMainModelImage().color = Color.Lerp(this.colorChangeTask.startColor, this.colorChangeTask.finalColor, this.colorChangeTask.passTimeCounter);
                if (this.GetMainModelImage().color == this.colorChangeTask.finalColor) {
                    this.task = Task.NONE;
                }
            }

            if (this.task2 == Task.ROTATE) {
                this.rotationChangeTask.passTimeCounter += Time.deltaTime * 2f;
                this.GetMainModelRectTransform().sizeDelta = new Vector2(this.GetMainModelRectTransform().sizeDelta.x, Mathf.Lerp(this.rotationChangeTask.startScaleY, this.rotationChangeTask.finalScaleY, this.rotationChangeTask.passTimeCounter));
                this.GetBridgeRectTransform().anchoredPosition = new Vector2(this.GetBridgeRectTransform().anchoredPosition.x, Mathf.Lerp(this.rotationChangeTask.startPositionY, this.rotationChangeTask.finalPositionY, this.rotationChangeTask.passTimeCounter));
                this.GetTransform().localRotation = Quaternion.Lerp(this.rotationChangeTask.startRotation, this.rotationChangeTask.finalRotation, this.rotationChangeTask.passTimeCounter);

                // All three values reach their targets together once the counter passes 1, because
                // Mathf.Lerp and Quaternion.Lerp clamp t.
                if (this.GetMainModelRectTransform().sizeDelta.y == this.rotationChangeTask.finalScaleY) {
                    if (this.GetBridgeRectTransform().anchoredPosition.y == this.rotationChangeTask.finalPositionY) {
                        if (Quaternion.Angle(this.GetTransform().localRotation, this.rotationChangeTask.finalRotation) == 0f) {
                            this.task2 = Task.NONE;
                        }
                    }
                }
            }
        }

        public void DeactivateBridge() {
            this.bridgeActive = false;
        }

        public void ActivateBridge() {
            this.bridgeActive = true;
        }

        public bool IfBridgeActivate() {
            return this.bridgeActive;
        }

        public bool IfConnectedWith(MoveToPointController moveToPointController) {
            return this.basePoint == moveToPointController || this.secondPoint == moveToPointController;
        }

        public void RotationActivate(bool animated) {
            // The angle is used as degrees by Quaternion.Euler below, with 90 subtracted.
            var angle = CALRALIO_Helper.GetAngleVector2(this.basePoint.GetTransform().localPosition, this.secondPoint.GetTransform().localPosition);
            var distance = Vector2.Distance(this.basePoint.GetTransform().localPosition, this.secondPoint.GetTransform().localPosition);

            // Example: points 500 apart give the Bridge child a Y offset of 250 and the main model
            // a height of 500 minus 180, which is 320.
            var bridgeRectTransformAnchoredPosition = new Vector2(this.GetBridgeRectTransform().anchoredPosition.x, distance / 2f);
            var mainModelRectTransformSizeDelta = new Vector2(this.GetMainModelRectTransform().sizeDelta.x, distance - 180f);

            if (animated) {
                // Animated mode only records start and end values; Update applies them over the
                // next half second.
                this.task2 = Task.ROTATE;
                this.rotationChangeTask.startScaleY = this.GetMainModelRectTransform().sizeDelta.y;
                this.rotationChangeTask.finalScaleY = mainModelRectTransformSizeDelta.y;
                this.rotationChangeTask.startPositionY = this.GetBridgeRectTransform().anchoredPosition.y;
                this.rotationChangeTask.finalPositionY = bridgeRectTransformAnchoredPosition.y;
                this.rotationChangeTask.startRotation = this.GetTransform().localRotation;
                this.rotationChangeTask.finalRotation = Quaternion.Euler(0f, 0f, angle - 90f);
                this.rotationChangeTask.passTimeCounter = 0f;
            }
            else {
                this.GetBridgeRectTransform().anchoredPosition = bridgeRectTransformAnchoredPosition;
                this.GetMainModelRectTransform().sizeDelta = mainModelRectTransformSizeDelta;
                this.GetTransform().localRotation = Quaternion.Euler(0f, 0f, angle - 90f);
            }
        }

        public void ChangePointAction() {

        }

        public void ActivateClicks() {
            // Only changes colour; unlike MoveToPointController.ActivateClicks, no click state is
            // touched.
            this.task = Task.ACTIVATE_GLOW;
            // Fades start from whatever colour is showing, so reversing mid-fade continues
            // smoothly from the current colour.
            this.colorChangeTask.startColor = this.GetMainModelImage().color;
            this.colorChangeTask.finalColor = new Color(0f, 1f, 0.5f, 1f);
            this.colorChangeTask.passTimeCounter = 0;
        }

        public void DeactivateClicks() {
            this.task = Task.DEACTIVATE_GLOW;
            this.colorChangeTask.startColor = this.GetMainModelImage().color;
            this.colorChangeTask.finalColor = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
            this.colorChangeTask.passTimeCounter = 0;
        }

        public MoveToPointController GetBasePoint() {
            return this.basePoint;
        }
        public MoveToPointController GetSecontPoint() {
            return this.secondPoint;
        }

        public MoveToPointController GetPoint(MoveToPointController exeptPoint) {
            // Returns the end other than exeptPoint; if exeptPoint is neither end, basePoint is
            // returned.
            return (this.basePoint != exeptPoint) ? this.basePoint : this.secondPoint;
        }

        private RectTransform GetBridgeRectTransform() {
            // Child transforms named Bridge and MainModel are looked up once and cached.
            return this.hashBridgeRectTransform ?? (this.hashBridgeRectTransform = this.GetTransform().FindChildByName("Bridge").GetComponent<RectTransform>());
        }
        private RectTransform GetMainModelRectTransform() {
            return this.hashMainModelRectTransform ?? (this.hashMainModelRectTransform = this.GetTransform().FindChildByName("MainModel").GetComponent<RectTransform>());
        }

        public Image GetMainModelImage() {
            // The image on the MainModel child is the one whose colour the fades change.
            return this.hashMainModelImage ?? (this.hashMainModelImage = this.GetMainModelRectTransform().GetComponent<Image>());
        }

        /// <summary>
        /// Fills one end per call and returns this, so calls can be chained for both ends.
        /// </summary>
        public MoveToPointBridgeController AddMoveToPointController(MoveToPointController value, bool isBase) {
            if (isBase) {
                this.basePoint = value;
            }
            else {
                this.secondPoint = value;
            }

            return this;
        }

        public Transform GetTransform() {
            return this.hashTransform ?? (this.hashTransform = base.transform);
        }

        public GameObject GetGameObject() {
            return this.hashGameObject ?? (this.hashGameObject = base.gameObject);
        }

        public Vector3 GetPosition() {
            return this.GetTransform().position;
        }
    }
}
