/*
 * Base component for a panel found and initialized by its parent canvas. Initialize and Destroy,
 * and Enable and Disable, are flag-guarded pairs whose hooks run once per state change, so a
 * destroyed panel can be initialized again. Transform, RectTransform and GameObject lookups are
 * cached after the first call.
 */
using UnityEngine;

namespace CALRALIO.Core
{
	public abstract class PanelBase : MonoBehaviour
	{
		private bool isEnable;
		private bool isInitialized;

		private Transform hashTransform;
		private RectTransform hashRectTransform;
		private GameObject hashGameObject;

		protected abstract void InitializeInherit(GameEngineToken token);
		protected abstract void DestroyInherit(GameEngineToken token);

		protected abstract void EnableInherit();
		protected abstract void DisableInherit();

		protected PanelBase()
		{
		}

		public void Initialize(GameEngineToken token)
		{
			if(!IfInitialized())
			{
				// The flag is set before the hook runs, so a call to Initialize from inside the
				// hook does nothing.
				isInitialized = true;
				InitializeInherit(token);
			}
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

		public RectTransform GetRectTransform()
		{
			return hashRectTransform ?? (hashRectTransform = GetComponent<RectTransform>());
		}

		public GameObject GetGameObject()
		{
			return hashGameObject ?? (hashGameObject = gameObject);
		}
	}
}
