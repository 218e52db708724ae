/*
 * Routes scene changes through a loading scene, keeping the target scene and a completion callback
 * in static fields that outlive the load. It can also hold a screenshot of the last frame in the
 * meantime.
 */
namespace CydeRio
{
	using System;
	using System.Collections;
	using UnityEngine.SceneManagement;
	using CydeRio.Loading;
	using UnityEngine;

	public static class SceneLoader
	{
		public static LoadingScene Instance;
		public static Texture2D Screenshot;
		private static Action onLoadedLevel;
		public static NextScene NextScene = NextScene.Puzzle;

		public static IEnumerator CaptureScreen()
		{
			// Reading pixels after the end of the frame captures the fully rendered image; any
			// previous screenshot is freed first.
			yield return new WaitForEndOfFrame();
			DestroyScreenshot();
			Screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			Screenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
			Screenshot.Apply();
			yield break;
		}

		public static void LoadScene(NextScene scene, Action onLoadedLevel)
		{
			SceneLoader.onLoadedLevel = onLoadedLevel;
			NextScene = scene;

			if(LoadingScene.IsLegacyGame)
			{
				SceneManager.LoadScene("loading_scene_ingame");
			}
			else
			{
				SceneManager.LoadScene("LoadingScene");
			}
		}

		public static void InvokeOnLoadedLevel()
		{
			// The callback is kept after it runs, so a second call runs it again until LoadScene
			// replaces it.
			if(onLoadedLevel != null)
			{
				onLoadedLevel();
			}
		}

		public static void FinishLoading()
		{
			DestroyScreenshot();

			if(Instance != null)
			{
				Instance.Finish();
			}

			Resources.UnloadUnusedAssets();
		}

		private static void DestroyScreenshot()
		{
			if(Screenshot != null)
			{
				UnityEngine.Object.Destroy(Screenshot);
				Screenshot = null;
			}
		}
	}
}
