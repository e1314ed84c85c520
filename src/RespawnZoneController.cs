/*
 * A Unity component that marks a team's respawn area. GetRandomPosition picks a point inside a
 * rectangle centred on the object's position. The rectangle reaches zoneWidth along x and
 * zoneLength along z on each side, and the height y is kept unchanged.
 */
using UnityEngine;
using CALRALIO.Core;


public class RespawnZoneController : MonoBehaviour {

	[SerializeField]
	public float zoneWidth, zoneLength;
	[SerializeField]
	public int team;

	private Transform hashTransform;
	private GameObject hashGameObject;

	public Vector3 GetPosition() {
		return GetTransform().position;
	}
	public Vector3 GetRandomPosition() {
		Vector3 position = GetPosition();
		// The zone spans twice each value. For example, with position (10, 0, 5), width 2 and
		// length 3, x falls in 8 to 12 and z in 2 to 8.
		return new Vector3(Random.Range(position.x - GetZoneWidth(), position.x + GetZoneWidth()), position.y, Random.Range(position.z - GetZoneLength(), position.z + GetZoneLength()));
	}

	public float GetZoneWidth() {
		return zoneWidth;
	}
	public float GetZoneLength() {
		return zoneLength;
	}
	public int GetTeam() {
		return team;
	}

		////////////////
		//// ОБЩИЕ ////
		////////////////

	public Transform GetTransform() {
		// The transform is looked up on the first call and reused on later calls.
		return hashTransform ?? (hashTransform = transform);
	}

	public GameObject GetGameObject() {
		return hashGameObject ?? (hashGameObject = gameObject);
	}
}
