// Stand-in for UnityEngine.Application, AsyncOperation and QualitySettings (Unity 5.4 API): the loaded scene's name and
// scene loads. A scene holds no content here: loading one unloads the old scene's objects (see EngineLoop).
namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "Launcher";
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Switches at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineLoop.levelToLoad = name; }

		public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.loading = new AsyncOperation(name); }

		internal static void Reset()
		{
			loadedLevelName = "Launcher";
			targetFrameRate = -1;
			QualitySettings.vSyncCount = 1;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal readonly string level;
		internal int steps;
		internal bool armed;

		internal AsyncOperation(string level) { this.level = level; }

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
