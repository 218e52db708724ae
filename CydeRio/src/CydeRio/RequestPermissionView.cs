/*
 * Panel asking for external storage permission. InitializeScene shows it with localization keys
 * for the message and button text. Its button requests WRITE_EXTERNAL_STORAGE through
 * GarrozaPermissionRequester and then hides the panel.
 */
namespace CydeRio
{
    using UnityEngine;
    using UnityEngine.UI;

    public class RequestPermissionView : MonoBehaviour
    {
        private const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

        [SerializeField]
        private Text _text = null;

        [SerializeField]
        private Button _button = null;
        
        [SerializeField]
        private Text _buttonText = null;

        public void Initialize ()
        {
            SetVisible (false, null, null);
            // The panel is placed at its parent's origin whatever offset it had in the editor.
            transform.localPosition = Vector3.zero;
            _button.onClick.AddListener (() => {
                // InteractionSpacer also drops a press that comes too soon after another
                // interaction.
                if (InteractionSpacer.IsTooNarrow ()) {
                    // avoid quick double click
                    return;
                }
                GarrozaPermissionRequester.GrantPermission (WRITE_EXTERNAL_STORAGE);
                // The panel hides right after the request; the result then comes through
                // GarrozaPermissionRequester.PermissionRequestCallback.
                SetVisible (false, null, null);
            });
        }

        public void SetVisible (bool visible, string textLocaKey, string buttonLocaKey)
        {
            // Keys are looked up only when showing, so callers that hide the panel may pass null.
            if (visible) {
                _text.text = InternationalizationManager.GetString (textLocaKey);
                _buttonText.text = InternationalizationManager.GetString (buttonLocaKey);
            }
            gameObject.SetActive (visible);
        }
    }
}
