using UnityEngine;
using Xunit;

// The game keeps its state in statics (ObjectReferences, singletons), as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LauncherTests
{
	[Fact]
	public void J1_LaunchShowsTheLoaderUnderTheCanvasAndActivatesTheMainMenu()
	{
		EngineLoop.Reset();
		GameObject root = Launcher.BuildLauncherScene();
		Transform canvas = root.transform.Find("CanvasInterface");

		EngineLoop.Frame();
		Assert.Equal(1, canvas.childCount);
		Assert.NotNull(canvas.GetChild(0).GetComponent<PanelSceneLoaderController>());
		Assert.Equal("Launcher", Application.loadedLevelName);

		Assert.True(Launcher.RunUntilMainMenu(2000));
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Launcher", SceneLoaderObject.GetInstance().prevSceneName);
		Assert.True(root == null);
	}
}
