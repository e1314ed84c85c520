/*
 * Base for a UI canvas component that owns the PanelBase components beneath it. Initialize
 * collects every panel in its children, initializes each one, then calls the subclass hook.
 * Enable, Disable and Destroy flip flags so that each hook runs once per state change, and
 * GetPanel searches the collected panels.
 */
using System;
using UnityEngine;

namespace CALRALIO.Core
{
	public abstract class CanvasBase : MonoBehaviour
	{
		private PanelBase[] panels;
		private bool isInitialized;
		private bool isEnable;

		private Transform hashTransform;
		private GameObject hashGameObject;

		protected abstract void InitializeInherit(GameEngineToken token);
		protected abstract void DestroyInherit(GameEngineToken token);

		protected abstract void EnableInherit(GameEngineToken token);
		protected abstract void DisableInherit(GameEngineToken token);

		protected CanvasBase()
		{
		}

		public void Initialize(GameEngineToken token)
		{
			if(!IfInitialized())
			{
				isInitialized = true;
				// The true argument includes inactive children, so hidden panels are still found
				// and initialized.
				panels = GetGameObject().GetComponentsInChildren<PanelBase>(true);
				foreach(PanelBase a in panels)
				{
					a.Initialize(token);
				}
				InitializeInherit(token);
			}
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

		public void Destroy(GameEngineToken token)
		{
			if(IfInitialized())
			{
				isInitialized = false;
				DestroyInherit(token);
			}
		}

		public bool IfEnable()
		{
			return isEnable;
		}

		private bool IfInitialized()
		{
			return isInitialized;
		}

		public Transform GetTransform()
		{
			return hashTransform ?? (hashTransform = transform);
		}

		protected GameObject GetGameObject()
		{
			return hashGameObject ?? (hashGameObject = gameObject);
		}

		/// <summary>
		/// Returns the first collected panel of type T, or null. Panels are only filled by
		/// Initialize, so Initialize must run first.
		/// </summary>
		public T GetPanel<T>() where T:PanelBase
		{
			foreach(PanelBase a in panels)
			{
				if(a is T)
				{
					return (T)Convert.ChangeType(a, typeof(T));
				}
			}

			return null;
		}
	}
}
