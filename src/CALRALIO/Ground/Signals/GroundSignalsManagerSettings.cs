/*
 * Holds the line and circle ground signal prefabs set in the inspector and registers itself as
 * ObjectReferences.groundSignalsManagerSettings on Awake so other code can fetch them.
 */
using UnityEngine;

using CALRALIO.Core;

namespace CALRALIO.Ground.Signals
{
		public class GroundSignalsManagerSettings : MonoBehaviour
		{
				public Transform lineSignalPrefab;
				public Transform circleSignalPrefab;

				private void Awake()
				{
					ObjectReferences.groundSignalsManagerSettings = this;
				}

				public Transform GetLineSignalPrefab()
				{
					return lineSignalPrefab;
				}

				public Transform GetCircleSignalPrefab()
				{
					return circleSignalPrefab;
				}
		}
}
