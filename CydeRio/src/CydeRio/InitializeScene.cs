/*
 * Keeps the game from reaching the main menu until the Google Play expansion (OBB) file is present
 * and readable. Awake picks the path: off Google Play or off Android it loads the MainMenu scene
 * at once; otherwise it subscribes a handler to the static
 * GarrozaPermissionRequester.PermissionRequestCallback and calls LoadOBB. LoadOBB then loads the
 * menu, shows RequestPermissionView, or starts DownloadObbFile. A granted permission also leads to
 * DownloadObbFile through that handler, and OnDestroy unsubscribes it. Update spins the loading
 * indicator every frame.
 */
namespace CydeRio
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using System.Collections;
    using System.IO;
    using UnityEngine.UI;

    public class InitializeScene : MonoBehaviour
    {
        [SerializeField]
        private RequestPermissionView _requestPermissionView = null;

        [SerializeField]
        private Text _errorText = null;

        [SerializeField]
        private Image _loadingIndicatorImage = null;

        /// <summary>
        /// Kept in a field so OnDestroy can remove this exact delegate from the static event; a
        /// newly written lambda would not compare equal and would leave this one subscribed.
        /// </summary>
        private System.Action<bool> _permissionRequestCallback;

        private void Awake ()
        {
            // Initialize hides the permission panel, so it stays hidden unless LoadOBB decides to
            // show it.
            _requestPermissionView.Initialize ();
            SetErrorVisible (false);

            if (SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsGooglePlay && SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsAndroidDevice) {
                // The handler is added before LoadOBB, so a permission result that arrives after
                // the view's button is pressed always reaches this scene; it is removed when the
                // scene goes.
                _permissionRequestCallback = (success) => {
                    Debug.Log ("InitializeScene PermissionRequestCallback success=" + success);
                    if (success) {
                        StartCoroutine (DownloadObbFile ());

                    } else {
                        // A denial leaves the scene showing only the error text; nothing here
                        // retries the request or loads the menu.
                        ShowError (InternationalizationManager.GetString ("google_play_obb_request_permission_denied"));
                    }
                };
                GarrozaPermissionRequester.PermissionRequestCallback += _permissionRequestCallback;
                
                LoadOBB ();
                
            } else {
                LoadMainMenu ();
            }
        }

        private void OnDestroy ()
        {
            // If Awake took the non-Android branch the field is still null, and removing null from
            // a delegate changes nothing.
            GarrozaPermissionRequester.PermissionRequestCallback -= _permissionRequestCallback;
        }

        private void LoadMainMenu ()
        {
            SceneManager.LoadScene ("MainMenu");
        }
        
        private IEnumerator LoadObbDelayed (float seconds)
        {
            yield return new WaitForSeconds (seconds);
            LoadOBB ();
        }

        private void LoadOBB ()
        {
            var expPath = GooglePlayDownloader.GetExpansionFilePath ();
            if (expPath == null) {
                // No expansion path yet, so LoadObbDelayed waits 2 seconds and calls LoadOBB
                // again; this repeats until a path is returned.
                StartCoroutine (LoadObbDelayed (2));

            } else {
                // Three outcomes: a main OBB that opens goes straight to the menu; one that exists
                // but cannot be opened asks for storage permission; no OBB asks for permission
                // before downloading on Android 6 and later, and downloads directly on older
                // versions, which have no runtime permissions.
                var mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
                if (mainPath != null) {
                    if (CanAccessFile (mainPath)) {
                        LoadMainMenu ();

                    } else {
                        _requestPermissionView.SetVisible (true, "google_play_obb_permission_explanation_access_issue", "google_play_obb_request_permission");
                    }
                    
                } else if (GarrozaPermissionRequester.IsAndroid6orHigher ()) {
                    _requestPermissionView.SetVisible (true, "google_play_obb_permission_explanation", "google_play_obb_request_permission_and_start_download");

                } else {
                    StartCoroutine (DownloadObbFile ());
                }
            }
        }
        
        /// <summary>
        /// Opening and at once closing the file is the whole test; any exception means no access.
        /// Below Android 6 the test is skipped and access is assumed.
        /// </summary>
        private bool CanAccessFile (string path)
        {
            if (GarrozaPermissionRequester.IsAndroid6orHigher ()) {
                try {
                    using (var stream = File.Open (path, FileMode.Open, FileAccess.Read)) { }
                    
                } catch (System.Exception e) {
                    Debug.Log ("GetMainOBBPath() could not open" + path + " failed with exception " + e);
                    return false;
                }
            }

            return true;
        }
        
        private IEnumerator DownloadObbFile ()
        {
            // Checks again first, since the permission may have been granted after LoadOBB ran; a
            // usable file loads the menu with no download. Otherwise FetchOBB starts and
            // GetMainOBBPath is polled every 0.5 s, and the menu loads as soon as any path exists,
            // without calling CanAccessFile again.
            var expPath = GooglePlayDownloader.GetExpansionFilePath ();
            var mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
            if (mainPath != null && CanAccessFile (mainPath)) {
                LoadMainMenu ();

            } else {
                GooglePlayDownloader.FetchOBB ();
                while (true) {
                    yield return new WaitForSeconds (0.5f);
                    mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
                    if (mainPath != null) {
                        LoadMainMenu ();
                        break;
                    }
                }
            }
        }

        public void ShowError (string error)
        {
            _errorText.text = error;
            SetErrorVisible (true);
        }
        
        public void SetErrorVisible (bool visible)
        {
            // The parent panel is moved to its parent's origin before being toggled, whatever
            // offset it had in the editor.
            _errorText.transform.parent.localPosition = Vector3.zero;
            _errorText.transform.parent.gameObject.SetActive (visible);
        }

        public void SetLoadingIndicatorView (bool visible)
        {
            _loadingIndicatorImage.transform.parent.gameObject.SetActive (visible);
        }
        
        public void Update ()
        {
            // Subtracts 5 degrees per frame, so speed follows frame rate: 60 fps gives 300 degrees
            // per second, clockwise. eulerAngles reads back in 0 to 360, so z never grows without
            // bound.
            float z = _loadingIndicatorImage.rectTransform.localRotation.eulerAngles.z;
            z -= 5;
            _loadingIndicatorImage.rectTransform.localRotation = Quaternion.Euler (0, 0, z);
        }
    }
}
