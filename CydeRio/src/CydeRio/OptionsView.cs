/*
 * Options panel that ties its buttons to audio toggles, push notifications, game network
 * leaderboards and achievements, puzzle downloads and support mail, and shows the account id.
 * Initialize connects every handler once and fills the labels. SetVisible shows or hides the
 * panel, and each time it becomes visible it calls UpdateView again and turns on the camera blur.
 * UpdateButtonState turns each setting into a localization key that is used for both the label
 * text and the icon.
 */
using SolbeVan.Fenvitia.GameNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class OptionsView : ViewBase
    {
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private ButtonContainer _musicButton;

        [SerializeField]
        private ButtonContainer _soundEffectButton;

        [SerializeField]
        private ButtonContainer _pushNotificationsButton;

        [SerializeField]
        private Button _showLeaderboardsButton;

        [SerializeField]
        private Button _showAchievementsButton;

        [SerializeField]
        private Button _downloadPuzzleButton;

        [SerializeField]
        private Button _customerSupportButton;

        /// <summary>
        /// Filled by GetAccountInformation on every UpdateView.
        /// </summary>
        [SerializeField]
        private Text _userIdText;

        /// <summary>
        /// Connect must run once; UpdateView here fills the labels before the first show.
        /// </summary>
        public void Initialize()
        {
            base.Initialize();
            UpdateView();

            MainMenu.Connect(_closeButton, delegate
            {
                // Closing goes through the main menu overlay rather than this view's SetVisible.
                MainMenu.Instance.MainMenuOverlay.CloseCurrentOverlay();
            });

            MainMenu.Connect(_musicButton.Button, delegate
            {
                AudioManager.ToggleMusic();
                // Refreshes only the music and sound buttons; the push label and user id stay as
                // they were.
                UpdateAudioButtonState();
            }, true);

            MainMenu.Connect(_soundEffectButton.Button, delegate
            {
                AudioManager.ToggleSoundEffects();
                UpdateAudioButtonState();

                // Clicks only after toggling, so turning sound on plays the click and turning it
                // off stays silent.
                if (!AudioPlayer.MuteSounds)
                {
                    AudioManager.PlayClick();
                }
            });

            MainMenu.Connect(_showLeaderboardsButton, GameNetworkManager.ShowLeaderboardsUI, true);
            MainMenu.Connect(_showAchievementsButton, GameNetworkManager.ShowAchievementsUI, true);
            MainMenu.Connect(_pushNotificationsButton.Button, CydeRioPushNotificationManager.ToggleState, true);
            // MainMenu.Instance.PuzzleDownloadView is read here, when the delegate is built during
            // Initialize, so that view must already exist at that point.
            MainMenu.Connect(_downloadPuzzleButton, MainMenu.Instance.PuzzleDownloadView.DownloadPuzzles, true);
            MainMenu.Connect(_customerSupportButton, delegate
            {
                MailDescription mailDescription = MailSupportManager.GetMail();

                // When the native mail composer cannot open, the mail's MessageText is shown in a
                // pop-up so the user still gets the support details.
                if (!PuzzleNativeBindings.OpenMailCompose(mailDescription.EmailAddress, mailDescription.EmailSubject, mailDescription.EmailText))
                {
                    MainMenu.Instance.MessageView.ShowInfo(mailDescription.MessageText);
                }
            }, true);
        }

        public void UpdateView()
        {
            UpdateAudioButtonState();
            // The flag is negated because the helper expects "off", so enabled push shows the "on"
            // state.
            UpdateButtonState(_pushNotificationsButton, "push", !CydeRioPushNotificationManager.IsPushAndAlertEnabled);
            _userIdText.text = GetAccountInformation();
        }

        private string GetAccountInformation()
        {
            string accountInfo = string.Empty;

            // Full credentials take precedence over a temp ID; with neither the label is empty.
            if (PersistenceManager.Instance.HasUserCredentials)
            {
                accountInfo = ConfigurationManager.PreferredAuthenticationIdTypeName + ": ";
                accountInfo += PersistenceManager.Instance.GameCenterID;
            }
            else if (PersistenceManager.Instance.HasTempUserCredentials)
            {
                accountInfo = "Temp ID: " + PersistenceManager.Instance.TempAuthID;
            }

            return accountInfo;
        }

        public void SetVisible(bool visible, bool animated = true)
        {
            if (animated)
            {
                // Animated shows and hides move between (0, -1400) and the origin.
                SetVisibleWithPosition(visible, new Vector2(0, -1400), Vector2.zero);
            }
            else
            {
                // Without animation the panel toggles at once and is placed at the origin, the
                // same end point as the animated show.
                gameObject.SetActive(visible);
                transform.localPosition = Vector2.zero;
            }

            if (visible)
            {
                // Runs on every show; hiding neither refreshes the labels nor turns the blur off
                // here.
                UpdateView();
                MainMenu.Instance.BlurredCachedCamera.EnableBlur(true);
            }
        }

        private void UpdateAudioButtonState()
        {
            // A muted channel maps to the off state, e.g. muted music gives options_music_off.
            UpdateButtonState(_musicButton, "music", AudioPlayer.MuteMusic);
            UpdateButtonState(_soundEffectButton, "sound", AudioPlayer.MuteSounds);
        }

        /// <summary>
        /// Builds keys such as options_music_off; icons use that key, texts add "main_", and push
        /// texts use push_options_on/off.
        /// </summary>
        private void UpdateButtonState(ButtonContainer button, string key, bool off)
        {
            key = "options_" + key + "_";

            if (off)
            {
                key += "off";
            }
            else
            {
                key += "on";
            }

            // Tests the built key, so options_push_on becomes push_options_on for the text.
            if (key.Contains("push"))
            {
                string alternativeKey = key.Replace("options_push", "push_options");

                button.ShowText(alternativeKey);
            }
            else
            {
                button.ShowText("main_" + key);
            }

            // The icon always uses the unprefixed key, e.g. options_sound_on, whichever text key
            // was chosen.
            button.ShowIcon(key);
        }
    }
}
