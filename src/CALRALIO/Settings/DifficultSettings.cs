/*
 * Reads and writes the difficulty as an int pref, cast to PrefsKeys.Difficult; when none is stored
 * the value 2 is used, and the instance registers itself on Awake.
 */
using UnityEngine;

using CALRALIO.Core;

namespace CALRALIO.Settings
{
	public class DifficultSettings : MonoBehaviour
	{
		private void Awake()
		{
			ObjectReferences.difficultSettings = this;
		}

		public PrefsKeys.Difficult GetCurrentDifficultySettings()
		{
			return (PrefsKeys.Difficult)PrefsObject.GetInstance().GetPref<int>(PrefsKeys.GetKey(PrefsKeys.ClassType.DIFFICULT, "value"), 2);
		}
		
		public void SetDifficultySettings(PrefsKeys.Difficult value)
		{
			PrefsObject.GetInstance().SetPref(PrefsKeys.GetKey(PrefsKeys.ClassType.DIFFICULT, "value"), (int)value);
		}
	}
}
