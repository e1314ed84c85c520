// The start: does the Unity engine's part of starting the game and no more. It makes the Launcher
// scene's root object (its GameEngine, the CanvasInterface and the SceneLoaderSettings with the
// loader panel prefab), sets their serialized fields as the editor would, then drives the engine
// stand-in's frames and prints what the game logs and each scene switch, until the launcher has
// loaded the main menu scene.
using System;
using UnityEngine;
using UnityEngine.UI;
using CALRALIO.Core;
using CALRALIO.LauncherScene;
using CALRALIO.MainScene;

public static class Launcher
{
	public static GameObject BuildLauncherScene()
	{
		// The loader panel prefab: the game's own PanelSceneLoaderController with its four Images.
		GameObject prefab = EngineLoop.NewPrefab("PanelSceneLoader");
		prefab.AddComponent<RectTransform>();
		PanelSceneLoaderController panel = prefab.AddComponent<PanelSceneLoaderController>();
		foreach(string field in new[] { "substrateLvl1", "substrateLvl2", "progressbarBack", "progressbarFront" })
		{
			GameObject image = new GameObject(field);
			image.transform.SetParent(prefab.transform);
			EngineLoop.SetField(panel, field, image.AddComponent<Image>());
		}

		GameObject root = new GameObject("GameEngine");
		root.SetActive(false);
		GameObject canvas = new GameObject("CanvasInterface");
		canvas.AddComponent<RectTransform>();
		canvas.transform.SetParent(root.transform);
		SceneLoaderSettings settings = root.AddComponent<SceneLoaderSettings>();
		EngineLoop.SetField(settings, "panelSceneLoaderPrefab", prefab.GetComponent<RectTransform>());
		CALRALIO.LauncherScene.GameEngine engine = root.AddComponent<CALRALIO.LauncherScene.GameEngine>();
		EngineLoop.SetField(engine, "canvases", new CanvasBase[] { canvas.AddComponent<CanvasInterface>() });
		EngineLoop.SetField(engine, "settings", new ManagerSettingsBase[] { settings });
		root.SetActive(true);
		return root;
	}

	/// <summary>Runs frames until the main menu scene is active; false if it is not within maxFrames.</summary>
	public static bool RunUntilMainMenu(int maxFrames)
	{
		for(int i = 0; i < maxFrames; i++)
		{
			EngineLoop.Frame();
			if(Application.loadedLevelName == SceneLoaderObject.GetInstance().mainMenuSceneName)
			{
				return true;
			}
		}
		return false;
	}

	public static int Main()
	{
		EngineLoop.SceneLoaded += name => Console.WriteLine("scene activated: " + name);
		Console.WriteLine("scene: " + Application.loadedLevelName);
		BuildLauncherScene();
		bool loaded = RunUntilMainMenu(2000);
		Console.WriteLine(loaded ? "the launcher loaded the main menu scene" : "the main menu scene was not activated");
		return loaded ? 0 : 1;
	}
}
