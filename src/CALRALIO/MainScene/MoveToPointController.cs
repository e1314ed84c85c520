/*
 * Represents one point on the map that can hold an avatar or card as its current object. Candidate
 * neighbours arrive as ids resolved through MapManager, while bridges already built to this point
 * sit in a separate list. The FindPointForBridge overloads pick a candidate that is not yet
 * bridged, and GetRandomPoint, GetBestPointWithBonus and GetPoints choose among the points on the
 * far side of existing bridges. ActivateClicks makes the point clickable, fades in a highlight
 * colour and can add a blinking hand hint; DeactivateClicks turns clicks off, fades to white and
 * removes the hand. OnClickEvent is raised only between those two calls.
 */
namespace CALRALIO.MainScene
{
    using CALRALIO.Core;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine;
    using System;

	public class MoveToPointController : MonoBehaviour, IPointerClickHandler
	{
        private Transform hashTransform;
        private GameObject hashGameObject;
        private RectTransform hashRectTransform;
        private Transform hashMainModel;
        private Image hashMainModelImage;

        [SerializeField]
        private RectTransform cardsBonusContainer;
        [SerializeField]
        private Text cardsBonus;
        private int id;

        /// <summary>
        /// List order matters: the neighbour overload of FindPointForBridge treats adjacent entries
        /// as neighbours, wrapping around when loop is set.
        /// </summary>
        private List<MoveToPointController> canConnectWithPoints = new List<MoveToPointController>();
        private bool loop;

        /// <summary>
        /// Bridges actually attached; IfCanAddBridge compares their count with the candidate count.
        /// </summary>
        private List<MoveToPointBridgeController> bridges = new List<MoveToPointBridgeController>();

        private Task task = Task.NONE;
        enum Task
        {
            NONE,
            ACTIVATE_GLOW,
            DEACTIVATE_GLOW,
        }

        private Color lerpColorStart;
        private float lerpColorTimer;

        bool isClickAvailable = false;

        /// <summary>
        /// The avatar or card currently on this point; ActivateClicks uses its type to choose where
        /// the hand hint is parented.
        /// </summary>
        IGameObject currentGameObject;
        public bool check;

        public event Action<MoveToPointController> OnClickEvent;

        /// <summary>
        /// The hand hint exists only between ActivateClicks(true) and DeactivateClicks; handTimer
        /// swaps its sprite every handTimerDelay seconds.
        /// </summary>
        Image hand;
        CALRALIO_Timer handTimer;
        float handTimerDelay = 0.5f;

        public void InitializeConnections(List<int> connectedWith) {
            var manager = CALRALIO.Core.GameEngineBase.GetInstance().GetManager<MapManager>();
            // Appends in the order given, so calling this twice adds every candidate again.
            for (int i = 0; i < connectedWith.Count; i++) {
                this.canConnectWithPoints.Add(manager.FindMoveToPointController(connectedWith[i]));
            }
        }

        // Update is called once per frame
        void Update() {

            if (this.task == Task.ACTIVATE_GLOW) {
                this.lerpColorTimer += Time.deltaTime * 2f;
                // Same clamped half-second fade as the bridge: the counter doubles time, and once
                // it passes 1 the colour equals the target and the task ends.
                this.GetMainModelImage().color = Color.Lerp(this.lerpColorStart, new Color(0f, 1f, 0.5f, 1f), this.lerpColorTimer);
                if (this.GetMainModelImage().color == new Color(0f, 1f, 0.5f, 1f)) {
                    this.task = Task.NONE;
                }
            }
            else if (this.task == Task.DEACTIVATE_GLOW) {
                this.lerpColorTimer += Time.deltaTime * 2f;
                this.GetMainModelImage().color = Color.Lerp(this.lerpColorStart, new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f), this.lerpColorTimer);
                if (this.GetMainModelImage().color == new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f)) {
                    this.task = Task.NONE;
                }
            }

            // Each time the timer is ready it is re-armed and the sprite toggles between the
            // normal and clicked hand, compared by sprite name, giving a blink with a 0.5 s step.
            if (this.hand != null && this.handTimer.IfReady()) {
                this.handTimer.Wait(this.handTimerDelay);
                if (this.hand.sprite.name != ObjectReferences.commonSettings.handSprite.name) {
                    this.hand.sprite = ObjectReferences.commonSettings.handSprite;
                }
                else {
                    this.hand.sprite = ObjectReferences.commonSettings.handClickedSprite;
                }
            }
        }

        bool IfCanAddBridge() {
            return this.bridges.Count < this.canConnectWithPoints.Count;
        }

        public void SetRandomCardsBonus() {
            // The int overload excludes the upper bound, so the bonus is 0 to 4.
            this.cardsBonus.text = UnityEngine.Random.Range(0, 5).ToString();
        }
        public void SetCardsBonus(int value) {
            this.cardsBonus.text = value.ToString();
        }
        public int GetCardsBonus() {
            // Reads the value back from the label text; int.Parse throws if that text is not an
            // integer.
            return int.Parse(this.cardsBonus.text);
        }
        public RectTransform GetCardsBonusContainer() {
            return this.cardsBonusContainer;
        }

        public MoveToPointController FindPointForBridge() {
            // Returns the first candidate, in list order, that no bridge links yet, or null when
            // the bridge count has reached the candidate count or every candidate is linked.
            if (!this.IfCanAddBridge()) {
                return null;
            }

            foreach (var point in this.canConnectWithPoints) {
                var check1 = this.bridges.Any(delegate (MoveToPointBridgeController bridge) {
                    return bridge.IfConnectedWith(point);
                });

                if (!check1) {
                    return point;
                }
            }

            return null;
        }

		public MoveToPointController FindPointForBridge(MoveToPointController prevConnectedPoint) {
            if (this.canConnectWithPoints.Count == 0) {
                return null;
            }
            // If prevConnectedPoint is not in the list, index stays 0 and the neighbours of the
            // first entry are used.
            int index = 0;
            for (int i = 0; i < this.canConnectWithPoints.Count; i++) {
                if (this.canConnectWithPoints[i] == prevConnectedPoint) {
                    index = i;
                    break;
                }
            }
            MoveToPointController point1 = null;
            MoveToPointController point2 = null;
            // Example with candidates A, B, C: prev B gives A and C; prev A gives nothing before A
            // without loop, or C with loop, and B after it.
            if (index - 1 > -1) {
                point1 = this.canConnectWithPoints[index - 1];
            }
            else if (this.loop) {
                point1 = this.canConnectWithPoints[this.canConnectWithPoints.Count - 1];
            }

            if (index + 1 < this.canConnectWithPoints.Count) {
                point2 = this.canConnectWithPoints[index + 1];
            }
            else if (this.loop) {
                point2 = this.canConnectWithPoints[0];
            }

            // With two candidates and loop, both neighbours are the same point, and with one
            // candidate and loop both are that point; only one copy is kept.
            if (point1 == point2) {
                point2 = null;
            }

            // A neighbour already joined by a bridge is dropped.
            if (point1 != null) {
                var check1 = this.bridges.Any(delegate (MoveToPointBridgeController bridge) {
                    return bridge.IfConnectedWith(point1);
                });

                if (check1) {
                    point1 = null;
                }
            }

            if (point2 != null) {
                var check1 = this.bridges.Any(delegate (MoveToPointBridgeController bridge) {
                    return bridge.IfConnectedWith(point2);
                });

                if (check1) {
                    point2 = null;
                }
            }

            if (point1 != null && point2 != null) {
                // Range(0, 10) yields 0 to 9, so each neighbour is picked with equal chance.
                return UnityEngine.Random.Range(0, 10) < 5 ? point1 : point2;
            }
            else if (point1 != null) {
                return point1;
            }
            else if (point2 != null) {
                return point2;
            }

            return null;
        }

        public void ActivateClicks(bool showHand = false) {
            this.lerpColorStart = this.GetMainModelImage().color;
            // Clicks are accepted from here on; OnPointerClick checks this flag.
            this.isClickAvailable = true;
            this.task = Task.ACTIVATE_GLOW;
            this.lerpColorTimer = 0f;

            if (showHand) {
                this.hand = new GameObject().AddComponent<Image>();
                // The hand does not block raycasts, so it does not stop clicks from reaching what
                // lies under it.
                this.hand.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                this.hand.sprite = ObjectReferences.commonSettings.handSprite;
                var rectTransform = this.hand.GetComponent<RectTransform>();

                // The hand goes on this point when it holds no object or one of type NONE,
                // otherwise on the avatar's transform or the card's RectTransform.
                if (this.currentGameObject == null || this.currentGameObject.GetGameObjectType() == GameObjectType.NONE) {
                    rectTransform.SetParent(this.GetTransform());
                }
                else if (this.currentGameObject.GetGameObjectType() == GameObjectType.AVATAR) {
                    rectTransform.SetParent(((AvatarController)this.currentGameObject).GetTransform());
                }
                else if (this.currentGameObject.GetGameObjectType() == GameObjectType.CARD) {
                    rectTransform.SetParent(((CardController)this.currentGameObject).GetRectTransform());
                }

                // Size, scale and position are set after parenting, so they are relative to the
                // chosen parent.
                rectTransform.sizeDelta = new Vector2(114f, 112f);
                rectTransform.localScale = new Vector3(1f, 1f, 1f);
                rectTransform.localPosition = new Vector3(0f, -55.9f, 0f);

                this.handTimer = new CALRALIO_Timer().Wait(this.handTimerDelay);
            }
        }

		public void DeactivateClicks() {
            this.lerpColorStart = this.GetMainModelImage().color;
            this.isClickAvailable = false;
            this.task = Task.DEACTIVATE_GLOW;
            this.lerpColorTimer = 0f;

            if (this.hand != null) {
                // Destroying the hand also stops the blink, since Update checks hand for null
                // first.
                Destroy(this.hand.gameObject);
                this.hand = null;
            }
        }

        public List<MoveToPointBridgeController> GetBridges() {
            return this.bridges;
        }

        public void AddBridge(MoveToPointBridgeController bridge) {
            this.bridges.Add(bridge);
        }

        public void RemoveBridge(MoveToPointBridgeController bridge) {
            this.bridges.Remove(bridge);
        }

        /// <summary>
        /// Picks uniformly among the far ends of existing bridges; returns null when there are
        /// none.
        /// </summary>
        public MoveToPointController GetRandomPoint() {
            if (this.bridges.Count == 0) {
                return null;
            }

            var bridges = new List<MoveToPointController>();

            foreach (var item in this.bridges) {
                bridges.Add(item.GetPoint(this));
            }

            return bridges[UnityEngine.Random.Range(0, bridges.Count)];
        }
        public MoveToPointController GetBestPointWithBonus() {
			if (this.bridges.Count == 0) {
				return null;
			}

			var bridges = new List<MoveToPointController>();

			foreach (var item in this.bridges) {
				bridges.Add(item.GetPoint(this));
			}

			MoveToPointController target = null;

            foreach (var item in bridges) {
                // Strict comparison keeps the first of equal bonuses; for example, neighbours with
                // 2, 4, 4 return the first one with 4.
                if (target == null || target.GetCardsBonus() < item.GetCardsBonus()) {
                    target = item;
                }
            }

			return target;
		}
        /// <summary>
        /// Returns an empty list, never null, when there are no bridges; far ends found in
        /// exeptPoints are left out.
        /// </summary>
        public List<MoveToPointController> GetPoints(List<MoveToPointController> exeptPoints) {
            if (this.bridges.Count == 0) {
				return new List<MoveToPointController>();
			}

			var bridges = new List<MoveToPointController>();

			foreach (var item in this.bridges) {
                var point = item.GetPoint(this);
                if (!exeptPoints.Contains(point)) {
					bridges.Add(point);
				}
			}

            return bridges;
        }

        public MoveToPointController SetLoop(bool loop) {
            this.loop = loop;
            return this;
        }

        public MoveToPointController SetCurrentGameObject(IGameObject value) {
            this.currentGameObject = value;
            return this;
        }

        public IGameObject GetCurrentGameObject() {
            return this.currentGameObject;
        }

        public int GetId() {
            return this.id;
        }

        public MoveToPointController SetId(int value) {
            this.id = value;
            return this;
        }

        public Image GetMainModelImage() {
            return this.hashMainModelImage ?? (this.hashMainModelImage = this.GethashMainModelTransform().GetComponent<Image>());
        }

        public Transform GethashMainModelTransform() {
            return this.hashMainModel ?? (this.hashMainModel = this.GetTransform().FindChildByName("MainModel"));
        }

        public Transform GetTransform() {
            return this.hashTransform ?? (this.hashTransform = base.transform);
        }

        public RectTransform GetRectTransform() {
            return this.hashRectTransform ?? (this.hashRectTransform = base.GetComponent<RectTransform>());
        }

        public GameObject GetGameObject() {
            return this.hashGameObject ?? (this.hashGameObject = base.gameObject);
        }

        public void OnPointerClick(PointerEventData eventData) {
            if (!this.isClickAvailable) {
                return;
            }

            if (this.OnClickEvent != null) {
                this.OnClickEvent(this);
            }
        }
    }
}
