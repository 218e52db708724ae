/*
 * Credits panel that writes the app version into its legal text and slides in from an offset of
 * (1800, -1800), blurring the background when it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class CreditsView : ViewBase
    {
        [SerializeField] private Text _legalText;

        public override void Initialize()
        {
            base.Initialize();
            // Every "XYZ" in the serialized text is replaced by the application version.
            _legalText.text = _legalText.text.Replace("XYZ", ConfigurationManager.ApplicationVersion);
        }

        public void SetVisible(bool visible, bool animated = true)
        {
            SetVisibleWithPosition(visible, new Vector2(1800, -1800), Vector2.zero);

            if (visible)
            {
                MainMenu.Instance.BlurredCachedCamera.EnableBlur();
            }
        }
    }
}
