// Stand-in for UnityEngine.Time (Unity 5.4 API): frame times set by EngineLoop.Frame; deltaTime is the frame's
// time scaled by timeScale (FixedUpdate runs once a frame with the same deltaTime).
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float frameTime)
		{
			deltaTime = frameTime * timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = time = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
