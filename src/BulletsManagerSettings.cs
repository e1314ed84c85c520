/*
 * Tracks live bullets and helps them steer. Bullets add and remove themselves from a shared list,
 * travel time to a humanoid comes from distance and speed, and ChangeTarget picks which active
 * humanoid a bullet should chase. The instance registers itself in ObjectReferences on Awake.
 */
using System.Collections.Generic;

using CALRALIO.Core;
using CALRALIO.Humanoid;
using CALRALIO.Bullets;

using UnityEngine;


public class BulletsManagerSettings : MonoBehaviour {
	private List<BulletController> bulletControllers = new List<BulletController>();
		
	void Awake() {
		ObjectReferences.bulletsManagerSettings = this;
	}

	public void AddBulletController(BulletController bulletController){
		bulletControllers.Add(bulletController);
	}
	
	public void RemoveBulletController(BulletController bulletController){
		bulletControllers.Remove(bulletController);
	}
	
	public List<BulletController> GetBulletControllers(){
		return bulletControllers;
	}
	
	public float BulletControllerInteractionTime(HumanoidController humanoidController, BulletController bulletController){
		float distance = Vector3.Distance(humanoidController.GetPosition(), bulletController.GetPosition());
		// Travel time is distance over speed, e.g. 10 units at speed 5 gives 2; a speed of zero
		// yields float infinity, or NaN when the distance is also zero.
		return distance / bulletController.GetMoveSpeed();
	}
	
	public HumanoidController ChangeTarget(HumanoidController currentTarget, BulletController bulletController) {
		HumanoidController botController = null;
		float botDistance = 0;
		
		foreach (HumanoidController hc in ObjectReferences.humanoidManagerSettings.GetAllActiveHumanoidControllers()) {
			if (hc != currentTarget) {
				float temp = (hc.GetPosition () - bulletController.GetPosition ()).sqrMagnitude;
				// Finds the nearest active humanoid other than the current target by squared
				// distance. When there is none, botController stays null, and with a null current
				// target that null is what gets returned.
				if (null == botController || temp < botDistance) {
					botController = hc;
					botDistance = temp;
				}
			}
		}
		
		if (currentTarget != null){
			float temp = (currentTarget.GetPosition() - bulletController.GetPosition()).sqrMagnitude;
			
			if (botController != null && botDistance < temp){
				return botController;
			}else{
				if (botController != null){
					float angle = CALRALIO_Helper.GetAngleBetweenTwoObjects(bulletController.GetPosition().ModifyReplaceValues(y: botController.GetPosition().y), bulletController.GetMoveVector(), botController.GetPosition());
					// botDistance is a squared distance, so the limit 50 means a real distance
					// under about 7.07 units.
					if (angle < 50 && botDistance < 50){
						return botController;
					}
				}
				return currentTarget;
			}
		}else{
			return botController;
		}
	}
}
