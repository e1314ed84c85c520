/*
 * Only registers itself as ObjectReferences.buffPointsManagerSettings on Awake.
 */
using UnityEngine;

using CALRALIO.Core;

namespace CALRALIO.Buffs
{
	public class BuffPointsManagerSettings : MonoBehaviour 
	{
		void Awake() {
			ObjectReferences.buffPointsManagerSettings = this;
		}
	}
}
