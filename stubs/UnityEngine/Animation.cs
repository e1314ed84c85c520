// Stand-in for UnityEngine animation (Unity 5.4 API): Animator, AnimatorStateInfo, AvatarIKGoal. Plain: no controller
// runs; the animator keeps its parameters and the state last played per layer, and moves nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

	public struct AnimatorStateInfo
	{
		private readonly int nameHash;
		private readonly int tagHash;

		internal AnimatorStateInfo(int nameHash, int tagHash) { this.nameHash = nameHash; this.tagHash = tagHash; }

		public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
		public bool IsTag(string tag) { return Animator.StringToHash(tag) == tagHash; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		private readonly Dictionary<int, int> states = new Dictionary<int, int>();

		/// <summary>
		/// Always zero in this stub, unlike Unity, which gives the avatar's root-motion movement
		/// from the last evaluated frame.
		/// </summary>
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Vector3 pivotPosition { get { return transform.position; } }
		public Quaternion rootRotation { get { return transform.rotation; } }

		// Unity hashes names with CRC-32 (IEEE), read as a signed int.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}

		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
		public void SetBool(int id, bool value) { bools[id] = value; }
		public void SetInteger(int id, int value) { ints[id] = value; }
		/// <summary>
		/// The trigger is stored as a true bool and never clears here, unlike Unity, which resets a
		/// trigger once a transition uses it.
		/// </summary>
		public void SetTrigger(int id) { bools[id] = true; }

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { states[layer < 0 ? 0 : layer] = stateNameHash; }

		// No controller: the state has no tag.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			int hash;
			states.TryGetValue(layerIndex, out hash);
			return new AnimatorStateInfo(hash, 0);
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
	}
}
