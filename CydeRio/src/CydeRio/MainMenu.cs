/*
 * Drives the main menu scene: holds every menu view, wires the top buttons and runs the
 * start-of-session flow. Initialize must run first; it initializes the views in a fixed order,
 * then either resumes an automatically started shop tutorial or loads content and calls
 * StartMainMenu, which gates OnMainMenuStarted behind version and storage checks.
 * UpdateCombinedData and OnRequestCombinedInfoResult share _isUpdatingCombinedData so only one
 * combined-info request runs at a time. Update routes the back button through open views before
 * offering to quit.
 */
namespace CydeRio
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using System.Collections.Generic;
    using SolbeVan.Fenvitia.Helpa.Helpers;
    using System;
    using ProtoDataModel;
    using System.Linq;

    public class MainMenu : MonoBehaviour
    {
        [SerializeField]
        public BlurredCachedCamera BlurredCachedCamera = null;

        [SerializeField]
        public Canvas MainMenuCanvas = null;

        [SerializeField]
        public SpotlightView SpotlightView = null;

        [SerializeField]
        public SpecialFeaturesView SpecialFeaturesView = null;

        [SerializeField]
        public RemainingCoinsInfoView RemainingCoinsInfoView = null;

        [SerializeField]
        public ThumbnailScrollView ShopView = null;

        [SerializeField]
        public ThumbnailScrollView MyPuzzlesView = null;

        [SerializeField]
        public Button OptionsButton = null;

        [SerializeField]
        public Button MoreGamesButton = null;

        [SerializeField]
        public Button NewsButton = null;

        [SerializeField]
        public Button PrivacyButton = null;

        [SerializeField]
        public Button CreditsButton = null;

        [SerializeField]
        public MainMenuOverlay MainMenuOverlay = null;

        [SerializeField]
        public CoinsView CoinsView = null;

        [SerializeField]
        public DetailView DetailView = null;

        [SerializeField]
        public InAppPurchaseView InAppPurchaseView = null;

        [SerializeField]
        public OptionsView OptionsView = null;

        [SerializeField]
        public PuzzleDownloadView PuzzleDownloadView = null;

        [SerializeField]
        public CreditsView CreditsView = null;

        [SerializeField]
        public LoadingIndicatorView LoadingIndicatorView = null;

        [SerializeField]
        public MessageView MessageView = null;

        [SerializeField]
        public TutorialView TutorialView = null;

        [SerializeField]
        public SerializedAssets SerializedAssets = null;

        [SerializeField]
        public MainMenuLayouter Layouter = null;

        /// <summary>
        /// Set only by Initialize; OnMainMenuStarted returns at once until it is true.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Static, so it survives scene reloads: only the first OnMainMenuStarted in the process
        /// takes the app-start branch, and every later call takes the other one.
        /// </summary>
        private static bool _isAppStart = true;

        /// <summary>
        /// Set when OnMainMenuStarted launches the intro tutorial on the first launch; the next
        /// Initialize reads it, clears it and opens the shop tutorial instead of loading normal
        /// content.
        /// </summary>
        public static bool TutorialWasStartedAutomatically = false;

        /// <summary>
        /// True while a combined-info request is in flight; OnRequestCombinedInfoResult clears it
        /// on success and on error, and UpdateCombinedData does nothing until then.
        /// </summary>
        private bool _isUpdatingCombinedData;

        public static MainMenu Instance {
            get {
                // Resolves through App.Instance, so it returns whichever MainMenu the App
                // currently references.
                return App.Instance.MainMenu;
            }
        }

        /// <summary>
        /// Written by StartMainMenu; true when a forced update or low storage blocks the app, which
        /// makes OnMainMenuStarted return early.
        /// </summary>
        public bool IsBlocked { get; set; }

        public void Initialize ()
        {
            _isInitialized = true;
            SceneLoader.FinishLoading ();

            BlurredCachedCamera.Initialize ();
            
            RawImageKenBurns.KenBurnsCounter = 0;

            SpotlightView.Initialize ();
            SpecialFeaturesView.Initialize ();

            RemainingCoinsInfoView.Initialize ();

            ShopView.Initialize ();
            MyPuzzlesView.Initialize ();
            
            InitializeOtherButtons ();
            
            MainMenuOverlay.Initialize ();
            
            CoinsView.Initialize ();
            DetailView.Initialize ();
            InAppPurchaseView.Initialize ();
            
            OptionsView.Initialize ();
            
            PuzzleDownloadView.Initialize ();
            CreditsView.Initialize ();
            LoadingIndicatorView.Initialize ();
            MessageView.Initialize ();

            TutorialView.Initialize ();
            // Layouter runs after the views it sizes have been initialized; its Initialize reads
            // ShopView, SpecialFeaturesView, MyPuzzlesView and SpotlightView through
            // MainMenu.Instance.
            Layouter.Initialize ();

            AudioPlayer.PlayRandomlyMusicClips ("music_theme_01", "music_theme_02", "music_theme_03", "music_theme_04", "music_theme_05");
            
            if (TutorialWasStartedAutomatically) {
                TutorialWasStartedAutomatically = false; // prevent restart endless loop
                TutorialView.StartShopTutorial (true);

            } else {
                TutorialView.EnableTutorial (false);
                // The flag is switched on only around this first content load and off right after,
                // so later reloads do not use it.
                TexturePoolManager.LoadResourcesInstantaneously = true;
                ReloadMainMenuContent ();
                TexturePoolManager.LoadResourcesInstantaneously = false;
                StartMainMenu ();
            }
        }

        public void StartMainMenu ()
        {
            // The || short-circuits: when the version check returns true the storage check is not
            // called. Either true result blocks the menu; otherwise OnMainMenuStarted runs with
            // onSceneLoaded true.
            if (BlockAppUsage.IfOutdatedAppVersionAndForceAppUpdate () || BlockAppUsage.IfNotEnoughFileSystemSpaceAndCheckAgain ()) {
                IsBlocked = true;

            } else {
                IsBlocked = false;
                OnMainMenuStarted (true);
            }
        }

        private void InitializeOtherButtons ()
        {
            // Each button uses the public Connect with click true, so it plays the Click sound and
            // carries no tutorial command; while a tutorial runs, these buttons only play the
            // denied sound.
            Connect (OptionsButton, () => {
                Instance.OptionsView.SetVisible (true, true);
            }, true);

            Connect (MoreGamesButton, () => {
                RenmeRia.RDWebManager.OpenMoreGames ();
            }, true);

            Connect (NewsButton, () => {
                AnimateNewsButton (false);
                RenmeRia.RDWebManager.OpenNews ();
            }, true);

            // The news button pulses when RDWebManager reports new news; pressing it stops the
            // pulse before opening the news.
            if (RenmeRia.RDWebManager.NewsUpdated) {
                AnimateNewsButton (true);
            }

            Connect (PrivacyButton, () => {
                Application.OpenURL (ConfigurationManager.PrivacyPolicyURL);
            }, true);

            Connect (CreditsButton, () => {
                Instance.CreditsView.SetVisible (true, true);
            }, true);
        }

        public void AnimateNewsButton (bool animated)
        {
            // The tween runs on the button's parent RectTransform. Cancelling first stops any
            // running tween, so repeated calls never stack loops. When animated, scale ping-pongs
            // between 0.95 and 1.05 with one second per leg; otherwise it is reset to 1.
            var rect = NewsButton.transform.parent as RectTransform;
            LeanTween.cancel (rect.gameObject);
            if (animated) {
                rect.localScale = new Vector2 (0.95f, 0.95f);
                LeanTween.scale (rect, new Vector2 (1.05f, 1.05f), 1).setEase (LeanTweenType.easeInOutSine).setLoopPingPong ();
                
            } else {
                rect.localScale = Vector3.one;
            }
        }

        public void OnMainMenuStarted (bool onSceneLoaded)
        {
            if (!_isInitialized) {
                // Do not start ads/logic if app is still initializing
                return;
            }

            if (IsBlocked) {
                // Do not start ads/logic if user cannot use the app anyway
                return;
            }

            if (_isAppStart) {
                _isAppStart = false;
                // IsFirstAppStart is read before AppStart is written. The counter is then
                // incremented, e.g. a stored 4 becomes 5, and 5 is passed to the coin-info and
                // rating checks.
                bool isFirstAppStart = PersistenceManager.Instance.IsFirstAppStart;
                int appStart = PersistenceManager.Instance.AppStart;
                appStart++;
                PersistenceManager.Instance.AppStart = appStart;
                
                // On the very first launch only the intro tutorial starts; coin info, rating,
                // pending downloads, push setup and the data refresh are all skipped on that pass.
                if (isFirstAppStart) {
                    Instance.TutorialView.StartIntro1Tutorial ();
                    TutorialWasStartedAutomatically = true;

                } else {
                    RemainingCoinsInfoView.ShowIfEnoughAppStarts (appStart);

                    AskUserToRateGame.IfEnoughManyAppStarts (appStart);

                    // Null means nothing is pending; a non-null list is downloaded only if the
                    // user answers Yes.
                    List<PuzzleMessage> puzzles = DownloadManager.GetPuzzlesThatShouldBeDownloaded ();
                    if (puzzles != null) {
                        // There were problems during last download that shall be solved
                        Instance.MessageView.AskQuestion (MessageStyle.YesNo, InternationalizationManager.GetString ("puzzle_download_message_ask_to_download"), () => {
                            Instance.PuzzleDownloadView.DownloadPuzzles (puzzles);
                        }, null);
                    }

                    CydeRioPushNotificationManager.InitializeAfterMainMenuReady ();
                    CydeRioPushNotificationManager.CheckForPushNotifications ();
                    
                    UpdateCombinedData (-1); // at app start, ignore time
                }

            } else {
                // Later passes: a found old purchase receipt shows its message and takes the place
                // of the push prompt, which is tried only when onSceneLoaded is true.
                var billingErrorShown = InAppPurchaseView.ShowIfFoundOldInAppPurchaseReceipt ();
                if (billingErrorShown) {
                    // avoid push notification over billing error
                    
                } else if (onSceneLoaded && CydeRioPushNotificationManager.AskForPushNotification ()) {
                    // do not ask for push twice
                }

                // StartMainMenu always passes true, so the sync path runs there; a false argument
                // loads from the cloud manually instead.
                if (onSceneLoaded) {
                    CydeRioCloudStorageManager.SyncCloud (true);
                } else {
                    CydeRioCloudStorageManager.ManualLoadFromCloud ();
                }

                // Refreshes only if at least 2 * 60 * 60 = 7200 seconds, two hours, have passed
                // since the last successful update.
                UpdateCombinedData (2 * 60 * 60);
            }
        }

        /// <summary>
        /// ShouldDoAction checks the time since the last recorded MainMenuUpdateData; the default
        /// -1 is what the app-start path passes. The time is recorded only on success in
        /// OnRequestCombinedInfoResult, so a failed request is repeated on the next call. Product
        /// infos are requested alongside but do not touch the flag.
        /// </summary>
        public void UpdateCombinedData (long minimumGapInSeconds = -1)
        {
            if (_isUpdatingCombinedData) {
                return;
            }
            
            if (PersistenceManager.Instance.ShouldDoAction ("MainMenuUpdateData", minimumGapInSeconds)) {
                _isUpdatingCombinedData = true;
                CommunicationManager.RequestCombinedInfo ();
                CydeRioInAppPurchaseManager.RequestProductInfos ();
            }
        }

        public void OnRequestCombinedInfoResult (AsyncMessage<CombinedInfoMessage> message)
        {
            // While a tutorial runs, neither the content reload nor the error message happens, but
            // the action time is still recorded on success and the busy flag is reset in both
            // cases.
            if (message.WasSuccesful) {
                PersistenceManager.Instance.UpdateLastDateOfAction ("MainMenuUpdateData");
                Debug.Log ("RequestCombinedInfo received " + message.Message);
                if (!TutorialManager.IsTutorialRunning) {
                    ReloadMainMenuContent ();
                }

            } else {
                Debug.Log ("RequestCombinedInfo error " + message.Error);
                if (!TutorialManager.IsTutorialRunning) {
                    MessageView.ShowError (message);
                }
            }

            _isUpdatingCombinedData = false;
        }

        private void Update ()
        {
            // One step per press, in priority order: nothing during the interaction-spacer window
            // or a tutorial, then close a message, cancel a download, close an overlay, wait out
            // running animations, close the spotlight, the shop, my puzzles, and only then ask to
            // quit.
            if (HardwareHelper.IsBackButtonPressed ()) {
                if (InteractionSpacer.IsTooNarrow ()) {
                    return;
                }

                if (TutorialManager.IsTutorialRunning) {
                    // users should not be able to quit app while tutorial is running
                    
                } else if (MessageView.IsVisible) {
                    MessageView.CloseByBackButton ();

                } else if (Instance.PuzzleDownloadView.IsVisible) {
                    // User is pressing PuzzleDownloadView cancel button
                    PuzzleDownloadView.OnCancel ();

                } else {
                    if (MainMenuOverlay.CloseCurrentOverlay ()) {
                        // first close options page, etc.

                    } else if (SpotlightView.State == SpotlightViewState.Animating || ShopView.State == ThumbnailScrollViewState.Animating || MyPuzzlesView.State == ThumbnailScrollViewState.Animating) {
                        // block animations

                    } else if (SpotlightView.State == SpotlightViewState.Opened) {
                        SpotlightView.ToggleSpotlightVisibility (null);

                    } else if (ShopView.CloseByBackButton ()) {
                        // close shop view

                    } else if (MyPuzzlesView.CloseByBackButton ()) {
                        // close myPuzzles view

                    } else {
                        // quit application
                        MessageView.AskQuestion (MessageStyle.YesNo, InternationalizationManager.GetString ("message_quit_application"), App.Quit);
                    }
                }
            }
        }

        public void SetAllViewsVisibleExcept (bool visible, MonoBehaviour view = null)
        {
            // The passed view stays enabled even when visible is false; e.g.
            // SetAllViewsVisibleExcept(false, ShopView) hides every area except the shop.
            GameObjectHelper.EnableGameObject (SpotlightView.gameObject, visible || SpotlightView == view);
            GameObjectHelper.EnableGameObject (SpecialFeaturesView.gameObject, visible || SpecialFeaturesView == view);
            GameObjectHelper.EnableGameObject (ShopView.gameObject, visible || ShopView == view);
            GameObjectHelper.EnableGameObject (MyPuzzlesView.gameObject, visible || MyPuzzlesView == view);
        }

        public void ReloadMainMenuContent ()
        {
            PuzzleRatingManager.Instance.Load ();

            CoinsView.SetCoinsValue (PersistenceManager.Instance.Coins, true);
            
            ReloadSpotlight ();
            ReloadShop ();
            ReloadMyPuzzles ();
        }
        
        private void ReloadSpotlight ()
        {
            // Builds one list from all promos plus the news items that pass the language and
            // country filters; a null restriction list means no restriction on that field.
            var shopInfo = PersistenceManager.Instance.LastShopInfoMessage;
            List<PuzzleContainer> containers = new List<PuzzleContainer> ();
            foreach (var promo in shopInfo.promos) {
                containers.Add (new PuzzleContainer (promo));
            }
            var news = shopInfo.news;
            if (news != null) {
                var currentLanguage = InternationalizationManager.Language;
                var currentCountry = PuzzleNativeBindings.GetCountry ();
                foreach (var n in news) {
                    if (n.restrictedToLanguages != null && !n.restrictedToLanguages.Contains (currentLanguage)) {
                        // news is not for current language
                        continue;
                    }
                    if (n.restrictedToCountries != null && !n.restrictedToCountries.Contains (currentCountry)) {
                        // news is not for current country
                        continue;
                    }
                    containers.Add (new PuzzleContainer (n));
                }
            }
            containers.Sort ((x, y) => {
                // Descending order: y is compared with x, so the greater StartDate string comes
                // first. List.Sort is not stable, so items with equal dates may come out in any
                // order.
                return String.Compare (y.StartDate, x.StartDate);
            });
            SpotlightView.ShowSpotlights (containers);
        }

        public void ReloadShop ()
        {
            // Reads the sort order and category currently chosen in the view, so a reload keeps
            // the user's filter; ReloadMyPuzzles does the same for purchased puzzles.
            var order = ShopView.SortingAndCategoryView.SortOrder;
            var category = ShopView.SortingAndCategoryView.Category;
            var puzzles = PersistenceManager.Instance.LoadPuzzlesByCategoryAndSortOrder (PuzzleSource.ShopPuzzles, category, order, null);
            ShopView.ShowPuzzles (puzzles);
        }

        public void ReloadMyPuzzles ()
        {
            var order = MyPuzzlesView.SortingAndCategoryView.SortOrder;
            var category = MyPuzzlesView.SortingAndCategoryView.Category;
            var puzzles = PersistenceManager.Instance.LoadPuzzlesByCategoryAndSortOrder (PuzzleSource.PurchasedPuzzles, category, order, null);
            MyPuzzlesView.ShowPuzzles (puzzles);
        }

        /// <summary>
        /// Public entry: click true selects the Click sound, false adds the listener with no sound.
        /// The tutorial checks live in the listener added by the private overload.
        /// </summary>
        public static void Connect (Button button, Action action, bool click = false, TutorialCommand command = TutorialCommand.None)
        {
            if (click) {
                Connect (button, action, "Click", command);
            } else {
                Connect (button, action, null, command);
            }
        }

        private static void Connect (Button button, Action action, string sound, TutorialCommand command = TutorialCommand.None)
        {
            if (button != null) {
                // At click time: nothing happens during the interaction-spacer window; while a
                // tutorial runs, a button with no command or with a forbidden command plays the
                // denied sound and stops; otherwise the sound plays before the action. A null
                // button gets no listener.
                button.onClick.AddListener (() => {
                    if (InteractionSpacer.IsTooNarrow ()) {
                        return;
                    }
                    
                    if (TutorialManager.IsTutorialRunning) {
                        if (command == TutorialCommand.None) {
                            AudioManager.PlayClickDenied ();
                            return;
                            
                        } else if (TutorialManager.IsCommandForbidden (command)) {
                            AudioManager.PlayClickDenied ();
                            return;
                        }
                    }
                    if (sound != null) {
                        AudioPlayer.PlaySound (sound);
                    }
                    action ();
                });
            }
        }
    }
}
