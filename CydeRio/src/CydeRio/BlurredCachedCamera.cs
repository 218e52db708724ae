using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    /// <summary>
    /// Draws the main menu once into a texture and shows that copy blurred behind an overlay, so
    /// the live menu canvas can sleep until the overlay closes.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class BlurredCachedCamera : MonoBehaviour
    {
        [SerializeField]
        private RawImage _blurredImage;

        [SerializeField]
        private Material _blurMaterial;

        private Camera _camera;

        public RenderTexture CachedTexture { get; private set; }

        public void Initialize()
        {
            _camera = GetComponent<Camera>();
            _camera.enabled = false;
            CachedTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
            _camera.targetTexture = CachedTexture;
            _blurredImage.texture = CachedTexture;
            _blurredImage.material = _blurMaterial;
            _blurredImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// The menu is drawn only when its canvas is still live; closing the overlay turns the
        /// canvas on again (MainMenuOverlay).
        /// </summary>
        public void EnableBlur(bool enable = true)
        {
            GameObject menuCanvas = MainMenu.Instance.MainMenuCanvas.gameObject;
            if (enable && menuCanvas.activeSelf)
            {
                _camera.Render();
                menuCanvas.SetActive(false);
            }
            _blurredImage.gameObject.SetActive(enable);
        }
    }
}
