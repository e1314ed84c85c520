// Stand-in for UnityEngine.Random (Unity 5.4 API): random numbers, backed by System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		// EngineLoop.Reset starts the same sequence again, so a test replays the same game.
		internal static void Reset()
		{
			generator = new System.Random(1);
		}

		/// <summary>An int in [min, max): max is excluded; min when min equals max.</summary>
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return generator.Next(min, max);
			return min - generator.Next(min - max);
		}

		/// <summary>A float in [min, max].</summary>
		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}
	}
}
