using UnityEngine;

namespace CALRALIO.Ground.Signals {
	/// <summary>
	/// Pooled ground signal line that grows along its rotated up axis and then either deactivates
	/// or shrinks while sliding forward. Setters return this so they can be chained.
	/// </summary>
	public class GroundSignalController : CALRALIO.Core.PoolManager.IPoolObject {

		//private

		private Transform hashTransform = null;

		private SpriteRenderer hashSpriteRenderer = null;

		private GameObject hashMainModelGameObject = null;

		private GameObject hashGameObject;

		private BehaviourType behaviourType;

		private CurrentBehaviourType currentBehaviourType;

		private Vector3 scaleChangeVector;

		private Vector3 moveVector;

		private float speed;

		private float angle;

		//условия увеличения
		private float increaseUpTo = 1;

		//условия уменьшения
		private float reduceUpTo = 0.02f;

		private bool isZoneRangeOut = false;

		private bool isZoneRangeOutTooFar = false;

		private ZoneRangeOutSide zoneRangeOutSide;

		private float zoneWidth = 100;

		private float zoneLength = 100;

		//коэфицент растяжения линии в момент вызова. 
		//должно быть немного дольше сто бэкраунд не прорисовался
		private float lineLengthFactor = 1.1f;

		private bool isActive = false;

		//public

		public event LineControllerAction OnReduceStartedAction;

		public event LineControllerAction OnActivateAction;

		public event LineControllerAction OnDeactivateAction;

		public void Activate(Vector3 position, float speed) {
			
			isActive = true;

			this.speed = speed;

			isZoneRangeOut = false;

			isZoneRangeOutTooFar = false;

			GetGameObject().SetActive(true);

			GetTransform().localPosition = position;

			//переданем экземпляр класса

			if (OnActivateAction != null) {
				OnActivateAction(this);
			}
		}

		public void Deactivate() {
			
			isActive = false;
			
			GetGameObject().SetActive(false);
			
			if (OnDeactivateAction != null) {
				OnDeactivateAction(this);
			}
		}

		public void Update() {
			
			switch (currentBehaviourType) {
			
			case CurrentBehaviourType.INCREASE:
				
				GetTransform().localScale = GetTransform().localScale.ModifyAddValues(scaleChangeVector * Time.deltaTime * speed);//увеличить
				
				CheckBordersCollision();
				
				//новый размер:
				Vector3 newScale = GetTransform().localScale;
				
				// The grow phase ends on reaching increaseUpTo in y or when the line's first point
				// has crossed the zone edge, whichever happens first.
				if (newScale.y >= increaseUpTo || IfZoneRangeOut()) {
					
					switch (behaviourType) {
					
					default:
						
						Deactivate();
						
						break;
					
					case BehaviourType.INCREASE_AND_REDUCE_WITH_FORWARD_MOVE:
						
						// Only the move-forward behaviour switches to shrinking; plain INCREASE
						// and any other type deactivate at the peak.
						currentBehaviourType = CurrentBehaviourType.REDUCE;//переходим в состояние уменьшения
						
						if (OnReduceStartedAction != null) {
							OnReduceStartedAction(this);
						}
						
						break;
					}
				}
				
				break;
			
			case CurrentBehaviourType.REDUCE:
				
				// Scaled by speed once here, so the position step and the scale step both advance
				// at the same rate per frame.
				float deltaTime = Time.deltaTime * speed;
				
				GetTransform().localScale = GetTransform().localScale.ModifyAddValues(-scaleChangeVector * Time.deltaTime * speed);
				
				if (behaviourType == BehaviourType.INCREASE_AND_REDUCE_WITH_FORWARD_MOVE) {
					
					// Moving by lineLengthFactor times the shrink rate keeps the far end roughly
					// fixed while the near end catches up, so the line appears to slide off.
					GetTransform().localPosition = GetTransform().localPosition.ModifyAddValues(moveVector * deltaTime * lineLengthFactor);
				}
				
				// With the default reduceUpTo of 0.02 the line is hidden before its y scale
				// reaches zero or turns negative.
				if (GetTransform().localScale.y <= reduceUpTo) {
					
					Deactivate();
				}
				
				break;
			}
		}

		/// <summary>
		/// Sets the out-of-range flags only; they are cleared again in Activate for isZoneRangeOut
		/// and isZoneRangeOutTooFar.
		/// </summary>
		private void CheckBordersCollision() {
			
			//начало линии:
			
			Vector3 firsePoint = GetFirstPoint();
			
			// The direction is floored to one decimal so a tiny component left over from rotation
			// counts as zero and does not trigger a side check.
			float angleMovementX = FloatExtensions.Floor(moveVector.x, 1);
			float angleMovementZ = FloatExtensions.Floor(moveVector.z, 1);
			
			if (angleMovementX != 0) {
				
				// The zone is centred on the local origin: x must stay within plus or minus
				// zoneWidth, z within plus or minus zoneLength. Example: with zoneWidth 100, a
				// first point at x 101.5 moving right sets RIGHT and also too far.
				if (angleMovementX > 0 && firsePoint.x > zoneWidth) {
					
					isZoneRangeOut = true;
					zoneRangeOutSide = ZoneRangeOutSide.RIGHT;
					
					//если углубились дальше чем на единицу, то больше так глубоко не нужно иначе много времени на обработку всех линий:
					if (firsePoint.x > zoneWidth + 1) {
						
						isZoneRangeOutTooFar = true;
					}
				}
				
				if (angleMovementX < 0 && firsePoint.x < -zoneWidth) {
					
					isZoneRangeOut = true;
					zoneRangeOutSide = ZoneRangeOutSide.LEFT;
					
					//если углубились дальше чем на единицу, то больше так глубоко не нужно иначе много времени на обработку всех линий:
					if (firsePoint.x < -zoneWidth - 1) {
						
						isZoneRangeOutTooFar = true;
					}
				}
			}
			
			if (angleMovementZ != 0) {
				
				if (angleMovementZ > 0 && firsePoint.z > zoneLength) {
					
					isZoneRangeOut = true;
					zoneRangeOutSide = ZoneRangeOutSide.TOP;
					
					//если углубились дальше чем на единицу, то больше так глубоко не нужно иначе много времени на обработку всех линий:
					if (firsePoint.z > zoneLength + 1) {
						
						isZoneRangeOutTooFar = true;
					}
				}
				
				if (angleMovementZ < 0 && firsePoint.z < -zoneLength) {
					
					isZoneRangeOut = true;
					zoneRangeOutSide = ZoneRangeOutSide.BOTTOM;
					
					//если углубились дальше чем на единицу, то больше так глубоко не нужно иначе много времени на обработку всех линий:
					if (firsePoint.z < -zoneLength - 1) {
						
						isZoneRangeOutTooFar = true;
					}
				}
			}
		}

		/// <summary>
		/// необходимо если сигналы создаваемые из префаба, важно чтобы не пуллинг, а именно создаваемые объекты
		/// Устанавливается при старте
		/// </summary>
		/// <returns>The signal game object.</returns>
		/// <param name="value">Value.</param>
		public GroundSignalController SetSignalGameObject(Transform value) {
			// Must be called before any other setter that touches the transform, because
			// GetTransform and GetGameObject only return these cached values.
			hashTransform = value;
			hashGameObject = value.gameObject;
			return this;
		}

		public GroundSignalController SetSpeed(float value) {
			speed = value;
			return this;
		}

		/// <summary>
		/// устанавливается при старте
		/// доступно с версии 0.2.8
		/// </summary>
		/// <param name="value">Value.</param>
		public GroundSignalController SetIncreaseUpTo(float value) {
			increaseUpTo = value;
			return this;
		}

		/// <summary>
		/// Устанавливается при старте
		/// доступно с версии 0.2.8
		/// </summary>
		/// <param name="value">Value.</param>
		public GroundSignalController SetReduceUpTo(float value) {
			reduceUpTo = value;
			return this;
		}

		/// <summary>
		/// Устанавливается при старте
		/// доступно с версии 0.2.8
		/// </summary>
		/// <returns>The zone range.</returns>
		/// <param name="zoneWidth">Zone width.</param>
		/// <param name="zoneLength">Zone length.</param>
		public GroundSignalController SetZoneRange(float zoneWidth, float zoneLength) {
			
			this.zoneWidth = zoneWidth;
			this.zoneLength = zoneLength;
			
			return this;
		}

		public GroundSignalController SetScaleChangeVector(Vector3 scaleChangeVector, float angle) {
			
			//сначала переворачиваем объект
			this.scaleChangeVector = new Vector3(scaleChangeVector.x, scaleChangeVector.z, scaleChangeVector.y);
			
			// About a 90 degree tilt around x that lays the sprite flat; the values are not
			// normalised, so Unity works with them as given.
			GetTransform().localRotation = new Quaternion(0.7f, 0, 0, 0.7f);
			
			//вращаем вокруг своей оси
			GetTransform().Rotate(new Vector3(0, 0, 1), -angle);
			
			// Read after rotating, so the move direction follows the requested angle.
			moveVector = GetTransform().up;
			
			this.angle = angle;
			
			return this;
		}

		public float GetAngle() {
			return angle;
		}

		public bool IfZoneRangeOut() {
			return isZoneRangeOut;
		}

		public bool IfZoneRangeOutTooFar() {
			return isZoneRangeOutTooFar;
		}

		//доступно с версии 0.2.8
		public ZoneRangeOutSide GetZoneRangeOutSide() {
			return zoneRangeOutSide;
		}

		public GroundSignalController SetBehaviourType(BehaviourType value) {
			
			behaviourType = value;
			
			// Sets the starting phase, so call this again before each reuse of a pooled signal.
			switch (value) {
			
			case BehaviourType.INCREASE:
				currentBehaviourType = CurrentBehaviourType.INCREASE;
				break;
			
			case BehaviourType.INCREASE_AND_REDUCE_WITH_FORWARD_MOVE:
				currentBehaviourType = CurrentBehaviourType.INCREASE;
				break;
			
			case BehaviourType.REDUCE:
				currentBehaviourType = CurrentBehaviourType.REDUCE;
				break;
			}
			
			return this;
		}

		public GroundSignalController SetScale(Vector3 value) {
			GetTransform().localScale = value;
			return this;
		}

		public Vector3 GetFirstPoint() {
			
			Vector3 localScale = GetTransform().localScale;
			
			// The line's tip: position plus its current length along the move direction, stretched
			// by lineLengthFactor. Example: scale y 2 and move (1,0,0) give x offset 2.2.
			return GetTransform().localPosition.ModifyAddValues(localScale.y * moveVector.x * lineLengthFactor, 0, localScale.y * moveVector.z * lineLengthFactor);
		}

		public Vector3 GetMoveVector() {
			return moveVector;
		}

		public Transform GetTransform() {
			return hashTransform;
		}

		public SpriteRenderer GetSpriteRenderer() {
			return hashSpriteRenderer ?? (hashSpriteRenderer = GetMainModelGameObject().GetComponent<SpriteRenderer>() as SpriteRenderer);
		}

		public GameObject GetMainModelGameObject() {
			// Throws if there is no child named "MainModel".
			return hashMainModelGameObject ?? (hashMainModelGameObject = (GetTransform().FindChildByName("MainModel") as Transform).gameObject);
		}

		public GameObject GetGameObject() {
			return hashGameObject;
		}

		public bool PoolIfObjectActive() {
			return isActive;
		}

		public enum BehaviourType {
			INCREASE,
			INCREASE_AND_REDUCE_WITH_FORWARD_MOVE,
			REDUCE
		}

		enum CurrentBehaviourType {
			INCREASE,
			REDUCE
		}

		public delegate void LineControllerAction(GroundSignalController lineController);

		//доступно с версии 0.2.8
		//в какую сторону пробита зона
		public enum ZoneRangeOutSide {
			LEFT, RIGHT, TOP, BOTTOM
		}
	}
}
