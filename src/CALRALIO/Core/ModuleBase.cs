/*
 * Base class for engine-created modules, matching ManagerBase but passing the token to every hook
 * and adding Save. Enable and Disable run their hook only on a state change. Update, FixedUpdate
 * and Save forward directly, so callers must check IfEnable themselves.
 */
using UnityEngine;

namespace CALRALIO.Core
{
	public abstract class ModuleBase
	{
		private bool isEnable;

		protected abstract void EnableInherit(GameEngineToken token);
		protected abstract void DisableInherit(GameEngineToken token);

		protected abstract void UpdateInherit(GameEngineToken token);
		protected abstract void FixedUpdateInherit(GameEngineToken token);

		protected abstract void SaveInherit(GameEngineToken token);

		protected ModuleBase()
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

		public void Enable(GameEngineToken token)
		{
			if(!IfEnable())
			{
				isEnable = true;
				EnableInherit(token);
			}
		}

		public void Disable(GameEngineToken token)
		{
			if(IfEnable())
			{
				isEnable = false;
				DisableInherit(token);
			}
		}

		/// <summary>
		/// Runs the save hook regardless of the enabled flag.
		/// </summary>
		public void Save(GameEngineToken token)
		{
			SaveInherit(token);
		}

		public bool IfEnable()
		{
			return isEnable;
		}
	}
}
