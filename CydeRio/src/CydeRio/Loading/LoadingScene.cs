using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CydeRio.Loading
{
    /// <summary>
    /// Root of the loading scenes: shows the screenshot of the scene left behind, loads the scene
    /// for SceneLoader.NextScene and stays on top until that scene reports through
    /// SceneLoader.FinishLoading that it is ready.
    /// </summary>
    public class LoadingScene : MonoBehaviour
    {
        [SerializeField]
        private RawImage _screenshot;

        /// <summary>
        /// The puzzle scene is the older game, which has its own in-game loading scene.
        /// </summary>
        public static bool IsLegacyGame
        {
            get { return SceneLoader.NextScene == NextScene.Puzzle; }
        }

        private void Awake()
        {
            SceneLoader.Instance = this;
            DontDestroyOnLoad(gameObject);
            _screenshot.texture = SceneLoader.Screenshot;
        }

        /// <summary>
        /// The scene is named after the NextScene value, e.g. "MainMenu".
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;
            SceneManager.LoadScene(SceneLoader.NextScene.ToString());
            yield return null;
            SceneLoader.InvokeOnLoadedLevel();
        }

        public void Finish()
        {
            Destroy(gameObject);
        }
    }
}
