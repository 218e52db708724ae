/*
 * Drives the puzzle detail overlay: it opens from a thumbnail with a grow-and-move animation,
 * shows the preview image, price or play state, punch choice and marketing box, and lets the user
 * browse neighbouring puzzles by buttons or horizontal swipes. Show sets _puzzleContainer, which
 * every other member reads, and Close clears it again. Preview and full puzzle images are fetched
 * through ImageManager coroutines. Each download callback compares the container it was started
 * for with the current _puzzleContainer and destroys textures that arrive too late. Buying and
 * playing both report progress through SetProgress on a per-view copy of the motif material, then
 * go on to a purchase request or a scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CydeRio
{
    public class DetailView : ViewBase
    {
        /// <summary>
        /// Minimum horizontal pointer travel, in screen pixels, for a press-and-release on the
        /// motif image to count as a swipe.
        /// </summary>
        private const float SWIPE_DISTANCE_THRESHOLD = 100f;
        /// <summary>
        /// Maximum time between pointer down and up for a swipe; slower drags are ignored.
        /// </summary>
        private const float SWIPE_TIME_TRESHOLD_IN_SECONDS = 1f;

        [SerializeField]
        public Button BrowseLeftButton;
        [SerializeField]
        public Button BrowseRightButton;
        /// <summary>
        /// Set on PointerDown and read on the next PointerUp to measure swipe duration and travel.
        /// </summary>
        private float _startDragTime;
        private Vector3 _startDragPosition;

        [SerializeField]
        public PunchSelectionView PunchSelectionView;
        [SerializeField]
        public RawImage MotifImage;
        [SerializeField]
        public PunchPreview _punchPreview;
        [SerializeField]
        private DetailViewSaveGameFlags _saveGameFlags;
        [SerializeField]
        private Image _loadingIndicator;
        [SerializeField]
        private Image _brokenImage;
        [SerializeField]
        public Button PlayButton;
        [SerializeField]
        private DetailViewBuyButton _buyButton;
        [SerializeField]
        private DetailViewBuyButton _buyWithDiscountButton;
        [SerializeField]
        private DetailViewDescriptionView _descriptionView;
        [SerializeField]
        public MarketingBoxView MarketingBox;
        [SerializeField]
        public Button CloseButton;
        [SerializeField]
        private AnimationCurve _showAnimationCurve;
        [SerializeField]
        private Material _motifMaterial;

        /// <summary>
        /// Local position the background moves to when the overlay opens; Close puts the background
        /// back here before animating away.
        /// </summary>
        private Vector3 _centerPosition = new Vector3(0f, -60f);
        private PuzzleContainer _puzzleContainer;
        /// <summary>
        /// True while a preview download is running; Browse refuses to switch puzzles until the
        /// download callback clears it.
        /// </summary>
        private bool _isDownloadingPreviewImage;
        /// <summary>
        /// World position of the thumbnail the overlay grows from and shrinks back to.
        /// </summary>
        private Vector3 _destinationPosition;
        /// <summary>
        /// Thumbnail that opened the view; after a purchase it may be replaced with the first item
        /// of the user's puzzle list so that Close animates to it.
        /// </summary>
        private ThumbnailItemView _thumbnail;
        /// <summary>
        /// Time.time when the last purchase request was sent, used to pace the purchase result
        /// against the message animation.
        /// </summary>
        private float _buyStartTime = -1f;

        /// <summary>
        /// Wires the two browse buttons and adds pointer-down and pointer-up listeners to the motif
        /// image's existing EventTrigger for swipe detection.
        /// </summary>
        private void InitializeBrowsing()
        {
            MainMenu.Connect(BrowseLeftButton, () => { Browse(-1); }, false);
            MainMenu.Connect(BrowseRightButton, () => { Browse(1); }, false, TutorialCommand.DetailViewBrowse);

            // Swipe
            var trigger = MotifImage.GetComponent<EventTrigger>();
            trigger.triggers.Add(CreateEventTriggerEntry(EventTriggerType.PointerDown));
            trigger.triggers.Add(CreateEventTriggerEntry(EventTriggerType.PointerUp));
        }

        /// <summary>
        /// Builds a trigger entry whose listener forwards the event together with its type, so one
        /// handler can tell press from release.
        /// </summary>
        private EventTrigger.Entry CreateEventTriggerEntry(EventTriggerType type)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(eventData =>
            {
                OnEvent(eventData, type);
            });

            return entry;
        }

        /// <summary>
        /// Swipe detection: pointer down records position and time, and pointer up checks the
        /// gesture against them. A release counts only if it comes within one second, moves more
        /// horizontally than vertically, and travels over 100 pixels. For example, a release 0.4 s
        /// later with a travel of (150, 40) browses to the previous puzzle, and (-120, 30) browses
        /// to the next. A travel of (-120, 130) is treated as vertical scrolling and ignored.
        /// </summary>
        private void OnEvent(BaseEventData eventData, EventTriggerType type)
        {
            var pointerData = eventData as PointerEventData;
            if (pointerData == null)
            {
                return;
            }

            Vector3 position = pointerData.position;
            if (type == EventTriggerType.PointerDown)
            {
                _startDragPosition = position;
                _startDragTime = Time.realtimeSinceStartup;
            }

            else if (type == EventTriggerType.PointerUp)
            {
                var time = Time.realtimeSinceStartup - _startDragTime;
                if (time > SWIPE_TIME_TRESHOLD_IN_SECONDS)
                {
                    return;
                }
                var diff = position - _startDragPosition;
                if (Mathf.Abs(diff.y) > Mathf.Abs(diff.x))
                {
                    // user is scrolling vertically
                    return;
                }
                // A rightward swipe goes to the previous puzzle, matching the left button, and a
                // leftward swipe goes to the next one.
                if (diff.x > SWIPE_DISTANCE_THRESHOLD)
                {
                    Browse(-1);
                    ShowButtonSwiped(BrowseLeftButton);
                }
                else if (diff.x < -SWIPE_DISTANCE_THRESHOLD)
                {
                    Browse(1);
                    ShowButtonSwiped(BrowseRightButton);
                }
            }
        }

        /// <summary>
        /// Plays the button's pressed animation so a swipe looks like a tap, then resets it to
        /// normal after 0.1 seconds through a LeanTween delayed call that passes the button along.
        /// </summary>
        private void ShowButtonSwiped(Button button)
        {
            if (button.animator.isInitialized)
            {
                button.animator.SetTrigger("Pressed");
            }

            LeanTween.delayedCall(button.gameObject, 0.1f, ResetButton)
                .setOnCompleteParam(button);
        }

        private void ResetButton(object parameter)
        {
            var button = parameter as Button;
            if (button.animator.isInitialized)
            {
                button.animator.SetTrigger("Normal");
            }
        }

        /// <summary>
        /// Returns the position of the current container in its sibling list by counting entries
        /// before it. With no list the result is 0. If the container is not in the list, the result
        /// equals the list count.
        /// </summary>
        int GetIndex()
        {
            var index = 0;
            if (_puzzleContainer.PuzzleContainerList != null)
            {
                foreach (var container in _puzzleContainer.PuzzleContainerList)
                {
                    if (container == _puzzleContainer)
                    {
                        break;
                    }
                    index += 1;
                }
            }
            return index;
        }

        /// <summary>
        /// With no sibling list the view acts as if it holds one puzzle. In that case index 0 plus
        /// or minus 1 always falls out of range, so Browse does nothing.
        /// </summary>
        int GetCount()
        {
            return _puzzleContainer.PuzzleContainerList != null
                ? _puzzleContainer.PuzzleContainerList.Count
                : 1;
        }

        /// <summary>
        /// Hides both arrows when there is no sibling list. Otherwise the left arrow shows when a
        /// previous puzzle exists and the right arrow when a next one exists. For example, in a
        /// list of 5, index 0 shows only the right arrow and index 4 shows only the left arrow.
        /// </summary>
        public void UpdateBrowseButtonVisiblity()
        {
            var showLeft = false;
            var showRight = false;

            if (_puzzleContainer.PuzzleContainerList != null)
            {
                var index = GetIndex();
                showLeft = index > 0;
                showRight = index < GetCount() - 1;
            }

            BrowseLeftButton.gameObject.EnableGameObject(showLeft);
            BrowseRightButton.gameObject.EnableGameObject(showRight);
        }

        /// <summary>
        /// Moves by direction (-1 or +1) within the sibling list and reopens the view on that
        /// puzzle without the open animation. Out-of-range moves are ignored, and so are moves made
        /// while a preview download is pending.
        /// </summary>
        public void Browse(int direction)
        {
            if (_isDownloadingPreviewImage)
            {
                return;
            }

            int index = GetIndex() + direction;
            if(index >= 0 && index < GetCount())
            {
                PuzzleContainer nextPuzzleContainer = _puzzleContainer.PuzzleContainerList[index];

                TutorialManager.SignalPerformedCommand(TutorialCommand.DetailViewBrowse);
                Show(nextPuzzleContainer, false, "Browse");
                AudioManager.PlayClick();
            }
        }

        /// <summary>
        /// One-time setup of the child views and button handlers. The motif image gets its own copy
        /// of the shared material, so the threshold values that SetProgress writes change only this
        /// view and not the material asset.
        /// </summary>
        public void Initialize()
        {
            base.Initialize();

            MarketingBox.Initialize();
            _punchPreview.Initialize();
            _saveGameFlags.Initialize();
            PunchSelectionView.Initialize();
            // When the user picks another punch, the high score and stars, the punch preview and
            // the tutorial are updated for that punch.
            PunchSelectionView.OnChangedPunch += () =>
            {
                AudioPlayer.PlaySound("ChoosePunch", false);
                _descriptionView.UpdateHighscoreAndStarsForPunch(_puzzleContainer, PunchSelectionView.PunchID, true);
                _punchPreview.ShowPunch(PunchSelectionView.PunchID);
                TutorialManager.SignalPerformedCommand(TutorialCommand.DetailViewSelectPunch, PunchSelectionView.PunchID);
            };

            MotifImage.material = new Material(_motifMaterial);
            MainMenu.Connect(PlayButton, OnTappedPlayGame, true, TutorialCommand.DetailViewStartGame);
            MainMenu.Connect(_buyButton.Button, OnTappedBuyPuzzle);
            MainMenu.Connect(_buyWithDiscountButton.Button, OnTappedBuyPuzzle);
            MainMenu.Connect(CloseButton, OnTappedCloseButton, false, TutorialCommand.DetailViewOnClose);

            LoadingIndicatorView.SpinLoadingIndicator(_loadingIndicator, 3f);
            InitializeBrowsing();
        }

        /// <summary>
        /// Asks whether to delete the save game behind a save-game punch. On acceptance it deletes
        /// the save game, selects the requested punch, and refreshes the view.
        /// </summary>
        private void OnAskToDeleteSaveGame(string punchID)
        {
            Action questionAccepted = () =>
            {
                _puzzleContainer.DeleteSaveGame();
                PunchSelectionView.SetCurrentPunchItem(punchID);

                UpdateMetaData(true);
                // After browsing, the thumbnail that was clicked shows another puzzle.
                if (_thumbnail.PuzzleContainer == _puzzleContainer)
                {
                    _thumbnail.ShowPuzzleMessage(_puzzleContainer);
                }
            };

            Action questionDenied = () => { /* We don't care. */ };

            var message = InternationalizationManager.GetString("detail_message_delete_savegame");
            MainMenu.Instance.MessageView.AskQuestion(MessageStyle.DeleteAbort, message, questionAccepted, questionDenied);
        }

        /// <summary>
        /// Refreshes description, buttons and punch selector for the current container. Owned
        /// puzzles get the play button, labelled continue or play depending on whether a save game
        /// exists. A save game also locks punch selection to the save game's punch. Unowned puzzles
        /// hide the save-game flags and the punch preview, switch the selector to store mode, and
        /// show one buy button. The discounted buy button is used only when the puzzle is
        /// discounted and costs more than 0, so a discounted free puzzle shows the plain button.
        /// </summary>
        public void UpdateMetaData(bool animated)
        {
            _descriptionView.ShowPuzzle(_puzzleContainer, PunchSelectionView.PunchID);

            var doesUserOwnPuzzle = _puzzleContainer.DoesUserOwnPuzzle();
            PlayButton.gameObject.SetActive(doesUserOwnPuzzle);
            _buyButton.gameObject.SetActive(false);
            _buyWithDiscountButton.gameObject.SetActive(false);

            if(doesUserOwnPuzzle)
            {
                var text = PlayButton.GetComponentInChildren<Text>(true);

                if (_puzzleContainer.HasSaveGame)
                {
                    _saveGameFlags.ShowSaveGame(_puzzleContainer);

                    PunchSelectionView.SetBlockingModeWithSaveGamePunch(animated, _puzzleContainer.SaveGamePunch,
                        OnAskToDeleteSaveGame);

                    text.text = InternationalizationManager.GetString("detail_continue");
                }
                else
                {
                    _saveGameFlags.HideSaveGame();
                    PunchSelectionView.SetMode(PunchSelectionViewMode.PunchSelection, animated);

                    text.text = InternationalizationManager.GetString("detail_play");

                }

                _punchPreview.ShowPunch(PunchSelectionView.PunchID);
            }
            else
            {
                _saveGameFlags.HideSaveGame();

                var buyButton = _buyButton;
                if (_puzzleContainer.IsDiscounted && _puzzleContainer.Price > 0)
                {
                    buyButton = _buyWithDiscountButton;
                }
                buyButton.gameObject.SetActive(true);
                buyButton.ShowPrice(_puzzleContainer);

                PunchSelectionView.SetMode(PunchSelectionViewMode.StoreMode, animated);
                _punchPreview.SetVisible(false);
            }
        }

        /// <summary>
        /// Entry point from a thumbnail tap. It remembers the thumbnail position as the start point
        /// of the grow animation and blurs the menu behind the overlay. It also blocks interaction,
        /// which stays blocked until the open animation finishes in ShowBoxAnimation.
        /// </summary>
        public void Show(ThumbnailItemView thumbnail, PuzzleContainer puzzleContainer, TutorialCommand command)
        {
            _thumbnail = thumbnail;
            var thumbnailTransform = _thumbnail.transform;
            InteractionSpacer.Block = true;
            MainMenu.Instance.BlurredCachedCamera.EnableBlur();
            _destinationPosition = thumbnailTransform.position;
            Show(puzzleContainer, true, "Click", command);
        }

        /// <summary>
        /// Shared by tap and browse. It switches the current container and destroys the previous
        /// preview texture before loading the new one. A cached preview shows at once. Without one,
        /// a loading spinner and a white image appear until DownloadPreviewImage delivers it. When
        /// the view is animated, the download is delayed until the open animation completes; when
        /// browsing, it starts immediately.
        /// </summary>
        private void Show(PuzzleContainer puzzleContainer, bool animated, string interactionType, TutorialCommand command = TutorialCommand.None)
        {
            _puzzleContainer = puzzleContainer;
            UpdateMetaData(false);
            UpdateBrowseButtonVisiblity();
            DestroyPreviewTexture();

            _brokenImage.gameObject.SetActive(false);
            _loadingIndicator.gameObject.SetActive(false);

            var texture = ImageManager.Instance.LoadTextureFromCache(_puzzleContainer, ImageCacheType.Preview);
            if (texture != null)
            {
                ShowTexture(texture);
            }
            else
            {
                _loadingIndicator.gameObject.SetActive(true);
                ShowColoredWhite(Color.white);
            }

            var previewMissing = texture == null;
            if (animated)
            {
                App.Instance.StartCoroutine(ShowBoxAnimation(previewMissing, command));
            }
            else
            {
                if (previewMissing)
                {
                    DownloadPreviewImage();
                }
                if (CreateMarketingBox())
                {
                    ShowMarketingBoxAnimated();
                }
            }

            string trackingId = puzzleContainer.TrackingID;
            AnalyticsManager.LogEvent("Saw Puzzle Motif", "Puzzle", trackingId, "Interaction Type", interactionType);
        }

        /// <summary>
        /// Builds the marketing box first, then waits three frames before activating the view. Over
        /// 0.3 seconds the background then scales from 0.1 to full size and moves from the
        /// thumbnail position to the center. The completion callback unblocks interaction, signals
        /// any tutorial command and starts a pending preview download. The marketing box pops in
        /// after a 0.3-second delay, so it appears once the panel has arrived.
        /// </summary>
        private IEnumerator ShowBoxAnimation(bool downloadPreviewImage, TutorialCommand command)
        {
            var hasMarketingBox = CreateMarketingBox();

            yield return null;
            yield return null;
            yield return null;

            gameObject.SetActive(true);
            _background.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
            LeanTween.scale(_background.gameObject, Vector3.one, 0.3f).setEase(_showAnimationCurve);

            _background.transform.position = _destinationPosition;
            LeanTween.moveLocal(_background.gameObject, _centerPosition, 0.3f).setEase(_showAnimationCurve)
                .setOnComplete(() =>
                {
                    InteractionSpacer.Block = false;
                    if (command != TutorialCommand.None)
                    {
                        TutorialManager.SignalPerformedCommand(command);
                    }

                    if (downloadPreviewImage)
                    {
                        DownloadPreviewImage();
                    }

                });

            if (hasMarketingBox)
            {
                ShowMarketingBoxAnimated();
            }
        }

        /// <summary>
        /// Builds marketing items from the puzzle message. The box is shown only when items come
        /// back, and the return value tells callers whether to animate it in.
        /// </summary>
        private bool CreateMarketingBox()
        {
            var marketingBoxItems = MarketingBoxManager.BuildMarketingBox(_puzzleContainer.PuzzleMessage);
            var marketingBoxIsAvailable = marketingBoxItems != null;
            if (marketingBoxIsAvailable)
            {
                MarketingBox.CreateMarketingBox(marketingBoxItems, _puzzleContainer);
            }
            MarketingBox.gameObject.SetActive(marketingBoxIsAvailable);
            return marketingBoxIsAvailable;
        }

        private void ShowMarketingBoxAnimated()
        {
            MarketingBox.transform.localScale = Vector3.zero;
            LeanTween.scale(MarketingBox.gameObject, Vector3.one, 0.3f).setDelay(0.3f).setEase(_showAnimationCurve);
        }

        /// <summary>
        /// Starts the preview download and marks it as pending. The callback ignores results for a
        /// container that is no longer shown, destroying their texture, and shows a broken-image
        /// marker on an error or a missing texture. It clears the pending flag in every case.
        /// </summary>
        private void DownloadPreviewImage()
        {
            _isDownloadingPreviewImage = true;

            App.Instance.StartCoroutine(ImageManager.Instance.DownloadImage(
                _puzzleContainer,
                ImageCacheType.Preview,
                (percent) => { /* We don't care about the progress here. */ },
                (error, puzzle, texture) =>
                {
                    if (puzzle == _puzzleContainer)
                    {
                        _loadingIndicator.gameObject.SetActive(false);

                        if (string.IsNullOrEmpty(error) && texture != null)
                        {
                            ShowTexture(texture);
                        }
                        else
                        {
                            _brokenImage.gameObject.SetActive(true);
                            ShowColoredWhite(Color.white);
                        }
                    }
                    else if (texture != null)
                    {
                        Destroy(texture);
                    }

                    _isDownloadingPreviewImage = false;
                }
            ));
        }

        private void ShowTexture(Texture texture)
        {
            MotifImage.texture = texture;
            MotifImage.color = Color.white;
        }

        private void ShowColoredWhite(Color color)
        {
            MotifImage.texture = null;
            MotifImage.color = color;
        }

        /// <summary>
        /// Destroys whatever texture the motif image holds, whether cached or downloaded, and
        /// clears the reference so it cannot be destroyed twice.
        /// </summary>
        private void DestroyPreviewTexture()
        {
            if (MotifImage.texture != null)
            {
                Destroy(MotifImage.texture);
                MotifImage.texture = null;
            }
        }

        /// <summary>
        /// A price of int.MaxValue shows the offline-puzzle error and stops. Next the coin check
        /// runs, and the flow stops when it returns true. Otherwise the temporary-account prompt
        /// decides the path: true buys directly, false asks for confirmation first.
        /// </summary>
        private void OnTappedBuyPuzzle()
        {
            bool showGenericErrorMessage = _puzzleContainer.Price == int.MaxValue;
            if (showGenericErrorMessage)
            {
                var message = InternationalizationManager.GetString("message_could_not_buy_offline_puzzle");
                MainMenu.Instance.MessageView.ShowInfo(message, null, MessageStyle.OK, SoundStyle.Error);
                return;
            }

            bool maybeUserDoesNotHaveEnoughCoins = AskUserToBuyCoins.IfHeHasNotEnoughCoins(_puzzleContainer.Price);
            if (maybeUserDoesNotHaveEnoughCoins)
            {
                return;
            }

            WarnAboutTempAccount.AndAskForGameNetworkLogin("Buying Puzzle", useTempAccountAnyway =>
            {
                if (useTempAccountAnyway)
                {
                    BuyPuzzle();
                }
                else
                {
                    ConfirmBuyingPuzzle();
                }
            });
        }

        /// <summary>
        /// Builds the yes/no purchase question by formatting the localized template with the
        /// highlighted puzzle name and price. Puzzles priced at 0 or less use the free-puzzle
        /// template.
        /// </summary>
        private void ConfirmBuyingPuzzle()
        {
            var baseQuestion = InternationalizationManager.GetString("detail_message_buy_confirmation");
            var stringCoins = InternationalizationManager.GetString("common_coins");
            
            var isFreePuzzle = _puzzleContainer.Price <= 0;
            if(isFreePuzzle)
            {
                baseQuestion = InternationalizationManager.GetString("detail_message_buy_confirmation_free");
            }
            
            var title = "\n<color=#FFBE42>'" + _puzzleContainer.LocalizedName + "'</color>\n";
            var price = "<color=#FFBE42>" + _puzzleContainer.Price + " " + stringCoins + "</color>";

            var question = string.Format( baseQuestion, title, price);

            MainMenu.Instance.MessageView.AskQuestion(MessageStyle.YesNo, question, () => { BuyPuzzle(); });
        }

        /// <summary>
        /// Shows the global loading indicator, resets the progress threshold to 0 and records the
        /// start time before sending the purchase request.
        /// </summary>
        private void BuyPuzzle()
        {
            MainMenu.Instance.LoadingIndicatorView.SetVisible(true);
            SetProgress(0);

            _buyStartTime = Time.time;
            CommunicationManager.BuyPuzzle(_puzzleContainer.PuzzleMessage.id, _puzzleContainer.PuzzleMessage.price, OnBoughtPuzzle);
        }

        private void OnBoughtPuzzle(AsyncMessage<PurchasedPuzzlesResult> message)
        {
            StartCoroutine(OnBoughtPuzzleCoroutine(message));
        }

        /// <summary>
        /// Makes the result appear at least 0.1 s plus the message animation duration after the
        /// request was sent. For example, with a 0.3 s animation and a 0.25 s round trip it waits
        /// 0.15 s and then two more frames. A slower purchase skips the wait.
        /// </summary>
        private IEnumerator OnBoughtPuzzleCoroutine(AsyncMessage<PurchasedPuzzlesResult> message)
        {
            float buyTime = Time.time - _buyStartTime;
            float delay = 0.1f + MainMenu.Instance.MessageView.AnimationDuration - buyTime;
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
                yield return null;
                yield return null;
            }

            // On success it stores the purchase, animates the coin balance, and replaces the
            // container's message with the first returned puzzle so that UpdateMetaData now sees
            // an owned puzzle. It then reloads the menus and starts a full-image download without
            // playing. On failure it hides the loading state and shows the error.
            if (message.WasSuccesful)
            {
                var result = message.Message;
                CommunicationManager.StorePurchasedPuzzlesResult(result);

                yield return null;

                AudioPlayer.PlaySound("BuySuccess", false);
                MainMenu.Instance.CoinsView.AnimateCoinsValueChange(result.OldCoinBalance, result.NewCoinBalance);

                if (result.Puzzles.Count >= 1)
                {
                    _puzzleContainer.PuzzleMessage = result.Puzzles[0];
                    _puzzleContainer.LoadLocalData();
                    UpdateMetaData(true);
                }

                MainMenu.Instance.ReloadMainMenuContent();

                // When the spotlight is not visible, the view retargets its close animation to the
                // first thumbnail in the user's puzzle list.
                if (MainMenu.Instance.SpotlightView.ThumbnailView.gameObject.activeSelf)
                {
                    MainMenu.Instance.SpotlightView.ReloadCurrentSpotlight();
                }
                else
                {
                    _thumbnail = App.Instance.MainMenu.MyPuzzlesView.GetFirstThumbnailItemView();
                }

                DownloadPuzzle(false);

                string id = _puzzleContainer.TrackingID;
                string coins = _puzzleContainer.PuzzleMessage.price.ToString();
                float sum = _puzzleContainer.PuzzleMessage.price;
                AnalyticsManager.LogEventWithSum("Bought Puzzle", sum, "Puzzle", id, "Coins", coins);
            }
            else
            {
                MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
                SetProgress(2f);
                MainMenu.Instance.MessageView.ShowError(message);
            }
        }

        /// <summary>
        /// Checks device limits and then starts the game from the cached full image, or downloads
        /// the image first.
        /// </summary>
        public void OnTappedPlayGame()
        {
            int punchID = int.Parse(PunchSelectionView.PunchID);

            bool punchIsSupported = true;
            // On one specific Android device model, punch IDs above 200 are refused with an info
            // message.
            if (HardwareHelper.IsAndroid && HardwareHelper.IsDeviceModel("samsung Nexus S"))
            {
                if (punchID > 200)
                {
                    punchIsSupported = false;
                }
            }

            if (!punchIsSupported)
            {
                string message = InternationalizationManager.GetString("detail_message_play_punch_on_device_not_supported");
                MainMenu.Instance.MessageView.ShowInfo(message);
                return;
            }

            var didWarnAboutHighPunchForPhone = PersistenceManager.Instance.GetPlayerPrefsBool("MainMenuDetailViewPlayDidWarnAboutHighPunchOnPhone", false);
            // Phones get a one-time warning for punch IDs of 200 or more, remembered in player
            // prefs. Answering yes calls this method again, and since the flag is now set the
            // second call goes straight on to starting the game.
            if (HardwareHelper.IsPhone && punchID >= 200 && !didWarnAboutHighPunchForPhone)
            {
                PersistenceManager.Instance.SetPlayerPrefsBool("MainMenuDetailViewPlayDidWarnAboutHighPunchOnPhone", true);
                string message = InternationalizationManager.GetString("detail_message_play_punch_not_recommended");
                MainMenu.Instance.MessageView.AskQuestion(MessageStyle.YesNo, message, OnTappedPlayGame);
                return;
            }

            var tex = ImageManager.Instance.LoadTextureFromCache(_puzzleContainer, ImageCacheType.Puzzle);
            if (tex != null)
            {
                StartGame(tex);
                return;
            }

            MainMenu.Instance.LoadingIndicatorView.SetVisible(true);
            SetProgress(0);

            DownloadPuzzle(true);
        }

        /// <summary>
        /// Downloads the full puzzle image and maps download percent to the progress threshold as
        /// 0.05 + percent/100, so 50 % gives 0.55 and 100 % gives 1.05. A result for a container
        /// that is no longer shown is destroyed silently. Otherwise the loading state ends with
        /// SetProgress(2), and the texture either starts the game or is destroyed when only
        /// prefetching. A missing texture shows a download-failed message.
        /// </summary>
        private void DownloadPuzzle(bool playAfterDownloading)
        {
            App.Instance.StartCoroutine(
                ImageManager.Instance.DownloadImage(
                    _puzzleContainer,
                    ImageCacheType.Puzzle,
                    percent =>
                    {
                        SetProgress(0.05f + percent / 100f);
                    },
                    (error, puzzleContainer, texture) =>
                    {
                        if (_puzzleContainer != puzzleContainer)
                        {
                            if (texture != null)
                            {
                                Destroy(texture);
                            }
                            return;
                        }

                        MainMenu.Instance.LoadingIndicatorView.SetVisible(false);
                        SetProgress(2f);
                        if (texture != null)
                        {
                            if (playAfterDownloading)
                            {
                                StartGame(texture);
                            }
                            else
                            {
                                Destroy(texture);
                            }
                        }
                        else
                        {
                            var message = InternationalizationManager.GetString("detail_message_download_failed");
                            MainMenu.Instance.MessageView.ShowInfo(message);
                        }
                    }));
        }

        private void StartGame(Texture2D textureMotif)
        {
            TutorialManager.SignalPerformedCommand(TutorialCommand.DetailViewStartGame);
            StartCoroutine(StartGameCoroutine(textureMotif));
        }

        /// <summary>
        /// Records the play and hands motif, punch and motif ID to GameConfig for the puzzle scene,
        /// logging whether a save game is resumed. The blurred camera texture and the preview
        /// texture are captured before the screen capture and scene load, then released in the load
        /// callback along with the marketing box.
        /// </summary>
        private IEnumerator StartGameCoroutine(Texture2D textureMotif)
        {
            PersistenceManager.Instance.SaveUserDidPlayPuzzle(_puzzleContainer.PuzzleMessage);

            GameConfig.TargetMotive = textureMotif;
            GameConfig.TargetPunch = PunchSelectionView.PunchID;
            GameConfig.TargetMotiveId = _puzzleContainer.PuzzleMessage.id;

            var gameEventType = "New";
            if (_puzzleContainer.HasSaveGame)
            {
                gameEventType = "Savegame";
            }

            var puzzleName = PuzzleContainer.GetStringFromLocalizedStringMessages(_puzzleContainer.PuzzleMessage.names, string.Empty);
            AnalyticsManager.LogGameStarted(gameEventType, GameConfig.TargetPunch, GameConfig.TargetMotiveId, puzzleName);

            var renderTexture = MainMenu.Instance.BlurredCachedCamera.CachedTexture;
            var previewTexture = MotifImage.texture;

            TexturePoolManager.Instance.Purge();

            yield return StartCoroutine(SceneLoader.CaptureScreen());

            SceneLoader.LoadScene(NextScene.Puzzle, () =>
            {
                if (renderTexture != null)
                {
                    RenderTexture.ReleaseTemporary(renderTexture);
                }

                if (previewTexture != null)
                {
                    Destroy(previewTexture);
                }

                MarketingBox.CleanUp();
            });
        }

        /// <summary>
        /// Writes two material thresholds that bracket progress by 0.005 on each side; for example
        /// 0.5 gives 0.495 and 0.505.
        /// </summary>
        public void SetProgress(float progress)
        {
            MotifImage.material.SetFloat("_ThresholdA", progress - 0.005f);
            MotifImage.material.SetFloat("_ThresholdB", progress + 0.005f);
        }

        /// <summary>
        /// The tutorial close step is signalled only when the overlay manager reports that an
        /// overlay was really closed.
        /// </summary>
        private void OnTappedCloseButton()
        {
            var didActuallyCloseOverlay = MainMenu.Instance.MainMenuOverlay.CloseCurrentOverlay();
            if (didActuallyCloseOverlay)
            {
                TutorialManager.SignalPerformedCommand(TutorialCommand.DetailViewOnClose);
            }
        }

        /// <summary>
        /// Clears the current container and shrinks the background from full size to 0.1 over 0.3
        /// s. At the same time it moves the background from the center to the thumbnail's current
        /// position, or to the last stored position when no thumbnail is set. On completion the
        /// view deactivates and releases its preview texture and marketing box.
        /// </summary>
        public void Close()
        {
            _puzzleContainer = null;
            _background.transform.localScale = Vector3.one;
            LeanTween.scale(_background.gameObject, new Vector3(0.1f, 0.1f, 1), 0.3f);

            if (_thumbnail != null)
            {
                _destinationPosition = _thumbnail.transform.position;
                _thumbnail = null;
            }

            _background.transform.localPosition = _centerPosition;
            LeanTween.move(_background.gameObject, _destinationPosition, 0.3f)
                .setOnComplete(() =>
                {
                    gameObject.SetActive(false);

                    DestroyPreviewTexture();
                    MarketingBox.CleanUp();
                });
        }
    }
}
