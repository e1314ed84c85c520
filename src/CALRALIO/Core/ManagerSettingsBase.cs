/*
 * Inspector-assigned settings component whose subclass hook runs on the first Initialize call
 * only.
 */
using UnityEngine;

namespace CALRALIO.Core
{
	public abstract class ManagerSettingsBase : MonoBehaviour
	{
		private bool isInitialized;

		protected abstract void InitializeInherit(GameEngineToken token);

		protected ManagerSettingsBase()
		{
		}

		public void Initialize(GameEngineToken token)
		{
			if(!isInitialized)
            {
				InitializeInherit(token);
			}
			// The flag is set after the hook, so if the hook throws, a later call runs it again.
			isInitialized = true;
		}
	}
}
