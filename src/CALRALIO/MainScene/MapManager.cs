/*
 * Builds a board of points joined by bridges from hard-coded layouts and keeps every bridge move
 * conditional on the points still reaching a main point. EnableInherit fills the layouts, and
 * InitializeMap must run after it: it spawns one point per layout entry, wires their neighbours,
 * creates bridges, then either shuffles them at random or restores them from prefs written by
 * Save. BridgeChange moves one end of a bridge to another neighbour, but only when MapManagerAI
 * confirms reachability with the move applied as a hypothetical replacement. The point list and
 * bridge list are shared by every method, and their index order is what Save and the prefs restore
 * rely on. Point clicks are re-raised through the public event.
 */
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Core;
using System.Linq;
using UnityEngine.UI;

namespace CALRALIO.MainScene
{
	public class MapManager : ManagerBase
	{
		/// <summary>
		/// Raised from ListenerMoveToPointControllerClickEvent, which InstantiateMoveToPoint
		/// subscribes to each point's own click event.
		/// </summary>
		public event System.Action<MoveToPointController> OnMoveToPointControllerClickEvent;

		private SettingsCommon settingsCommon;

		private PanelMoveToPoints panelMoveToPoints;

		/// <summary>
		/// Index 0 holds the smaller layout and index 1 the larger one; InitializeMap only reads
		/// index 1.
		/// </summary>
		private List<MapSettings> mapSettingsList;

		/// <summary>
		/// Filled in layout order, and Save and the bonus restore in InitializeMap both address
		/// points by their index here.
		/// </summary>
		private List<MoveToPointController> moveToPointControllerList;

		/// <summary>
		/// All bridges in creation order; saved endpoint arrays are written and read back by this
		/// same index.
		/// </summary>
		private List<MoveToPointBridgeController> moveToPointBridgeController;

		/// <summary>
		/// Set in InitializeMap and used as the target of every reachability check; only layout
		/// index 1 assigns it.
		/// </summary>
		private MoveToPointController mainPoint;

		private MapManagerAI mapManagerAI;

		/// <summary>
		/// When true, InstantiateMoveToPoint adds a text label with the point id to each point.
		/// </summary>
		private bool isDebugMode = false;

		protected override void EnableInherit()
		{
			this.mapManagerAI = new MapManagerAI(false);

			// Reassigned on every enable, so the field initializer has no effect here.
			this.isDebugMode = false;
			if (this.isDebugMode) {
				Debug.LogWarning ("MapManager this.isDebugMode");
			}
			this.settingsCommon =  GameEngineBase.GetInstance ().GetSettings<SettingsCommon> ();
			this.panelMoveToPoints = GameEngineBase.GetInstance ().GetPanel<PanelMoveToPoints> ();

			// Each enable starts from empty lists, so layouts and controllers are not accumulated
			// across enables.
			this.mapSettingsList = new List<MapSettings> ();
			this.moveToPointControllerList = new List<MoveToPointController>();
			this.moveToPointBridgeController = new List<MoveToPointBridgeController>();

			// mini
			this.mapSettingsList.Add (
				new MapSettings () {
					moveToPointSettingsList = new List<MapSettings.MoveToPointSettings> () { 
						new MapSettings.MoveToPointSettings () {
							// Each entry gives the point id, the ids it may bridge to, its local
							// position on the points panel, the loop flag passed to SetLoop, and
							// how many bridges start with this point as base. Omitted fields
							// default to false and 0. In this layout the counts sum to 2+5+2+1+1 =
							// 11 bridges at most.
							id = 1,
							connectedWith = new List<int> () { 7, 2, 5 },
							moveToPointPosition = new Vector2 (-300, -45),
							startGameBridgeCount = 2,
						},
						new MapSettings.MoveToPointSettings () {
							id = 2,
							connectedWith = new List<int> () { 1, 7, 8, 3, 6, 5 },
							loop = true,
							moveToPointPosition = new Vector2 (50, -45),
							startGameBridgeCount = 5
						},
						new MapSettings.MoveToPointSettings () {
							id = 3,
							connectedWith = new List<int> () { 6, 2, 8, 4 },
							loop = true,
							moveToPointPosition = new Vector2 (400, -45),
						},
						new MapSettings.MoveToPointSettings () {
							id = 4,
							connectedWith = new List<int> () { 8, 3, 6 },
							moveToPointPosition = new Vector2 (750, -45),
							startGameBridgeCount = 2,
						},
						new MapSettings.MoveToPointSettings () {
							id = 5,
							connectedWith = new List<int> () { 1, 2, 6 },
							moveToPointPosition = new Vector2 (-125, -290),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 6,
							connectedWith = new List<int> () { 5, 2, 3, 4 },
							moveToPointPosition = new Vector2 (225, -290),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 7,
							connectedWith = new List<int> () { 1, 2, 8 },
							moveToPointPosition = new Vector2 (-125, 400),
						},
						new MapSettings.MoveToPointSettings () {
							id = 8,
							connectedWith = new List<int> () { 7, 2, 3, 4 },
							moveToPointPosition = new Vector2 (225, 200),
						},
					}
				}
			);

			// medium
			this.mapSettingsList.Add (
				new MapSettings () {
					moveToPointSettingsList = new List<MapSettings.MoveToPointSettings> () { 
						new MapSettings.MoveToPointSettings () {
							// The layout InitializeMap uses. Its bridge counts sum to 19, because
							// ids 12 and 13 ask for 2 and every other id asks for 1. Id 3 sits at
							// (0, 0) and becomes the main point.
							id = 1,
							connectedWith = new List<int> () { 6, 2, 9 },
							moveToPointPosition = new Vector2 (-800, 0),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 2,
							connectedWith = new List<int> () { 1, 6, 7, 3, 10, 9 },
							loop = true,
							moveToPointPosition = new Vector2 (-350, 0),
							startGameBridgeCount = 1
						},
						new MapSettings.MoveToPointSettings () {
							id = 3,
							connectedWith = new List<int> () { 2, 7, 4, 10 },
							loop = true,
							moveToPointPosition = new Vector2 (0, 0),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 4,
							connectedWith = new List<int> () { 3, 7, 8, 5, 11, 10 },
							loop = true,
							moveToPointPosition = new Vector2 (350, 0),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 5,
							connectedWith = new List<int> () { 11, 4, 8 },
							moveToPointPosition = new Vector2 (800, 0),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 6,
							connectedWith = new List<int> () { 1, 2, 7, 16 },
							moveToPointPosition = new Vector2 (-450, 450),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 7,
							connectedWith = new List<int> () { 2, 3, 4, 8, 17, 13, 16, 6 },
							loop = true,
							moveToPointPosition = new Vector2 (0, 350),
							startGameBridgeCount = 1
						},
						new MapSettings.MoveToPointSettings () {
							id = 8,
							connectedWith = new List<int> () { 5, 4, 7, 17 },
							moveToPointPosition = new Vector2 (450, 450),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 9,
							connectedWith = new List<int> () { 1, 2, 10, 14 },
							moveToPointPosition = new Vector2 (-450, -450),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 10,
							connectedWith = new List<int> () { 2, 3, 4, 11, 15, 12, 14, 9 },
							loop = true,
							moveToPointPosition = new Vector2 (0, -350),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 11,
							connectedWith = new List<int> () { 15, 10, 4, 5 },
							moveToPointPosition = new Vector2 (450, -450),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 12,
							connectedWith = new List<int> () { 14, 10, 15 },
							moveToPointPosition = new Vector2 (0, -800),
							startGameBridgeCount = 2
						},
						new MapSettings.MoveToPointSettings () {
							id = 13,
							connectedWith = new List<int> () { 16, 7, 17 },
							moveToPointPosition = new Vector2 (0, 800),
							startGameBridgeCount = 2
						},
						new MapSettings.MoveToPointSettings () {
							id = 14,
							connectedWith = new List<int> () { 9, 10, 12 },
							moveToPointPosition = new Vector2 (-456, -800),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 15,
							connectedWith = new List<int> () { 11, 10, 12 },
							moveToPointPosition = new Vector2 (456, -800),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 16,
							connectedWith = new List<int> () { 13, 7, 6 },
							moveToPointPosition = new Vector2 (-456, 800),
							startGameBridgeCount = 1,
						},
						new MapSettings.MoveToPointSettings () {
							id = 17,
							connectedWith = new List<int> () { 8, 7, 13 },
							moveToPointPosition = new Vector2 (456, 800),
							startGameBridgeCount = 1,
						},
					}
				}
			);
		}

		protected override void DisableInherit ()
		{
		}

		/// <summary>
		/// Each point whose check flag is raised is cleared and re-checked against the main point.
		/// The returned bool is not used here.
		/// </summary>
		protected override void UpdateInherit(GameEngineToken token)
		{
			foreach (MoveToPointController control in this.moveToPointControllerList) {
				if (control.check) {
					// Cleared before the check, so one raised flag causes one check.
					control.check = false;
					this.IfCanReachMainPoint (control);
				}
			}
		}

		protected override void FixedUpdateInherit(GameEngineToken token)
		{
		}

		/// <summary>
		/// Writes three groups of prefs: bridge endpoints, per-point card bonuses, and ids and
		/// spell types of the points currently holding a card.
		/// </summary>
		public void Save()
		{
			// Parallel arrays, where entry i of both describes bridge i. For example, a bridge
			// from point 2 to point 7 at index 0 gives base[0]=2 and second[0]=7.
			var basePointsIds = new int[this.moveToPointBridgeController.Count];
			var secondPointsIds = new int[this.moveToPointBridgeController.Count];
			for (int i = 0; i < this.moveToPointBridgeController.Count; i++) {
				basePointsIds[i] = this.moveToPointBridgeController [i].GetBasePoint ().GetId ();
				secondPointsIds[i] = this.moveToPointBridgeController [i].GetSecontPoint ().GetId ();
			}
			PrefsObject.GetInstance().SetArray<int>(PrefsKeys.GetKey (PrefsKeys.ClassType.MAP_MANAGER, "bridgesBasePoints"), basePointsIds);
			PrefsObject.GetInstance().SetArray<int>(PrefsKeys.GetKey (PrefsKeys.ClassType.MAP_MANAGER, "bridgesSecondPoints"), secondPointsIds);


			var cardsBonuses = new int[this.moveToPointControllerList.Count];
			for (int i = 0; i < this.moveToPointControllerList.Count; i++) {
				cardsBonuses[i] = this.moveToPointControllerList [i].GetCardsBonus ();
			}
			PrefsObject.GetInstance ().SetArray<int> (PrefsKeys.GetKey (PrefsKeys.ClassType.MAP_MANAGER, "pointsBonuses"), cardsBonuses);

			// Empty points and points holding anything other than a card are skipped.
			var points = new List<MoveToPointController>();
			foreach (var point in this.moveToPointControllerList) {
				if (point.GetCurrentGameObject () == null) {
					continue;
				}
				GameObjectType type = point.GetCurrentGameObject ().GetGameObjectType();
				switch (type) {
				case GameObjectType.CARD:
					points.Add (point);
					break;
				}
			}

			var pointsIds = new int[points.Count];
			var cardsTypes = new int[points.Count];
			for (int i = 0; i < points.Count; i++) {
				var point = points [i];
				pointsIds [i] = point.GetId ();
				// The cast matches the filter above, which kept only CARD occupants.
				var card = (CardController)point.GetCurrentGameObject ();
				cardsTypes [i] = (int)card.GetSpellType();
			}

			PrefsObject.GetInstance ().SetArray<int> (PrefsKeys.GetKey (PrefsKeys.ClassType.CARDS, "pointsWithCardsIds"), pointsIds);
			PrefsObject.GetInstance ().SetArray<int> (PrefsKeys.GetKey (PrefsKeys.ClassType.CARDS, "cardTypes"), cardsTypes);
		}

		/// <summary>
		/// All points are created before any connections or bridges, because InitializeConnections
		/// and FindPointForBridge refer to other points by id. Bridges are created in both modes,
		/// so the bridge count can line up with the saved arrays.
		/// </summary>
		public void InitializeMap(bool loadFromPrefs)
		{
			// Fixed at 1, so the medium layout is used.
			var index = 1;
			var mapSettings = this.mapSettingsList [index];
			foreach (var moveToPointSettings in mapSettings.moveToPointSettingsList) {
				this.InstantiateMoveToPoint (moveToPointSettings);
			}
			foreach (var moveToPointController in this.moveToPointControllerList) {
				var moveToPointSettings = mapSettings.moveToPointSettingsList.FirstOrDefault (ms => ms.id == moveToPointController.GetId());
				moveToPointController.InitializeConnections (moveToPointSettings.connectedWith);
				moveToPointController.SetRandomCardsBonus ();
			}
			foreach (var basePoint in this.moveToPointControllerList) {
				var moveToPointSettings = mapSettings.moveToPointSettingsList.FirstOrDefault (ms => ms.id == basePoint.GetId());
				// Tries up to startGameBridgeCount bridges for this base point; when
				// FindPointForBridge returns null, that bridge is not created.
				for (int i = 0; i < moveToPointSettings.startGameBridgeCount; i++) {
					var secondPoint = basePoint.FindPointForBridge ();
					if (secondPoint != null) {
						var bridge = this.InstantiateBridge (basePoint);
						// When loading, the bridge stays unattached here and receives its
						// endpoints from prefs below by index.
						if (!loadFromPrefs) {
							this.BridgeSetPoints (bridge, basePoint, secondPoint);
							bridge.RotationActivate (false);
						}
					}
				}
			}
			// Only index 1 has a main point, which is id 3. Any other index would leave mainPoint
			// unset.
			switch (index) {
			case 1:
				this.mainPoint = this.FindMoveToPointController (3);
				break;
			}

			if (!loadFromPrefs) {
				// Five random changes, where the same bridge may be drawn more than once.
				// Random.Range with ints excludes the upper bound. A change that finds no valid
				// move leaves the bridge as it was.
				for (int i = 0; i < 5; i++) {
					this.BridgeChange (this.moveToPointBridgeController [Random.Range (0, this.moveToPointBridgeController.Count)], false);
				}
			} else {
				var basePointsIds = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey (PrefsKeys.ClassType.MAP_MANAGER, "bridgesBasePoints"));
				var secondPointsIds = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey (PrefsKeys.ClassType.MAP_MANAGER, "bridgesSecondPoints"));
				// Reads the saved arrays at the same index as each created bridge, so they must
				// hold at least as many entries as there are bridges.
				for (int i = 0; i < this.moveToPointBridgeController.Count; i++) {
					var basePoint = this.FindMoveToPointController (basePointsIds [i]);
					var secondPoint = this.FindMoveToPointController (secondPointsIds [i]);
					// The bridge is anchored at its base point, as InstantiateBridge also places
					// it, before its endpoints are set.
					this.moveToPointBridgeController [i].GetTransform ().localPosition = basePoint.GetTransform().localPosition;
					this.BridgeSetPoints (this.moveToPointBridgeController [i], basePoint, secondPoint);
					this.moveToPointBridgeController [i].RotationActivate (false);
				}
				var pointsBonuses = PrefsObject.GetInstance().GetArray<int>(PrefsKeys.GetKey (PrefsKeys.ClassType.MAP_MANAGER, "pointsBonuses"));
				for (int i = 0; i < this.moveToPointControllerList.Count; i++) {
					// Bonuses are matched by list position, so the point order must be the same as
					// when Save ran.
					this.moveToPointControllerList [i].SetCardsBonus (pointsBonuses [i]);
				}
			}
		}

		/// <summary>
		/// Detaches the bridge from its old endpoints first, so neither keeps it in its bridge
		/// list. It then attaches the new base (true) and second (false) ends and registers the
		/// bridge on both points.
		/// </summary>
		private void BridgeSetPoints(MoveToPointBridgeController bridge, MoveToPointController basePoint, MoveToPointController secondPoint)
		{
			if (bridge.GetBasePoint () != null) {
				bridge.GetBasePoint ().RemoveBridge (bridge);
			}
			if (bridge.GetSecontPoint () != null) {
				bridge.GetSecontPoint ().RemoveBridge (bridge);
			}
			bridge.AddMoveToPointController (basePoint, true);
			bridge.AddMoveToPointController (secondPoint, false);
			basePoint.AddBridge (bridge);
			secondPoint.AddBridge (bridge);
		}

		private MoveToPointBridgeController InstantiateBridge(MoveToPointController moveToPointController)
		{
			// Spawned under the bridges panel at the base point's local position; the controller
			// component is added at runtime.
			var moveToPointBridgeTransform = CALRALIO_Helper.Instantiate (
				this.settingsCommon.GetMoveToPointBridgePrefab (),
				this.panelMoveToPoints.GetPanelBridges (),
				new Vector3(moveToPointController.GetTransform().localPosition.x, moveToPointController.GetTransform().localPosition.y, moveToPointController.GetTransform().localPosition.z),
				true
			);
			var moveToPointBridgeController = moveToPointBridgeTransform.gameObject.AddComponent<MoveToPointBridgeController>();
			this.moveToPointBridgeController.Add (moveToPointBridgeController);
			// The count is read after the Add, so the first bridge is named MoveToPointBridge1.
			moveToPointBridgeController.name = "MoveToPointBridge" + this.moveToPointBridgeController.Count;
			return moveToPointBridgeController;
		}

		private MoveToPointController InstantiateMoveToPoint(MapSettings.MoveToPointSettings moveToPointSettings)
		{
			// Placed on the points panel at the layout position with z fixed at 0. The prefab is
			// expected to carry a MoveToPointController.
			var moveToPointTransform = CALRALIO_Helper.Instantiate (
				this.settingsCommon.GetMoveToPointPrefab (),
				this.panelMoveToPoints.GetPanelPoints(),
				new Vector3(moveToPointSettings.moveToPointPosition.x, moveToPointSettings.moveToPointPosition.y, 0),
				true
			);
			if (this.isDebugMode) {
				var moveToPointLableTransform = CALRALIO_Helper.Instantiate (
					this.settingsCommon.GetMoveToPointLablePrefab (),
					moveToPointTransform,
					new Vector2 (0, 0),
					true
				);
				moveToPointLableTransform.GetComponent<Text> ().text = moveToPointSettings.id.ToString ();
			}
			moveToPointTransform.name = "MoveToPoint" + moveToPointSettings.id;
			// SetId and SetLoop are chained, so each returns the controller.
			var moveToPointController = moveToPointTransform.GetComponent<MoveToPointController> ().SetId (moveToPointSettings.id).SetLoop(moveToPointSettings.loop);
			moveToPointController.OnClickEvent += this.ListenerMoveToPointControllerClickEvent;
			this.moveToPointControllerList.Add (moveToPointController);
			return moveToPointController;
		}

		private bool IfCanReachMainPoint(MoveToPointController point, MapManagerAI.BridgeReplacer bridgeReplacer = null)
		{
			// The optional replacer lets the AI evaluate a bridge move before it is made.
			return this.mapManagerAI.IfCanReachPoint (point, this.mainPoint, bridgeReplacer);
		}

		public MoveToPointController FindMoveToPointController(int id)
		{
			// Returns null when no point has that id.
			return this.moveToPointControllerList.FirstOrDefault (moveToPointController => moveToPointController.GetId() == id);
		}

		public MoveToPointBridgeController FindBridge(MoveToPointController prev, MoveToPointController current)
		{
			// Returns the first bridge for which IfConnectedWith is true for both points, or null.
			foreach (var bridge in this.moveToPointBridgeController) {
				if (bridge.IfConnectedWith (prev) && bridge.IfConnectedWith (current)) {
					return bridge;
				}
			}
			return null;
		}

		public void BridgeChange(MoveToPointController prev, MoveToPointController current, bool animated)
		{
			this.BridgeChange (this.FindBridge(prev, current), animated);
		}

		/// <summary>
		/// A coin flip picks which end is tried first: Random.Range(0, 10) &lt; 5 holds for 0 to 4,
		/// which is half of 0 to 9. The first attempt re-anchors the bridge from secondPoint to a
		/// new neighbour, so basePoint loses it; this is why basePoint must keep at least one other
		/// bridge. The second attempt is the mirror image and runs only if the first found nothing.
		/// </summary>
		public void BridgeChange(MoveToPointBridgeController bridge, bool animated)
		{
			var bridgeBasePoint = bridge.GetBasePoint ();
			var bridgeSecondPoint = bridge.GetSecontPoint ();

			MoveToPointController basePoint;
			MoveToPointController secondPoint;

			if (Random.Range (0, 10) < 5) {
				basePoint = bridgeBasePoint;
				secondPoint = bridgeSecondPoint;
			} else {
				basePoint = bridgeSecondPoint;
				secondPoint = bridgeBasePoint;
			}
			MoveToPointController rememberPoint = null;
			MoveToPointController rememberReplacementPoint = null;
			if (basePoint.GetBridges ().Count > 1) {
				var replacementPoint = secondPoint.FindPointForBridge (basePoint);
				if (replacementPoint != null) {
					var improvementPoint = secondPoint;
					// The move is accepted only if both the point keeping the bridge and the point
					// losing it still reach the main point with the replacement applied.
					if (this.IfCanReachMainPoint (improvementPoint, new MapManagerAI.BridgeReplacer (bridge, improvementPoint, replacementPoint))
						&& this.IfCanReachMainPoint (basePoint, new MapManagerAI.BridgeReplacer (bridge, improvementPoint, replacementPoint))) {
						rememberPoint = replacementPoint;
						rememberReplacementPoint = secondPoint;
					} else {
						improvementPoint = null;
						replacementPoint = null;
					}
				}
			} 

			if (rememberPoint == null && secondPoint.GetBridges ().Count > 1) {
				var replacementPoint = basePoint.FindPointForBridge (secondPoint);
				if (replacementPoint != null) {
					var improvementPoint = basePoint;
					if (this.IfCanReachMainPoint (improvementPoint, new MapManagerAI.BridgeReplacer (bridge, improvementPoint, replacementPoint))
						&& this.IfCanReachMainPoint (secondPoint, new MapManagerAI.BridgeReplacer (bridge, improvementPoint, replacementPoint))) {
						rememberPoint = replacementPoint;
						rememberReplacementPoint = basePoint;
					} else {
						improvementPoint = null;
						replacementPoint = null;
					}
				}
			}

			// When neither attempt succeeds, the bridge is left unchanged.
			if (rememberPoint != null) {
				this.BridgeSetPoints (bridge, rememberReplacementPoint, rememberPoint);
				// The bridge is drawn from its anchor. If the kept end is not where it is
				// anchored, it is flipped 180 degrees about z and moved there, so it still covers
				// the same segment before rotating. For example, a bridge anchored at 2 pointing
				// to 7 that keeps 7 is re-anchored at 7 pointing back to 2.
				if (bridge.GetTransform ().localPosition != rememberReplacementPoint.GetTransform ().localPosition) {
					bridge.GetTransform ().Rotate (new Vector3(0, 0, 1), 180);
					bridge.GetTransform ().localPosition = rememberReplacementPoint.GetTransform ().localPosition;
				}
				bridge.RotationActivate (animated);
			}
		}

		/// <summary>
		/// Enables clicks on every bridge touching the point and on the point at the other end of
		/// each bridge. The point itself is not activated.
		/// </summary>
		public void ActivateClickablePoints(MoveToPointController moveToPointController, bool showHelper)
		{
			foreach (var bridge in moveToPointController.GetBridges()) {
				bridge.ActivateClicks ();
				if (bridge.GetBasePoint () != moveToPointController) {
					bridge.GetBasePoint ().ActivateClicks (showHelper);
				}
				if (bridge.GetSecontPoint () != moveToPointController) {
					bridge.GetSecontPoint ().ActivateClicks (showHelper);
				}
			}
		}

		public List<MoveToPointController> FindPoints(GameObjectType type)
		{
			// Points with no occupant are excluded.
			return this.moveToPointControllerList.Where (point => point.GetCurrentGameObject () != null && point.GetCurrentGameObject().GetGameObjectType() == type).ToList ();
		}

		public List<MapManagerAI.PathHistory> FindPathesToGameObjects(MoveToPointController startPoint, GameObjectType gameObjectType, int stepsCount)
		{
			return this.mapManagerAI.FindPathesToGameObjects (startPoint, gameObjectType, stepsCount);
		}

		public void DeactivateClickablePoints(MoveToPointController moveToPointController)
		{
			foreach (var bridge in moveToPointController.GetBridges()) {
				bridge.DeactivateClicks ();
				if (bridge.GetBasePoint () != moveToPointController) {
					bridge.GetBasePoint ().DeactivateClicks ();
				}
				if (bridge.GetSecontPoint () != moveToPointController) {
					bridge.GetSecontPoint ().DeactivateClicks ();
				}
			}
		}

		public MapManagerAI.PathHistory GetPathToPoint(MoveToPointController fromPoint, MoveToPointController toPoint)
		{
			return this.mapManagerAI.GetPathToPoint (fromPoint, toPoint, null);
		}

		public int GetEmptyPointsCount()
		{
			// Counts points with no occupant.
			return this.moveToPointControllerList.Count (point => point.GetCurrentGameObject () == null);
		}

		public MoveToPointController GetRandomMoveToPointController()
		{
			// Starts at a random index and scans forward with wraparound. If it returns to the
			// start without finding an empty point, it returns null. For example, with 17 points
			// starting at occupied index 16, the scan goes 0, 1, ... and stops at 16 again.
			var index = Random.Range (0, this.moveToPointControllerList.Count);
			var point = this.moveToPointControllerList [index];
			if (point.GetCurrentGameObject () == null) {
				return point;
			} else {
				while (true) {
					index++;
					if (index == this.moveToPointControllerList.Count) {
						index = 0;
					}
					var point2 = this.moveToPointControllerList [index];
					if (point2 == point) {
						return null;
					} else if (point2.GetCurrentGameObject () == null) {
						return point2;
					}
				}
			}
		}

		private void ListenerMoveToPointControllerClickEvent(MoveToPointController script)
		{
			// Forwards the click only when something has subscribed.
			if (this.OnMoveToPointControllerClickEvent != null) {
				this.OnMoveToPointControllerClickEvent (script);
			}
		}

		/// <summary>
		/// Layout data: a list of point entries read by InitializeMap.
		/// </summary>
		private class MapSettings
		{
			public List<MoveToPointSettings> moveToPointSettingsList;
			public class MoveToPointSettings
			{
				public int id;
				public List<int> connectedWith;
				public bool loop;
				public Vector2 moveToPointPosition;
				public int startGameBridgeCount;
			}
		}
	}
}
