/*
 * Keeps a ground piece's ambient signal zones in step with the camera. Start copies the ground's
 * world Y into every zone. FixedUpdate, held back by a timer, lets each zone take ten pooled
 * random signals when the camera nears its rectangle and release them when it leaves. Activate
 * restarts the timer before enabling the object, and Deactivate releases every zone's signals
 * before disabling it.
 */
using UnityEngine;
using System.Collections.Generic;
using CALRALIO.Core;
using CALRALIO.Ground.Signals;

public class GroundController : MonoBehaviour {
	//зона при которой земля может быть видимой, если за зоной, то земля становится неактивной
	[Header("Зона при которой земля может быть видима:")]
	public Vector2 startPoint;
	public Vector2 endPoint;
	
	//resources

	[Header("Для редактора:")]
	//необходим для расширение зоны, при котором можно быдет увидить землю, нужен для создания анимации
	public bool enableExtraExpender = false;
	
	[Header("Сигналы:")]
	public SignalsZone[] signalsZones;

	//private

	private Transform hashTransform = null;

	private GameObject hashGameObject = null;

	private CALRALIO_Timer updateSignals = new CALRALIO_Timer();

	private float updateSignalsDelay = 1f;

	//public

	void Start () {
		
		//устанавливаем начальные значения, 
		//в зоне есть собственный y, сигналы должны быть на один уровне
		foreach (SignalsZone signalsZone in signalsZones) {
			
			signalsZone.SetPositionY (GetPosition ().y);
		}
	}

	void FixedUpdate () {
		
		// The timer is rearmed before the loop, which gives one zone pass per delay, so with the
		// default 1 second a camera move can be noticed up to a second late.
		if (updateSignals.IfReady ()) {
			
			updateSignals.Wait (updateSignalsDelay);
			
			foreach (SignalsZone zone in signalsZones) {
				
				zone.Update ();
			}
		}
	}

	public void Activate() {
		
		// The guard keeps repeated calls on an active ground from resetting the delay.
		if (!IfActive ()) {
			
			//при переходит княдой зоне даем отсрочку на проверку сигнала
			updateSignals = new CALRALIO_Timer ().Wait (updateSignalsDelay);
			
			GetGameObject ().SetActive (true);
		}
	}

	public void Deactivate() {
		
		// The signals are deactivated first, then the ground object itself.
		if (IfActive ()) {
			
			foreach (SignalsZone zone in signalsZones) {
				
				zone.Deactivate();
			}
			
			GetGameObject ().SetActive (false);
		}
	}

	public bool IfActive() {
		return GetGameObject().activeSelf;
	}

	public Transform GetTransform() {
		return hashTransform ?? (hashTransform = transform);
	}

	public GameObject GetGameObject() {
		return hashGameObject ?? (hashGameObject = gameObject);
	}

	public Vector3 GetPosition() {
		return GetTransform ().position;
	}

	public Vector2 GetStartPoint() {
		return startPoint;
	}

	public Vector2 GetEndPoint() {
		return endPoint;
	}

	public SignalsZone[] GetSignalsZones() {
		return signalsZones;
	}

	[System.Serializable]
	public class SignalsZone {
	
		public Vector2 startPoint;

		public Vector2 endPoint;

		public float positionY;
		
		//resources
		private List<GroundSignalsDefaultRandom> groundSignalsDefaultRandoms = new List<GroundSignalsDefaultRandom>();
		
		//public
		
		public Vector2 GetStartPoint() {
			return startPoint;
		}
		
		public Vector2 GetEndPoint() {
			return endPoint;
		}

		internal float SetPositionY(float value) {
			return positionY = value;
		}

		internal void Update() {
			
			if (ObjectReferences.cameraController == null) {
				return;
			}
			
			Vector3 cameraPosition = ObjectReferences.cameraController.GetPosition();
			
			// The 15-unit margin widens the rectangle on every side, so signals appear a little
			// before the camera arrives and stay through a short overshoot.
			if (IfInZone(cameraPosition, 15)) {
				
				// Signals are created only while the list is empty, so staying in range keeps the
				// same ten, and Deactivate empties the list so the next entry makes a fresh set.
				if (groundSignalsDefaultRandoms.Count == 0) {
					
					//создаем сигналы, один вызовется раз за указаное время:
					for (int i = 0; i < 10; i++) {
						
						GroundSignalsDefaultRandom signal = ObjectReferences.groundSignalsManager.GetAnimationPoolContainer<GroundSignalsDefaultRandom>().GetObject();
						// Each signal gets the zone centre and half extents, each passed through
						// Floor(2): startPoint (0,0) and endPoint (20,10) give centre (10,
						// positionY, 5) with half extents 10 and 5.
						signal.Activete(new Vector3(((startPoint.x + endPoint.x) / 2).Floor(2), positionY, ((startPoint.y + endPoint.y) / 2).Floor(2)), ((endPoint.x - startPoint.x) / 2).Floor(2), ((endPoint.y - startPoint.y) / 2).Floor(2));
						
						groundSignalsDefaultRandoms.Add(signal);
					}
				}
				
			} else {
				
				Deactivate();
			}
		}

		public bool IfInZone (Vector3 position, float extraExpander) {
			
			float x = position.x;
			// The zone's Vector2 y is compared with world z, position.y is ignored, and both
			// bounds are inclusive.
			float y = position.z;
			
			float startPointX = GetStartPoint().x - extraExpander;
			float endPointX = GetEndPoint().x + extraExpander;
			
			float startPointY = GetStartPoint().y - extraExpander;
			float endPointY = GetEndPoint().y + extraExpander;
			
			if ( ( x >= startPointX && x <= endPointX) && (y >= startPointY && y <= endPointY))  {
				return true;
			} else {
				return false;
			}
		}

		internal void Deactivate() {
			if (groundSignalsDefaultRandoms.Count != 0) {
				foreach (GroundSignalsDefaultRandom signal in groundSignalsDefaultRandoms) {
					signal.Deactivete ();
				}
				
				// A new list replaces the old one and drops the references to the released
				// signals.
				groundSignalsDefaultRandoms = new List<GroundSignalsDefaultRandom>();
			}
		}
	}
}
