/*
 * Exposes the serialized child containers and scrolls containerRoot toward a target position,
 * watching for the motion stalling. ScrollContainerTo starts the move at speed 1600 and records
 * the starting distance to the target. Every frame, Update ends the task once the mover stops. It
 * also ends the task, stopping the mover explicitly, when the distance fails to shrink by more
 * than 2 units for more than 10 consecutive frames.
 */
using UnityEngine;
using UnityEngine.UI;
using CALRALIO;
using CALRALIO.Core;

namespace CALRALIO.MainScene
{
    public class PanelMoveToPoints : PanelBase
    {
		[SerializeField] private Transform panelBridges = null;
		[SerializeField] private Transform panelPoints = null;
		[SerializeField] private Transform panelAvatars = null;
		[SerializeField] private Transform panelCards = null;
		[SerializeField] private RectTransform containerRoot = null;
		[SerializeField] private ScrollRect containerScrollRect = null;

		private MoveTo3DUI hashScrollContainer = null;
		/// <summary>
		/// Marks a scroll as in progress; only Update polls it.
		/// </summary>
		private bool taskScrollContainerTo = false;
		private Vector2 scrollContainerTo = Vector2.zero;
		/// <summary>
		/// Smallest distance to the target seen so far; it is updated only when progress exceeds 2
		/// units.
		/// </summary>
		private float scrollContainerToPrevDist = 0.0f;
		private int scrollContainerToPrevDistTheSameTimes = 0;



		protected override void InitializeInherit(GameEngineToken token)
		{
		}

		protected override void DestroyInherit(GameEngineToken token)
		{
		}

		private void Update()
		{
			if (taskScrollContainerTo == true)
			{
				// The task is cleared here, but this frame's stall check below still runs.
				if (GetScrollContainerMoveTo3D().IfMoveing() == false)
				{
					taskScrollContainerTo = false;
				}

				float dist = Vector2.Distance(GetScrollContainerMoveTo3D().GetTransform().anchoredPosition, scrollContainerTo);
				// Example: with a best distance of 100, a distance of 99 counts as a stall because
				// 99 + 2 > 100, while 97 counts as progress, becomes the new best and resets the
				// counter. The eleventh consecutive stall stops the move.
				if (dist + 2.0f > scrollContainerToPrevDist)
				{
					if (++scrollContainerToPrevDistTheSameTimes > 10)
					{
						GetScrollContainerMoveTo3D().MoveToStop();
						taskScrollContainerTo = false;
					}
				}
				else
				{
					scrollContainerToPrevDist = dist;
					scrollContainerToPrevDistTheSameTimes = 0;
				}
			}
		}

		protected override void EnableInherit()
		{
			GetGameObject().SetActive(true);
		}

		protected override void DisableInherit()
		{
			GetGameObject().SetActive(false);
		}



		public Transform GetPanelBridges()
		{
			return panelBridges;
		}

		public Transform GetPanelPoints()
		{
			return panelPoints;
		}

		public Transform GetPanelAvatars()
		{
			return panelAvatars;
		}

		public Transform GetPanelCards()
		{
			return panelCards;
		}

		public RectTransform GetContainerRoot()
		{
			return containerRoot;
		}

		public void ScrollContainerTo(Vector2 scrollTo)
		{
			GetScrollContainerMoveTo3D().MoveToStart(scrollTo, 1600.0f, true, false);
			scrollContainerTo = scrollTo;
			taskScrollContainerTo = true;
			scrollContainerToPrevDistTheSameTimes = 0;
			// The baseline is measured after the move has started, from the container's current
			// position.
			scrollContainerToPrevDist = Vector2.Distance(GetScrollContainerMoveTo3D().GetTransform().anchoredPosition, scrollContainerTo);
		}

		private MoveTo3DUI GetScrollContainerMoveTo3D()
		{
			if (hashScrollContainer == null) hashScrollContainer = GetContainerRoot().GetComponent<MoveTo3DUI>();
			if (hashScrollContainer == null) hashScrollContainer = GetContainerRoot().gameObject.AddComponent<MoveTo3DUI>();
			return hashScrollContainer;
		}

		public ScrollRect GetContainerScrollRect()
		{
			return containerScrollRect;
		}
	}
}
