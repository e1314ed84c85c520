/*
 * Keeps a sign's info panel next to a world position. UpdatePosition converts the position to NGUI
 * coordinates, clamps it and chooses which side the pointer arrow goes, and UpdatePoints sets the
 * text. The child objects are found by name once in the constructor, and the chosen side is cached
 * so the arrows and label move only when it changes.
 */
using UnityEngine;
using CALRALIO.Core;

namespace CALRALIO.Signs
{
	public class SignInfoController
	{
		private Transform singInfo;
		private Transform pointerLeft;
		private Transform pointerRight;
		private UILabel points;

		private ShownPointer shownPointer;

		public SignInfoController(Transform singInfo)
		{
			this.singInfo = singInfo;
			this.pointerLeft = singInfo.FindChildByName("PointerLeft");
			this.pointerRight = singInfo.FindChildByName("PointerRight");
			this.points = singInfo.FindChildByName("Points").GetComponent<UILabel>();
		}

		private void HideGameObject(Transform transform)
		{
			if (transform.gameObject.activeSelf)
			{
				transform.gameObject.SetActive(false);
			}
		}

		private void ShowGameObject(Transform transform)
		{
			if (!transform.gameObject.activeSelf)
			{
				transform.gameObject.SetActive(true);
			}
		}

		public void UpdatePosition(Vector3 position)
		{
			Vector3 dPosition = CALRALIO_Helper.NguiWorldToScreenPoint(singInfo.gameObject, position);

			ShownPointer dShownPointer = ShownPointer.NONE;

			float nguiGetHalfWidth = CALRALIO_Helper.NguiGetHalfWidth(singInfo.gameObject);
			float nguiGetHalfHeight = CALRALIO_Helper.NguiGetHalfHeight(singInfo.gameObject);
			// If x is below 0 it is clamped to 0 with RIGHT; from 0 up to 700, LEFT; above half
			// the width it is clamped with LEFT; otherwise RIGHT. For example, x = 300 gives LEFT
			// with no change.
			if (dPosition.x < 0)
			{
				dShownPointer = ShownPointer.RIGHT;
				dPosition.x = 0;
			}
			else if (dPosition.x < 700)
			{
				dShownPointer = ShownPointer.LEFT;
			}
			else if (dPosition.x > nguiGetHalfWidth)
			{
				dShownPointer = ShownPointer.LEFT;
				dPosition.x = nguiGetHalfWidth;
			}
			else
			{
				dShownPointer = ShownPointer.RIGHT;
			}

			if (dPosition.y < 0)
			{
				dPosition.y = 0;
			}
			else if (dPosition.y > nguiGetHalfHeight - 140)
			{
				dPosition.y = nguiGetHalfHeight - 140;
			}

			singInfo.localPosition = dPosition;

			// shownPointer starts as NONE and every branch above picks LEFT or RIGHT, so the first
			// call always sets the arrows and the label.
			if (shownPointer != dShownPointer)
			{
				if (dShownPointer == ShownPointer.LEFT)
				{
					// LEFT shows the right-hand arrow and moves the points label to x = -175;
					// RIGHT is the mirror case.
					HideGameObject(pointerLeft);
					ShowGameObject(pointerRight);
					points.transform.localPosition = points.transform.localPosition.ModifyReplaceValues(x: - 175);
				}
				else if (dShownPointer == ShownPointer.RIGHT)
				{
					HideGameObject(pointerRight);
					ShowGameObject(pointerLeft);
					points.transform.localPosition = points.transform.localPosition.ModifyReplaceValues(x: 175);
				}
				shownPointer = dShownPointer;
			}
		}

		public void UpdatePoints(string value)
		{
			this.points.text = value;
		}

		public void Destroy()
		{
			// This class is not a MonoBehaviour, so it calls GameObject.Destroy to remove the
			// panel it wraps.
			GameObject.Destroy(singInfo.gameObject);
		}

		private enum ShownPointer
		{
			NONE = 0,
			LEFT = 1,
			RIGHT = 2
		}
	}
}
