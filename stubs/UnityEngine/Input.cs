// Stand-in for UnityEngine.Input (Unity 5.4 API): Input, Touch, TouchPhase. Plain: there is no touch screen or
// mouse; there are no touches and every axis reads 0.
using System;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
	}
}
