/*
 * Sizes an orthographic camera so one world unit is one screen pixel: when the screen size
 * changes, orthographicSize becomes half the height and the camera moves to the screen centre,
 * putting the world origin at the bottom-left corner.
 */
namespace CydeRio
{
    using UnityEngine;

    public class MainMenuCamera : MonoBehaviour
    {
        /// <summary>
        /// -1 never equals a real screen size, so the first Update always runs the setup.
        /// </summary>
        private int _currentScreenWidth = -1;
        private int _currentScreenHeight = -1;

        private void Update ()
        {
            // Using coordinates of 1px width = 1px on the device for all canvases
            if (_currentScreenWidth != Screen.width || _currentScreenHeight != Screen.height) {
                _currentScreenWidth = Screen.width;
                _currentScreenHeight = Screen.height;
                GetComponent<Camera> ().orthographicSize = _currentScreenHeight / 2;
                transform.localPosition = new Vector3 (_currentScreenWidth / 2, _currentScreenHeight / 2);
            }
        }
    }
}
