/*
 * Plain base class for engine-created managers. Enable and Disable act only on a state change and
 * run the subclass hook once each time. Update and FixedUpdate forward unconditionally, leaving
 * the enabled check to the caller.
 */
using UnityEngine;

namespace CALRALIO.Core
{
	public abstract class ManagerBase
	{
		private bool isEnable;

		protected abstract void EnableInherit();
		protected abstract void DisableInherit();

		protected abstract void UpdateInherit(GameEngineToken token);
		protected abstract void FixedUpdateInherit(GameEngineToken token);

		protected ManagerBase()
		{
		}

		public void Update(GameEngineToken token)
		{
			UpdateInherit(token);
		}

		public void FixedUpdate(GameEngineToken token)
		{
			FixedUpdateInherit(token);
		}

		public void Enable()
		{
			if(!IfEnable())
			{
				isEnable = true;
				EnableInherit();
			}
		}

		public void Disable()
		{
			if(IfEnable())
			{
				isEnable = false;
				DisableInherit();
			}
		}

		public bool IfEnable()
		{
			return isEnable;
		}
	}
}
