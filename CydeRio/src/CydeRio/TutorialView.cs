/*
 * Runs scripted tutorials on the main menu as coroutines. Each step shows a message through
 * MessageView and moves the pointing hand onto the control to use. It then yields on WaitFor until
 * the matching TutorialCommand is reported, and logs the step number to analytics. SetupTutorial
 * blocks the main menu and switches to tutorial mode before the first step. CancelTutorial,
 * reached from the Later or Cancel buttons or at the end of the shop tour, stops every coroutine
 * started here and restores normal mode. The static state switched by EnableTutorial (running
 * flag, data source, texture loading, game mode) lives outside this view, and
 * EnableTutorial(false) puts it back.
 */
using System.Collections;
using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CydeRio
{
    public class TutorialView : ViewBase
    {
        [SerializeField] public TutorialMessageView MessageView;

        [SerializeField] public RectTransform HandPosition;
        [SerializeField] public RectTransform HandImage;
        [SerializeField] public RectTransform HandImageTap;
        [SerializeField] public RectTransform HandImageSwipeBoth;
        [SerializeField] public RectTransform HandImageSwipeLeft;
        [SerializeField] public RectTransform HandImageSwipeRight;

        [SerializeField] public Button CancelButton;

        /// <summary>
        /// Intro 1 passes punch "20" with item index 0 and CoreTutorial mode. Intro 2 below passes
        /// "60" with index 2 and AdvancedCoreTutorial.
        /// </summary>
        public void StartIntro1Tutorial()
        {
            gameObject.SetActive(true);
            StartCoroutine(IntroTutorialCoroutine("tutorial_intro_step_", "20", 0, PuzzleMode.CoreTutorial));
        }

        public void StartIntro2Tutorial()
        {
            gameObject.SetActive(true);
            StartCoroutine(IntroTutorialCoroutine("tutorial_intro2_step_", "60", 2, PuzzleMode.AdvancedCoreTutorial));
        }

        /// <summary>
        /// The prefix is set before any ShowStep call. The menu reload runs only after
        /// EnableTutorial has switched the data source and texture loading.
        /// </summary>
        private void SetupTutorial(string prefix)
        {
            MessageView.NextMessageLocalisationPrefix = prefix;
            MainMenu.Instance.IsBlocked = true;
            EnableTutorial(true);
            MainMenu.Instance.ReloadMainMenuContent();
        }

        private IEnumerator IntroTutorialCoroutine(string prefix, string punch, int punchIndex, PuzzleMode puzzleMode)
        {
            SetupTutorial(prefix);

            // The two intros differ here only in their analytics label.
            if (puzzleMode == PuzzleMode.CoreTutorial)
            {
                AnalyticsManager.LogTutorialStep("v1 Basic Tutorial", 0);
            }
            else
            {
                AnalyticsManager.LogTutorialStep("v1 Advanced Tutorial", 0);
            }

            // The first step appears without animation, with the hand placed directly on Continue,
            // while the whole view scales in from zero.
            MessageView.ShowStep(1, 0f, 0f, 1200f, TutorialMessageButtons.Continue, false);
            _background.transform.localScale = Vector2.one;

            ShowPointer(MessageView.ContinueButton, 180f, -40f, 50f, false);

            SetVisibleWithScale(true, Vector2.zero, Vector2.one);

            yield return WaitFor(TutorialCommand.ButtonContinue);
            AnalyticsManager.LogTutorialStep(1);

            // The step 2 message moves left by 110 for each column beyond three. For example, 5
            // columns give -295 - 2 * 110 = -515, and 3 or fewer columns stay at -295.
            int extraColumns = Mathf.Max(0, MainMenu.Instance.MyPuzzlesView.InitialLayout.Columns - 3);
            float xForStep2 = -295 - extraColumns * 110;
            MessageView.ShowStep(2, xForStep2, -160f, 1000f);

            ThumbnailItemView view = MainMenu.Instance.MyPuzzlesView.GetFirstThumbnailItemView();
            ShowPointer(view, 70f, -80f, 50f);

            yield return WaitFor(TutorialCommand.MyPuzzlesOnShowPuzzle);
            AnalyticsManager.LogTutorialStep(2);

            MainMenu.Instance.DetailView.PunchSelectionView.SetPunchDirectly("500");

            MessageView.ShowStep(3, 200f, -200f, 1000f);
            yield return new WaitForSeconds(0.4f);

            PunchSelectionItem punchItem = MainMenu.Instance.DetailView.PunchSelectionView.PunchItems[punchIndex];
            ShowPointer(punchItem, 50f, -50f, 50f);

            // The expected punch value is passed along with the command. punchIndex chose which
            // item the hand points at, and both values come from the Start methods.
            yield return WaitFor(TutorialCommand.DetailViewSelectPunch, punch);
            AnalyticsManager.LogTutorialStep(3);

            MessageView.ShowStep(4, -200f, 50f);
            ShowPointer(MainMenu.Instance.DetailView.PlayButton, 130f, -40f, 50f);

            // Set before waiting for the start command, so it is already in place when that
            // command arrives. EnableTutorial(false) resets it to Normal.
            GameConfig.TargetGameMode = puzzleMode;
            yield return WaitFor(TutorialCommand.DetailViewStartGame);
            AnalyticsManager.LogTutorialStep(4);
        }

        /// <summary>
        /// Button entry point: it counts as a manual start, so the first message is step "1b"
        /// rather than "1".
        /// </summary>
        public void StartShopTutorial()
        {
            StartShopTutorial(false);
        }

        public void StartShopTutorial(bool wasStartedAutomatically)
        {
            gameObject.SetActive(true);
            StartCoroutine(ShopTutorialCoroutine(wasStartedAutomatically));
        }

        private IEnumerator ShopTutorialCoroutine(bool wasStartedAutomatically)
        {
            SetupTutorial("tutorial_shop_step_");
            AnalyticsManager.LogTutorialStep("v1 MainMenu Tutorial", 0);

            // Automatic starts show step "1" and manual ones "1b". Both offer the Yes and Later
            // buttons.
            string firstStep = "1b";
            if (wasStartedAutomatically)
            {
                firstStep = "1";
            }

            MessageView.ShowStep(firstStep, 0f, 0f, 1400f, TutorialMessageButtons.YesAndLater, false);
            ShowPointer(MessageView.ContinueButton, 180f, -40f, 50f, false);

            yield return WaitFor(TutorialCommand.ButtonContinue);
            AnalyticsManager.LogTutorialStep(1);

            ThumbnailScrollViewLayout myPuzzlesViewLayout = MainMenu.Instance.MyPuzzlesView.InitialLayout;
            // The initial grid size replaces "{0}" in the step 2 text. For example, 3 columns by 2
            // rows give "6".
            int numberOfPuzzles = myPuzzlesViewLayout.Columns * myPuzzlesViewLayout.Rows;
            string text = InternationalizationManager.GetString("tutorial_shop_step_2");
            text = text.Replace("{0}", numberOfPuzzles.ToString());
            MessageView.ShowText(text, 0f, 300f);

            Button myPuzzleExpandContractButton = MainMenu.Instance.MyPuzzlesView.ExpandContractButton;
            ShowPointer(myPuzzleExpandContractButton, -40f, -55f, -30f);

            yield return WaitFor(TutorialCommand.MyPuzzlesOnExpand);
            AnalyticsManager.LogTutorialStep(2);

            ThumbnailItemView firstPuzzle = MainMenu.Instance.MyPuzzlesView.GetFirstThumbnailItemView();
            MessageView.ShowStep(3, 300f, -200f);
            ShowPointer(firstPuzzle, 60f, -60f, 50f);

            yield return WaitFor(TutorialCommand.MyPuzzlesOnShowPuzzle);
            AnalyticsManager.LogTutorialStep(3);

            MessageView.ShowStep(4, 300f, -300f);
            yield return new WaitForSeconds(0.4f);

            PunchSelectionItem punch300 = MainMenu.Instance.DetailView.PunchSelectionView.PunchItems[6];
            ShowPointer(punch300, 0f, 0f, 50f, true, "swipe_both");

            // Five selection commands must arrive before the tour moves on. Meanwhile the hand
            // shows the swipe-both image over the item at index 6.
            yield return WaitFor(TutorialCommand.DetailViewSelectPunch);
            yield return WaitFor(TutorialCommand.DetailViewSelectPunch);
            yield return WaitFor(TutorialCommand.DetailViewSelectPunch);
            yield return WaitFor(TutorialCommand.DetailViewSelectPunch);
            yield return WaitFor(TutorialCommand.DetailViewSelectPunch);
            AnalyticsManager.LogTutorialStep(4);

            MessageView.ShowStep(5, -150f, -50f);
            Button detailViewCloseButton = MainMenu.Instance.DetailView.CloseButton;
            ShowPointer(detailViewCloseButton, 45f, -45f, 50f);

            yield return WaitFor(TutorialCommand.DetailViewOnClose);
            AnalyticsManager.LogTutorialStep(5);

            MessageView.ShowStep(6);
            ShowPointer(myPuzzleExpandContractButton, -40f, -55f, -30f);

            yield return WaitFor(TutorialCommand.MyPuzzlesOnExpand);
            AnalyticsManager.LogTutorialStep(6);

            MessageView.ShowStep(7, 0f, 300f);
            Button shopExpandContractButton = MainMenu.Instance.ShopView.ExpandContractButton;
            ShowPointer(shopExpandContractButton, 30f, -55f, 30f);

            yield return WaitFor(TutorialCommand.ShopOnExpand);
            AnalyticsManager.LogTutorialStep(7);

            MessageView.ShowStep(8, 0f, 450f);
            // Steps 8 and 9 point 600 below the shop title with swipe images, and wait for paging
            // right, then left.
            ShowPointer(MainMenu.Instance.ShopView.Title, 0f, -600f, 0f, true, "swipe_left");
            yield return WaitFor(TutorialCommand.ScrollViewPagingRight);
            AnalyticsManager.LogTutorialStep(8);

            MessageView.ShowStep(9, 0f, 450f);
            ShowPointer(MainMenu.Instance.ShopView.Title, 0f, -600f, 0f, true, "swipe_right");
            yield return WaitFor(TutorialCommand.ScrollViewPagingLeft);
            AnalyticsManager.LogTutorialStep(9);

            MessageView.ShowStep(10, 500f, -200f, 1000f);
            ButtonContainer sortingButton = MainMenu.Instance.ShopView.SortingAndCategoryView.SortingButton;
            // The horizontal offset is three quarters of the sorting button's width, for example
            // 150 for a 200-wide button.
            ShowPointer(sortingButton,
                sortingButton.GetRectTransform().rect.size.x * 3f / 4f,
                30f, -10f);

            yield return WaitFor(TutorialCommand.ShopOpenSorting);
            AnalyticsManager.LogTutorialStep(10);

            MessageView.ShowStep(11, 500f, -300f, 1000f);
            // The hand points at the second text item of the sorting popover.
            Text textPrice = MainMenu.Instance.ShopView.SortingAndCategoryView.PopoverSelectionView.TextItems[1];
            ShowPointer(textPrice, 0f, 0f, 50f);

            yield return WaitFor(TutorialCommand.ShopSelectedPrice);
            AnalyticsManager.LogTutorialStep(11);

            MessageView.ShowStep(12, 500f, -300f, 1000f);
            ThumbnailItemView shopFirstThumbnail = MainMenu.Instance.ShopView.GetFirstThumbnailItemView();
            ShowPointer(shopFirstThumbnail, 60f, -60f, 50f);

            yield return WaitFor(TutorialCommand.ShopOnShowPuzzle);
            AnalyticsManager.LogTutorialStep(12);

            MessageView.ShowStep(13, -300f, 300f);
            ShowPointer(MainMenu.Instance.DetailView.BrowseRightButton, 0f, 0f, 5f);
            yield return WaitFor(TutorialCommand.DetailViewBrowse);
            AnalyticsManager.LogTutorialStep(13);

            MessageView.ShowStep(14, -300f, 0);
            ShowPointer(detailViewCloseButton, 45f, -45f, 50f);

            yield return WaitFor(TutorialCommand.DetailViewOnClose);
            AnalyticsManager.LogTutorialStep(14);
            MessageView.ShowStep(15, 0f, 100f);
            ShowPointer(shopExpandContractButton, -35f, -55f, -30f);

            yield return WaitFor(TutorialCommand.ShopOnExpand);
            AnalyticsManager.LogTutorialStep(15);

            MessageView.ShowStep(16, 400f, -300f);

            SpotlightView spotlightView = MainMenu.Instance.SpotlightView;
            ShowPointer(spotlightView.ScrollRect.content, -100f, -100f, -30f);

            yield return WaitFor(TutorialCommand.SpotlightOpen);
            AnalyticsManager.LogTutorialStep(16);

            MessageView.ShowStep(17, -200f, 300f);
            CoinsView coinsView = MainMenu.Instance.CoinsView;
            ShowPointer(coinsView.Button, 30f, -70f, -10f);

            yield return WaitFor(TutorialCommand.InAppPurchaseOpen);
            AnalyticsManager.LogTutorialStep(17);

            MessageView.ShowStep(18, -100f, 480f, 1500f);

            Button closeInAppPurchaseViewButton = MainMenu.Instance.InAppPurchaseView.CloseButton;
            ShowPointer(closeInAppPurchaseViewButton, 10f, -60f, 10f);

            yield return WaitFor(TutorialCommand.InAppPurchaseClose);
            AnalyticsManager.LogTutorialStep(18);

            MessageView.ShowStep(19);

            Button closeSpotlightButton = MainMenu.Instance.SpotlightView.OfferView.CloseButton;
            ShowPointer(closeSpotlightButton, -15f, -70f, -10f);

            yield return WaitFor(TutorialCommand.SpotlightClose);
            AnalyticsManager.LogTutorialStep(19);

            // After the last step, normal mode is restored through the same path as cancelling.
            CancelTutorial();
        }

        /// <summary>
        /// Starts the wait as a coroutine on this component. Yielding it suspends the tutorial
        /// until it finishes, and StopAllCoroutines in CancelTutorial stops it too.
        /// </summary>
        public Coroutine WaitFor(TutorialCommand command)
        {
            return StartCoroutine(TutorialManager.WaitOnlyForCommand(command));
        }

        public Coroutine WaitFor(TutorialCommand command, string param)
        {
            return StartCoroutine(TutorialManager.WaitOnlyForCommand(command, param));
        }

        public override void Initialize()
        {
            base.Initialize();

            MessageView.Initialize();
            // Continue and Yes both signal ButtonContinue, so a step waiting on that command
            // advances from either. Later and the cancel button end the tutorial instead.
            MainMenu.Connect(MessageView.ContinueButton.Button, () => { TutorialManager.SignalPerformedCommand(TutorialCommand.ButtonContinue); }, true, TutorialCommand.ButtonContinue);
            MainMenu.Connect(MessageView.YesButton.Button, () => { TutorialManager.SignalPerformedCommand(TutorialCommand.ButtonContinue); }, true, TutorialCommand.ButtonContinue);
            MessageView.LaterButton.Button.onClick.AddListener(OnTappedCancel);

            CancelButton.onClick.AddListener(OnTappedCancel);
        }

        private void OnTappedCancel()
        {
            // Taps are ignored while InteractionSpacer.IsTooNarrow() is true, before any sound,
            // analytics or cancelling happens.
            if (InteractionSpacer.IsTooNarrow())
            {
                return;
            }

            AudioManager.PlayClick();
            AnalyticsManager.LogTutorialCanceled();
            CancelTutorial();
        }

        /// <summary>
        /// Tutorial mode reads from local resources and loads textures immediately. Turning it off
        /// returns to online data and resets the game mode to Normal.
        /// </summary>
        public void EnableTutorial(bool enableTutorial)
        {
            if (enableTutorial)
            {
                TutorialManager.IsTutorialRunning = true;
                PersistenceManager.Instance.DataSource = DataSource.LocalResources;
                TexturePoolManager.LoadResourcesInstantaneously = true;
            }
            else
            {
                TutorialManager.IsTutorialRunning = false;
                PersistenceManager.Instance.DataSource = DataSource.OnlineData;
                TexturePoolManager.LoadResourcesInstantaneously = false;
                GameConfig.TargetGameMode = PuzzleMode.Normal;
            }
        }

        private void CancelTutorial()
        {
            // Coroutines stop first, so no pending wait can resume a step after the view is hidden
            // and normal mode is restored.
            StopAllCoroutines();
            gameObject.SetActive(false);
            EnableTutorial(false);
            MainMenu.TutorialWasStartedAutomatically = false;

            // The menu is unblocked before it reloads, reversing what SetupTutorial set up.
            MainMenu.Instance.IsBlocked = false;
            MainMenu.Instance.ReloadMainMenuContent();
            MainMenu.Instance.OnMainMenuStarted(false);
        }

        public void ShowPointer(Component target, float offsetX = 0f, float offsetY = 0f, float rotation = 50f,
            bool animated = true, string symbol = "tap")
        {
            // Pending hand tweens are cancelled, so an earlier animation cannot keep moving the
            // hand after the new target is set.
            LeanTween.cancel(HandImage.gameObject);
            LeanTween.cancel(HandPosition.gameObject);

            // Only the image whose name equals symbol (case-sensitive) is shown. An unknown symbol
            // hides all four.
            ShowSymbol(HandImageTap, "tap", symbol);
            ShowSymbol(HandImageSwipeBoth, "swipe_both", symbol);
            ShowSymbol(HandImageSwipeLeft, "swipe_left", symbol);
            ShowSymbol(HandImageSwipeRight, "swipe_right", symbol);

            // HandPosition follows the target's world position, while HandImage sits at this local
            // offset and rotation. Animated moves take 0.2 s; otherwise the values are set at
            // once.
            Vector2 position = new Vector2(offsetX, offsetY);

            if (animated)
            {
                LeanTween.move(HandPosition.gameObject, target.transform.position, 0.2f);
                LeanTween.rotateLocal(HandImage.gameObject, new Vector3(0f, 0f, rotation), 0.2f);
                LeanTween.move(HandImage, position, 0.2f);
            }
            else
            {
                HandPosition.transform.position = target.transform.position;
                HandImage.transform.localRotation = Quaternion.Euler(0f, 0f, rotation);
                HandImage.anchoredPosition = position;
            }
        }

        private void ShowSymbol(RectTransform view, string condition, string symbol)
        {
            GameObjectHelper.EnableGameObject(view.gameObject, condition.Equals(symbol));
        }

        private void ShowRandomStep()
        {
            string intro = RandomHelper.GetRandomElement("intro", "intro2", "shop");
            string key = "tutorial_" + intro;
            key += "_step_";
            int step = Random.Range(1, 5);
            if (intro.Equals("shop"))
            {
                step = Random.Range(1, 19);
            }

            key += step;
            Debug.Log("showing random tutorial key=" + key);
            MessageView.SetText(key, 1200f);
        }
    }
}
