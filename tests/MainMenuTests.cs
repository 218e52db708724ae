using System;
using System.IO;
using System.Linq;
using CydeRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

// The main menu's jobs, each from the view the player uses, on the engine stand-in against the backend stand-in.
[Collection("Engine")]
public class MainMenuTests
{
    [Fact]
    public void BootScreenOpensMainMenuWithCombinedData()
    {
        MainMenu menu = MainMenuScene.Boot();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // The shop keeps the backend's order; with no account yet, the coins read 0 and nothing is
        // owned.
        Assert.Equal(new[] { "forest", "castle", "harbour", "sunset" }, menu.ShopView.Puzzles.Select(p => p.PuzzleMessage.id));
        Assert.Equal("0", menu.CoinsView.CoinsText.text);
        Assert.Empty(menu.MyPuzzlesView.Puzzles);
    }

    [Fact]
    public void OfflineBootTellsThereIsNoInternetConnection()
    {
        // Shared is touched first so that the server exists before its host and port variables are
        // saved for the restore in finally.
        _ = Backend.BackendServer.Shared;
        string host = Environment.GetEnvironmentVariable(Backend.BackendServer.HostVariable), port = Environment.GetEnvironmentVariable(Backend.BackendServer.PortVariable);
        // Port 0 makes the system pick a free port; stopping the listener leaves that port closed,
        // so a connection to it is refused.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        string closed = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        try
        {
            // A refused connection, and a host that is not known.
            foreach ((string h, string p) in new[] { ("localhost", closed), ("offline.invalid", port) })
            {
                Environment.SetEnvironmentVariable(Backend.BackendServer.HostVariable, h);
                Environment.SetEnvironmentVariable(Backend.BackendServer.PortVariable, p);
                MainMenuScene.Boot();
                // Each boot must end in the no-connection message, which Answer reads and closes
                // with OK.
                Assert.Equal(InternationalizationManager.GetString("communication_error_no_internet_connection"), MainMenuScene.Answer("OK"));
            }
        }
        finally
        {
            // The real host and port come back even when an assertion fails, because the later
            // tests reach the server through them.
            Environment.SetEnvironmentVariable(Backend.BackendServer.HostVariable, host);
            Environment.SetEnvironmentVariable(Backend.BackendServer.PortVariable, port);
        }
    }

    [Fact]
    public void GooglePlayDeviceBootsOnceItsExpansionFileIsThere()
    {
        // PUZZLE_OBB_SOURCE points the app at this file, and the file is expected afterwards in
        // the downloader's expansion path.
        string expansion = Path.Combine(Path.GetTempPath(), "main.1.com.example.puzzle.obb");
        File.WriteAllText(expansion, "expansion");
        Environment.SetEnvironmentVariable("PUZZLE_OBB_SOURCE", expansion);
        // An Android 6 device; the player grants the permission the app asks for.
        Assert.Null(MainMenuScene.Boot(device: () => EngineHost.Platform = RuntimePlatform.Android));
        RequestPermissionView permission = Object.FindObjectOfType<RequestPermissionView>();
        Assert.Equal(InternationalizationManager.GetString("google_play_obb_permission_explanation"), PuzzleScene.Get<Text>(permission, "_text").text);
        // The view's button asks for the permission, AnswerPermission then grants it, and only
        // then does the menu scene load.
        MainMenuScene.Click(PuzzleScene.Get<Button>(permission, "_button"));
        Assert.True(EngineHost.AnswerPermission(true));
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        // The expansion file has been copied to the place the downloader reads it from.
        Assert.True(File.Exists(Path.Combine(GooglePlayDownloader.GetExpansionFilePath(), "main.1.com.example.puzzle.obb")));

        // A push notification reaches the device through Google Cloud Messaging and shows in the menu.
        EngineHost.RunSeconds(2);
        Program.Command("push New puzzles in the shop");
        // The push's text must come up as a message in the menu.
        Assert.Equal("New puzzles in the shop", MainMenuScene.Answer("OK"));
    }

    [Fact]
    public void AndroidStartNoticeReachesTheSwitchedOffCrossPromoOnce()
    {
        // An Android device whose expansion file is in place: the menu opens and its CrossPromo notices the start.
        MainMenuScene.Boot(device: () =>
        {
            EngineHost.Platform = RuntimePlatform.Android;
            File.WriteAllText(Path.Combine(GooglePlayDownloader.GetExpansionFilePath(), "main.1.com.example.puzzle.obb"), "expansion");
        });
        CrossPromo crossPromo = Object.FindObjectOfType<CrossPromo>();
        // Loading the menu scene again must not make a second CrossPromo: the one found before
        // survives and stays the only one.
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunSeconds(1);
        Assert.Same(crossPromo, Assert.Single(Object.FindObjectsOfType<CrossPromo>()));
        Assert.Equal("CydeRio", RenmeRia.RDWebManager.AppID);
        // The service's switch is off: no popup, no web page.
        Assert.DoesNotContain(MainMenuScene.Log, l => l.Contains("OpenURL"));
    }

    /// <summary>
    /// Gives the puzzle ids in display order, as an array, so Assert.Equal compares the whole
    /// sequence.
    /// </summary>
    static string[] Ids(ThumbnailScrollView view) => view.Puzzles.Select(p => p.PuzzleMessage.id).ToArray();

    [Fact]
    public void ShopSortsAndFiltersWhenExpanded()
    {
        MainMenuScene.Boot();
        // The categories offered are those stored when the menu scene loads.
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunSeconds(1);
        MainMenu menu = MainMenu.Instance;
        ThumbnailScrollView shop = menu.ShopView;
        // Expanding maximizes the shop and hides the spotlight, and RunUntil waits until the new
        // state is reached.
        MainMenuScene.Click(shop.ExpandContractButton);
        MainMenuScene.RunUntil(() => shop.State == ThumbnailScrollViewState.Maximized);
        Assert.False(menu.SpotlightView.gameObject.activeSelf);

        PopoverSelectionView popover = shop.SortingAndCategoryView.PopoverSelectionView;
        MainMenuScene.Click(shop.SortingAndCategoryView.SortingButton.Button);
        // Sorting by price gives sunset, harbour, castle, forest, which rises with the prices 0,
        // 30 and 80 that BackendServiceTests pays for the first three.
        MainMenuScene.Click(popover.TextItems.First(t => t.text == InternationalizationManager.GetString("scrollview_sorting_price")));
        Assert.Equal(new[] { "sunset", "harbour", "castle", "forest" }, Ids(shop));

        MainMenuScene.Click(shop.SortingAndCategoryView.CategoryButton.Button);
        // Only the puzzles of the Cities category remain, and the popover closes after the choice.
        MainMenuScene.Click(popover.TextItems.First(t => t.text == "Cities"));
        Assert.Equal(new[] { "harbour", "castle" }, Ids(shop));
        Assert.False(popover.IsVisible);

        // Contracting back to Initial shows the spotlight again.
        MainMenuScene.Click(shop.ExpandContractButton);
        MainMenuScene.RunUntil(() => shop.State == ThumbnailScrollViewState.Initial);
        Assert.True(menu.SpotlightView.gameObject.activeSelf);
    }

    [Fact]
    public void OptionsCreditsAndLinks()
    {
        MainMenu menu = MainMenuScene.Boot();
        OptionsView options = menu.OptionsView;
        // Opening the options hides the main canvas until the options close.
        MainMenuScene.Click(menu.OptionsButton);
        Assert.True(options.IsVisible);
        Assert.False(menu.MainMenuCanvas.gameObject.activeSelf);
        CydeRio.ButtonContainer music = PuzzleScene.Get<CydeRio.ButtonContainer>(options, "_musicButton");
        // One tap on each audio button mutes music and sounds, and the music button's label
        // changes with it.
        MainMenuScene.Click(music.Button);
        MainMenuScene.Click(PuzzleScene.Get<CydeRio.ButtonContainer>(options, "_soundEffectButton").Button);
        Assert.True(AudioPlayer.MuteMusic && AudioPlayer.MuteSounds);
        Assert.Equal(InternationalizationManager.GetString("main_options_music_off"), music.Text.text);

        // Signed out, the first tap signs in to the game network; then the boards open.
        Button leaderboards = PuzzleScene.Get<Button>(options, "_showLeaderboardsButton");
        // Two taps raise the leaderboard count by one, because while signed out the first tap only
        // signs in.
        int shown = Prime31.PlayGameServices.leaderboardsShown;
        MainMenuScene.Click(leaderboards);
        MainMenuScene.Click(leaderboards);
        Assert.Equal(shown + 1, Prime31.PlayGameServices.leaderboardsShown);
        // Now signed in, a single tap on achievements shows them.
        shown = Prime31.PlayGameServices.achievementsShown;
        MainMenuScene.Click(PuzzleScene.Get<Button>(options, "_showAchievementsButton"));
        Assert.Equal(shown + 1, Prime31.PlayGameServices.achievementsShown);
        MainMenuScene.Click(PuzzleScene.Get<Button>(options, "_downloadPuzzleButton"));
        // A fresh player owns nothing, so there is nothing left to download.
        Assert.Equal(InternationalizationManager.GetString("puzzle_download_message_all_downloaded"), MainMenuScene.Answer("OK"));
        // Support opens a mail link through Application.OpenURL, which the log records.
        MainMenuScene.Click(PuzzleScene.Get<Button>(options, "_customerSupportButton"));
        Assert.Contains(MainMenuScene.Log, l => l.StartsWith("Log: Application.OpenURL: mailto:"));
        MainMenuScene.Click(PuzzleScene.Get<Button>(options, "_closeButton"));
        Assert.True(menu.MainMenuCanvas.gameObject.activeSelf);
        MainMenuScene.Click(menu.OptionsButton);
        // Escape closes the reopened options, and half a second passes before the check.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.5f);
        Assert.False(options.IsVisible);

        MainMenuScene.Click(menu.CreditsButton);
        Assert.True(menu.CreditsView.IsVisible);
        // The overlay's close button closes the credits.
        MainMenuScene.Click(menu.MainMenuOverlay._closeButton);
        Assert.False(menu.CreditsView.IsVisible);
        MainMenuScene.Click(menu.PrivacyButton);
        MainMenuScene.Click(menu.MoreGamesButton);
        MainMenuScene.Click(menu.NewsButton);
        // Substring(26) cuts off the 26-character prefix "Log: Application.OpenURL: ", and
        // TakeLast(3) keeps the URLs of the last three taps in tap order: privacy, more games,
        // news.
        string[] opened = MainMenuScene.Log.Where(l => l.StartsWith("Log: Application.OpenURL: ")).Select(l => l.Substring(26)).TakeLast(3).ToArray();
        Assert.Equal(ConfigurationManager.PrivacyPolicyURL, opened[0]);
        Assert.StartsWith("market://search", opened[1]);
        Assert.StartsWith("http://", opened[2]);
    }

    [Fact]
    public void PushSignUpMessagesAndOptOut()
    {
        MainMenuScene.Boot();
        // The sign-up question comes when the menu scene loads again, e.g. back from a puzzle.
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunSeconds(1);
        MainMenu menu = MainMenu.Instance;
        // Answering Yes to the sign-up request leads to the device's token being registered with
        // the server once push is enabled.
        Assert.Equal(InternationalizationManager.GetString("push_sign_up_request_android"), MainMenuScene.Answer("Yes"));
        var provider = SolbeVan.Fenvitia.PushNotification.PushNotificationManager.Provider;
        MainMenuScene.RunUntil(() => CydeRioPushNotificationManager.IsPushAndAlertEnabled);
        Assert.True(Backend.BackendServer.Shared.IsRegisteredForPush(provider.GetDeviceToken()));

        // Call raises a notification with a message and a link on the provider, and Yes on the
        // message opens the link.
        PuzzleScene.Call(provider, "RaiseReceivedNotificationEvent", "New puzzles", "https://news.example/");
        Assert.Equal("New puzzles", MainMenuScene.Answer("Yes"));
        Assert.Equal("Log: Application.OpenURL: https://news.example/", MainMenuScene.Log.Last(l => l.Contains("OpenURL")));

        MainMenuScene.Click(menu.OptionsButton);
        // Switching push off in the options removes the device token from the server.
        MainMenuScene.Click(PuzzleScene.Get<CydeRio.ButtonContainer>(menu.OptionsView, "_pushNotificationsButton").Button);
        MainMenuScene.RunUntil(() => !Backend.BackendServer.Shared.IsRegisteredForPush(provider.GetDeviceToken()));
    }

    [Fact]
    public void ThirdStartAsksForRatingHintsAtCoinsAndBackButtonQuits()
    {
        // AppStart at 2 makes this boot the third start, which asks for a review; the 150 coins
        // are what the coins hint must name.
        MainMenu menu = MainMenuScene.Boot(device: () => { PersistenceManager.Instance.AppStart = 2; PersistenceManager.Instance.Coins = 150; });
        Assert.Equal(InternationalizationManager.GetString("message_review_question"), MainMenuScene.Answer("OK"));
        // OK on the review question opens the app's store page.
        Assert.Equal("Log: Application.OpenURL: market://details?id=com.example.puzzle", MainMenuScene.Log.Last(l => l.Contains("OpenURL")));

        MainMenuScene.RunUntil(() => menu.RemainingCoinsInfoView.IsVisible);
        // The coin count is shown inside a color tag.
        Assert.Contains("<color=#FFBE42>" + PersistenceManager.Instance.Coins + " start coins</color>", PuzzleScene.Get<Text>(menu.RemainingCoinsInfoView, "_text").text);
        // Waits for the close button to reach full size before tapping it.
        MainMenuScene.RunUntil(() => PuzzleScene.Get<Button>(menu.RemainingCoinsInfoView, "_closeButton").transform.localScale.x == 1);
        MainMenuScene.Click(PuzzleScene.Get<Button>(menu.RemainingCoinsInfoView, "_closeButton"));
        Assert.False(menu.RemainingCoinsInfoView.IsVisible);

        // Back closes the quit question; asked again, yes quits.
        EngineHost.PressKey(KeyCode.Escape);
        // Answer(null) reads the quit question without pressing a button, so the next Escape is
        // what closes it.
        Assert.Equal(InternationalizationManager.GetString("message_quit_application"), MainMenuScene.Answer(null));
        EngineHost.RunSeconds(0.5f);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.5f);
        Assert.False(menu.MessageView.IsVisible);
        EngineHost.PressKey(KeyCode.Escape);
        Assert.Equal(InternationalizationManager.GetString("message_quit_application"), MainMenuScene.Answer("Yes"));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void BlockedVersionAsksOnlyForTheUpdate()
    {
        // A stored blocked version equal to the running one blocks the menu.
        MainMenu menu = MainMenuScene.Boot(device: () => PersistenceManager.Instance.BlockedAppVersion = ConfigurationManager.ApplicationVersion);
        Assert.True(menu.IsBlocked);
        // OK does not unblock: the message stays up and the store page is opened.
        Assert.Equal(InternationalizationManager.GetString("message_user_management_requires_app_update"), MainMenuScene.Answer("OK"));
        Assert.True(menu.MessageView.IsVisible);
        Assert.Contains("Log: Application.OpenURL: market://details?id=com.example.puzzle", MainMenuScene.Log);
    }

    [Fact]
    public void LowStorageBlocksUntilACheckAgainFindsSpace()
    {
        // A device whose storage holds 50 MB: a small file system of its own (mounting it needs root, as here).
        string storage = Path.Combine(Path.GetTempPath(), "puzzle-storage-" + Guid.NewGuid());
        Directory.CreateDirectory(storage);
        // The mount must succeed, so the test fails rather than run on ordinary disk space.
        Assert.Equal(0, Run("mount", "-t tmpfs -o size=50m tmpfs " + storage));
        try
        {
            // PUZZLE_DATA_DIR sends the app's data into the small mount.
            MainMenu menu = MainMenuScene.Boot(device: () => Environment.SetEnvironmentVariable("PUZZLE_DATA_DIR", storage));
            Assert.True(menu.IsBlocked);
            // The message is formatted with 100 as the needed capacity, more than the 50 MB
            // mounted, and says device where the text says iPad; Answer(null) leaves it open.
            Assert.Equal(string.Format(InternationalizationManager.GetString("message_requires_minimum_capacity"), "100").Replace("iPad", "device"), MainMenuScene.Answer(null));
            // Grown to 200 MB, the storage passes the check that OK makes the app run again.
            Assert.Equal(0, Run("mount", "-o remount,size=200m " + storage));
            MainMenuScene.Answer("OK");
            Assert.False(menu.IsBlocked);
        }
        finally
        {
            // Unmounts even when a check fails; the exit code is ignored here.
            Run("umount", storage);
        }
    }

    /// <summary>
    /// Starts the command, waits for it and returns its exit code, 0 meaning success.
    /// </summary>
    static int Run(string command, string arguments)
    {
        using var process = System.Diagnostics.Process.Start(command, arguments);
        process.WaitForExit();
        return process.ExitCode;
    }

    [Fact]
    public void FirstStartTeachesAPuzzleThenTheShopTutorialCanBeLeft()
    {
        // firstStart boots as a first launch, which starts the tutorial.
        MainMenu menu = MainMenuScene.Boot(firstStart: true);
        TutorialView tutorial = menu.TutorialView;
        Assert.True(CydeRio.TutorialManager.IsTutorialRunning);
        MainMenuScene.Click(tutorial.MessageView.ContinueButton.Button);
        // The tutorial has the player open the first owned puzzle and choose its first piece
        // count.
        MainMenuScene.Click(menu.MyPuzzlesView.GetFirstThumbnailItemView());
        EngineHost.RunSeconds(0.5f);
        MainMenuScene.Click(menu.DetailView.PunchSelectionView.PunchItems[0]);
        MainMenuScene.Click(menu.DetailView.PlayButton);
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "Puzzle");
        // Play starts the puzzle scene in tutorial mode with the first piece count, 20.
        Assert.Equal((PuzzleMode.CoreTutorial, "20"), (GameConfig.TargetGameMode, GameConfig.TargetPunch));

        // Back from the tutorial puzzle, the shop tutorial starts; Later leaves it for the normal menu.
        SceneLoader.FinishLoading();
        SceneLoader.LoadScene(NextScene.MainMenu, null);
        // Waits for the newly loaded menu, a different MainMenu instance, to show the shop
        // tutorial.
        MainMenuScene.RunUntil(() => MainMenu.Instance != menu && MainMenu.Instance.TutorialView.IsVisible);
        menu = MainMenu.Instance;
        MainMenuScene.Click(menu.TutorialView.MessageView.LaterButton.Button);
        Assert.False(CydeRio.TutorialManager.IsTutorialRunning);
        Assert.False(menu.TutorialView.IsVisible);
        // After the tutorial is left, the shop fills with the catalogue, harbour among it.
        MainMenuScene.RunUntil(() => menu.ShopView.Puzzles.Any(p => p.PuzzleMessage.id == "harbour"));
    }
}

[Collection("Engine")]
public class PurchaseTests
{
    /// <summary>
    /// Searches every page of the view; empty slots have no PuzzleContainer, hence the ?., and
    /// First throws when no thumbnail has the id.
    /// </summary>
    static ThumbnailItemView Thumbnail(ThumbnailScrollView view, string id) =>
        view.Pages.SelectMany(p => p.ThumbnailItemViews).First(t => t.PuzzleContainer?.PuzzleMessage.id == id);

    /// <summary>
    /// Taps the buy button named by its field, confirms the question with Yes and waits until the
    /// loading indicator is gone, which marks the end of the server call.
    /// </summary>
    static void Buy(DetailView detail, string button = "_buyButton")
    {
        MainMenuScene.Click(PuzzleScene.Get<DetailViewBuyButton>(detail, button).Button);
        MainMenuScene.Answer("Yes");
        MainMenuScene.RunUntil(() => !MainMenu.Instance.LoadingIndicatorView.gameObject.activeSelf);
    }

    static void BuyDiscounted(DetailView detail) => Buy(detail, "_buyWithDiscountButton");

    // Browsing waits for the preview download of the puzzle shown.
    static void BrowseLeft(DetailView detail)
    {
        MainMenuScene.Click(detail.BrowseLeftButton);
        // Polls the view's _isDownloadingPreviewImage flag until it is false.
        MainMenuScene.RunUntil(() => !PuzzleScene.Get<bool>(detail, "_isDownloadingPreviewImage"));
    }

    [Fact]
    public void BuyPuzzlesWithCoinsFromDetailView()
    {
        MainMenu menu = MainMenuScene.Boot();
        MainMenuScene.Click(Thumbnail(menu.ShopView, "sunset"));
        // The first purchase makes a temporary account with 100 coins, and sunset is free, so 100
        // is shown.
        Buy(menu.DetailView);
        Assert.True(menu.DetailView.PlayButton.gameObject.activeSelf);
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "100");

        // Another device spends coins meanwhile: the server refuses, the message view tells, the balance is reloaded.
        var user = new PeldeRen.UserCredentials(ProtoDataModel.AuthIdType.TEMP, PersistenceManager.Instance.TempAuthID, PersistenceManager.Instance.TempAccessToken);
        new PeldeRen.ShopService("localhost", Backend.BackendServer.Shared.Port, ProtoDataModel.ClientDeviceType.IPAD, ProtoDataModel.ClientVersion.V1_7).buyPuzzle("harbour", 30, user);
        BrowseLeft(menu.DetailView);
        BrowseLeft(menu.DetailView);
        // The app still believes it has 100 coins, so it sends the purchase. The server refuses
        // it, the message is shown, and the balance and owned puzzles are reloaded, including
        // harbour, which was bought elsewhere.
        BuyDiscounted(menu.DetailView);
        Assert.Equal(InternationalizationManager.GetString("message_error_insufficient_coins"), MainMenuScene.Answer("OK"));
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "70");
        Assert.Equal(new[] { "harbour", "sunset" }, menu.MyPuzzlesView.Puzzles.Select(p => p.PuzzleMessage.id).OrderBy(id => id));

        // Too few coins: the question leads to the coin shop.
        BuyDiscounted(menu.DetailView);
        MainMenuScene.RunUntil(() => menu.InAppPurchaseView.IsVisible);
    }

    [Fact]
    public void CoinShopBuysThroughEditorStoreAndRedeemsOnlyPaidReceipts()
    {
        MainMenu menu = MainMenuScene.Boot();
        MainMenuScene.Click(menu.CoinsView.Button);
        // The coin packages are the children of the view's _packages transform.
        Transform packages = PuzzleScene.Get<RectTransform>(menu.InAppPurchaseView, "_packages");
        Assert.Equal(5, packages.childCount);
        // The first package's price label is found by its path under the package.
        Assert.Equal("???", packages.GetChild(0).Find("7 Buy Button/Price").GetComponent<Text>().text);

        // The editor store's receipt is unpaid: the server refuses it and the receipt is dropped.
        MainMenuScene.Click(packages.GetChild(0).GetComponent<Button>());
        // Yes on the purchase question starts the editor store.
        MainMenuScene.Answer("Yes");
        Assert.Equal(InternationalizationManager.GetString("application_error_invalid_iap_receipt"), MainMenuScene.Answer("OK"));
        // The refused receipt is not kept for a later try.
        Assert.Empty(PersistenceManager.Instance.LastInAppPurchaseReceipt);

        // A receipt left from a purchase the app could not redeem, which the store confirms as paid.
        Backend.BackendServer.Shared.RegisterPaidReceipt("FakeReceipt", "puzzle.coinpack.2");
        PersistenceManager.Instance.LastInAppPurchaseReceipt = "FakeReceipt";
        PersistenceManager.Instance.LastInAppPurchaseID = "puzzle.coinpack.2";
        MainMenuScene.Click(menu.InAppPurchaseView.CloseButton);
        // The purchase made a temporary account, which the options show.
        MainMenuScene.Click(menu.OptionsButton);
        Assert.Equal("Temp ID: " + PersistenceManager.Instance.TempAuthID, PuzzleScene.Get<Text>(menu.OptionsView, "_userIdText").text);
        MainMenuScene.Click(PuzzleScene.Get<Button>(menu.OptionsView, "_closeButton"));
        // Reopening the coin shop finds the stored receipt and offers to redeem it.
        MainMenuScene.Click(menu.CoinsView.Button);
        // Back on the message goes on to the redemption as its OK does.
        Assert.Equal(InternationalizationManager.GetString("message_unredeemed_iap_receipt"), MainMenuScene.Answer(null));
        EngineHost.PressKey(KeyCode.Escape);
        // The account made by the purchase attempt has 100 coins, and pack 2 adds 250, as in
        // BackendServiceTests, giving 350.
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "350");
    }

    [Fact]
    public void SpotlightShowsOffersAndNewsAndSellsTheBundle()
    {
        MainMenu menu = MainMenuScene.Boot();
        MainMenuScene.Click(Thumbnail(menu.ShopView, "sunset"));
        // Buying sunset makes an account with 100 coins, which the bundle needs.
        Buy(menu.DetailView);
        MainMenuScene.Click(menu.DetailView.CloseButton);
        // The purchase reloaded the shop under the detail view; its images load all the same.
        MainMenuScene.RunUntil(() => Thumbnail(menu.MyPuzzlesView, "sunset").Image.texture != null);
        SpotlightItemView[] items = menu.SpotlightView.ScrollRect.content.GetComponentsInChildren<SpotlightItemView>();

        // The news item opens the spotlight with the news text in its header.
        MainMenuScene.Click(items.First(i => i.PuzzleContainer.NewsItemMessage != null));
        Assert.Equal(SpotlightViewState.Opened, menu.SpotlightView.State);
        Assert.Equal("Have fun.", menu.SpotlightView.HeaderNewsView.ScrollView.content.GetComponentInChildren<Text>().text);
        MainMenuScene.Click(menu.SpotlightView.OfferView.CloseButton);

        MainMenuScene.Click(items.First(i => i.PuzzleContainer.PromoItemMessage != null));
        // The promo item lists the bundle's puzzles, castle before harbour.
        Assert.Equal(new[] { "castle", "harbour" }, menu.SpotlightView.ThumbnailView.Puzzles.Select(p => p.PuzzleMessage.id));
        MainMenuScene.Click(PuzzleScene.Get<Button>(menu.SpotlightView.OfferView, "_buySpotlightButton"));
        MainMenuScene.Answer("Yes");
        // The bundle's 90 coins leave 100 - 90 = 10, and the test also waits for the download view
        // to close.
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "10" && !menu.PuzzleDownloadView.IsVisible);
        // Sunset plus the two puzzles of the bundle.
        Assert.Equal(3, menu.MyPuzzlesView.Puzzles.Count);
        // The bought puzzle's image has been downloaded into the puzzle cache.
        Assert.True(ImageManager.Instance.IsTextureInCache(menu.MyPuzzlesView.Puzzles.First(p => p.PuzzleMessage.id == "castle"), ImageCacheType.Puzzle));
    }

    [Fact]
    public void DetailViewBrowsesAndShowsStarsAndBestTimeOfTheChosenPieceCount()
    {
        MainMenu menu = MainMenuScene.Boot();
        // A rating is saved for sunset at 60 pieces before the detail view opens.
        PuzzleRatingManager.Instance.SavePuzzlePunchRating("sunset", 60, 125, false);
        MainMenuScene.Click(Thumbnail(menu.ShopView, "sunset"));
        Buy(menu.DetailView);
        // Item index 2 is the 60-piece choice, and the index, not the piece count, is what is
        // stored as the last selected punch.
        MainMenuScene.Click(menu.DetailView.PunchSelectionView.PunchItems[2]);
        Assert.Equal("60", menu.DetailView.PunchSelectionView.PunchID);
        Assert.Equal(2, PersistenceManager.Instance.LastSelectedPunch);
        var rating = PuzzleRatingManager.Instance.GetPunchRatingForPuzzleAndPunch("sunset", 60);
        var description = PuzzleScene.Get<DetailViewDescriptionView>(menu.DetailView, "_descriptionView");
        Assert.Equal(ScoreManager.ConvertPuzzlePunchRatingToString(rating), PuzzleScene.Get<Text>(description, "_highscoreValue").text);
        // The first star is fully opaque only when the rating has at least one star.
        Assert.Equal(rating.stars >= 1 ? 1 : 0, PuzzleScene.Get<Image>(description, "_filledStarImage1").color.a);

        BrowseLeft(menu.DetailView);
        // One step left from sunset is harbour, which is not owned, so there is no best time and a
        // buy button shows instead.
        Assert.Equal("Harbour", PuzzleScene.Get<Text>(description, "_puzzleNameValue").text);
        Assert.False(PuzzleScene.Get<Text>(description, "_highscoreValue").gameObject.activeSelf);
        Assert.True(PuzzleScene.Get<DetailViewBuyButton>(menu.DetailView, "_buyButton").gameObject.activeSelf);
    }

    [Fact]
    public void SaveGameResumesOrIsDeletedAndPlayGoesThroughTheLoadingScene()
    {
        MainMenu menu = MainMenuScene.Boot();
        // What the puzzle scene stores when the player leaves a puzzle unfinished.
        PuzzleSessionService.Store(new ProtoDataModel.PuzzleSession { puzzle = new ProtoDataModel.PuzzleSave { puzzleId = "sunset", punchId = "100" }, progress = 0.4f });
        MainMenuScene.Click(Thumbnail(menu.ShopView, "sunset"));
        Buy(menu.DetailView);
        Text play = menu.DetailView.PlayButton.GetComponentInChildren<Text>();
        // With a stored session the play button reads continue, and the piece count is preset to
        // the session's.
        Assert.Equal((InternationalizationManager.GetString("detail_continue"), "100"), (play.text, menu.DetailView.PunchSelectionView.PunchID));

        MainMenuScene.Click(menu.DetailView.PunchSelectionView.PunchItems[0]);
        // Choosing another piece count asks to delete the save; Yes deletes it, and the button
        // goes back to play with 20 pieces.
        Assert.Equal(InternationalizationManager.GetString("detail_message_delete_savegame"), MainMenuScene.Answer("Yes"));
        Assert.Null(PuzzleSessionService.GetSession("sunset"));
        Assert.Equal((InternationalizationManager.GetString("detail_play"), "20"), (play.text, menu.DetailView.PunchSelectionView.PunchID));

        MainMenuScene.Click(menu.DetailView.PlayButton);
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "Puzzle");
        // Play hands the puzzle id, the piece count and the loaded motive to the puzzle scene
        // through GameConfig, and the SceneLoader stays alive during loading.
        Assert.Equal(("sunset", "20"), (GameConfig.TargetMotiveId, GameConfig.TargetPunch));
        Assert.NotNull(GameConfig.TargetMotive);
        Assert.NotNull(SceneLoader.Instance);

        // The puzzle scene reports it is ready, and later goes back to the menu.
        SceneLoader.FinishLoading();
        SceneLoader.LoadScene(NextScene.MainMenu, null);
        // Back in the menu, the SceneLoader is gone.
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && SceneLoader.Instance == null);
    }

    [Fact]
    public void DetailViewShowsTheMarketingBoxOfThePuzzle()
    {
        MainMenu menu = MainMenuScene.Boot();
        MainMenuScene.Click(Thumbnail(menu.ShopView, "forest"));
        // Forest is a puzzle with a marketing box.
        MarketingBoxView box = menu.DetailView.MarketingBox;
        Assert.True(box.gameObject.activeSelf);
        Text[] texts = box.BackgroundImage.GetComponentsInChildren<Text>();
        Assert.Equal(new[] { "The forest as a print", "Order" }, texts.Select(t => t.text));
        // The second text, the order link, opens the print's shop page.
        MainMenuScene.Click(texts[1]);
        Assert.Equal("Log: Application.OpenURL: https://shop.example/forest-print", MainMenuScene.Log.Last(l => l.Contains("OpenURL")));
        MainMenuScene.Click(box.CloseButton);
        // Closing shrinks the box to zero scale rather than deactivating its object.
        Assert.Equal(Vector3.zero, box.transform.localScale);
    }
}
