/*
 * Pooled effect object that, when activated, places itself at a position and then deactivates in
 * one of two ways: after a life timer polled in Update, or, in sprite-animation mode, when a
 * controller borrowed from the spells manager reports its final sprite. The borrowed controller
 * and the isActive flag reported to the pool are held from Activate until Deactivate.
 */
using CALRALIO.Types.SpellAnimationTypes;
using CALRALIO.Core;
using UnityEngine;
using CALRALIO.Core.PoolManager;
using CALRALIO.Types;

namespace CALRALIO.Bullets
{
	public class BulletAnimationDeactivateByTime : MonoBehaviour, IPoolObject
	{
		public float lifeTime;
		public bool useLifeTimerOrSpriteAnimation;
		public SpellAnimationType spellAnimationType;
		public int firstIndex;
		public int lastIndex;
		public float changeDelay;
		CALRALIO_Timer lifeTimer = new CALRALIO_Timer();
		Transform hashTransform;
		GameObject hashGameObject;
		
		bool isActive;
		SimpleSpellController simpleSpellController;
		
		void Deactivate() {
			isActive = false;
			GetGameObject().SetActive (false);
			if (useLifeTimerOrSpriteAnimation) {
				// Unsubscribing before handing the controller back keeps a later reuse of it from
				// calling this object's Deactivate again, where the controller reference would
				// already be null.
				simpleSpellController.OnFinalSpriteShownAction -= ListenerFinalSpriteShownAction;
				simpleSpellController.Deactivate();
				simpleSpellController = null;
			}
		}
		
		public void Activate (Vector3 position, Vector3 moveVector) {
			isActive = true;
			GetGameObject().SetActive(true);
			GetTransform ().localPosition = position;
			lifeTimer.Wait (lifeTime);
			if (useLifeTimerOrSpriteAnimation) {
				simpleSpellController = ObjectReferences.spellsManager.GetSimpleSpellController();
				simpleSpellController.OnFinalSpriteShownAction += ListenerFinalSpriteShownAction;
				simpleSpellController.SetSpellAnimationParameters (spellAnimationType, firstIndex, lastIndex);
				simpleSpellController.SetParent (GetTransform());
				simpleSpellController.SetLocalPosition (Vector3.zero);
				simpleSpellController.SetChangeDelay (changeDelay);
				simpleSpellController.SetSpriteLayer ("SpellsAndBullets");
				// Base angle is -180 for EXPLOSION_FIRE_1 and 90 for every other animation type.
				float x1 = spellAnimationType == SpellAnimationType.EXPLOSION_FIRE_1? -180 : 90;

				float x2 = CALRALIO_Helper.GetAngleBetweenTwoObjects (GetTransform().position, moveVector, GetTransform().position.ModifyAddValues(new Vector3 (0, 0, 1)));
				float x3 = CALRALIO_Helper.GetTurnSideBetweenVectors (moveVector, new Vector3 (0, 0, 1), Vector3.up);
				// The unsigned angle between the move vector and the world z axis takes the sign
				// of the turn side; an angle of 30 with side -1 becomes -30, giving 60 after
				// adding base 90.
				x2 *= x3;
				x2 = x1 + x2.Floor(2);
				simpleSpellController.SetSpriteContainerRotation (ObjectReferences.cameraController.GetTransform().rotation);
				// The sprite container first takes the camera's rotation, then the computed angle
				// about z.
				simpleSpellController.SetSpriteContainerRotation (x2, new Vector3 (0, 0, 1));
				simpleSpellController.SetCurrentFrame (0);
				simpleSpellController.Activate();
			}
		}
		
		void Update() {
			// The timer only ends the effect in timer mode.
			if (!useLifeTimerOrSpriteAnimation && lifeTimer.IfReady()) {
				Deactivate();
			}
		}
		
		void ListenerFinalSpriteShownAction (SimpleSpellController script) {
			Deactivate();
		}

		#region IPoolObject implementation
		
		public GameObject GetGameObject(){
			// Caches the gameObject on first call.
			return hashGameObject?? (hashGameObject = gameObject);
		}
		
		public Transform GetTransform(){
			return hashTransform?? (hashTransform = transform);
		}
		
		public bool PoolIfObjectActive()
		{
			return isActive;
		}
		#endregion
	}
}
