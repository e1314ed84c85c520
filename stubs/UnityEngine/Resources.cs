// Stand-in for UnityEngine.Resources (Unity 5.4 API). The game's art and audio are not here: Load<T> gives a blank
// placeholder asset of type T named after the file, the same object for the same path until it is unloaded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			string key = typeof(T).FullName + ":" + path;
			Object asset;
			if (!loaded.TryGetValue(key, out asset))
			{
				asset = (Object)Activator.CreateInstance(typeof(T), true);
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
				loaded[key] = asset;
			}
			return (T)asset;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in loaded)
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					loaded.Remove(pair.Key);
					break;
				}
			}
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(null) { isDone = true, progress = 1f }; }
	}
}
