/*
 * Closes the topmost open panel, one per call. It checks in order: the purchase view over the
 * detail view, the purchase view alone, the detail view, the options view and the credits view.
 * Returns false when none of them is visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class MainMenuOverlay : MonoBehaviour
    {
        [SerializeField] public Button _closeButton;

        public void Initialize()
        {
            MainMenu.Connect(_closeButton, () => { CloseCurrentOverlay(); });
        }

        public bool CloseCurrentOverlay()
        {
            // When the purchase view is open over the detail view, only the purchase view closes.
            // The main menu canvas and the blur are left as they are, so the detail view stays in
            // front.
            if (MainMenu.Instance.InAppPurchaseView.IsVisible && MainMenu.Instance.DetailView.IsVisible)
            {
                MainMenu.Instance.InAppPurchaseView.SetVisible(false);
                AudioPlayer.PlaySound("PopupHide");
            }
            else if (MainMenu.Instance.InAppPurchaseView.IsVisible)
            {
                ShowMainMenuAgain();
                MainMenu.Instance.InAppPurchaseView.SetVisible(false);
                AudioPlayer.PlaySound("PopupHide");
            }
            else if (MainMenu.Instance.DetailView.IsVisible)
            {
                ShowMainMenuAgain();
                MainMenu.Instance.DetailView.Close();
                AudioPlayer.PlaySound("PreviewHide");
            }
            else if (MainMenu.Instance.OptionsView.IsVisible)
            {
                ShowMainMenuAgain();
                MainMenu.Instance.OptionsView.SetVisible(false);
                AudioManager.PlayClick();
            }
            else if (MainMenu.Instance.CreditsView.IsVisible)
            {
                ShowMainMenuAgain();
                MainMenu.Instance.CreditsView.SetVisible(false);
                AudioManager.PlayClick();
            }
            else
            {
                return false;
            }
            return true;
        }

        private void ShowMainMenuAgain()
        {
            // Reactivates the main menu canvas and turns the background blur off.
            MainMenu.Instance.MainMenuCanvas.gameObject.SetActive(true);
            MainMenu.Instance.BlurredCachedCamera.EnableBlur(false);
        }
    }
}
