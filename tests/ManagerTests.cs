using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend;
using CydeRio;
using Countly;
using PeldeRen;
using Prime31;
using ProtoDataModel;
using SolbeVan.Fenvitia.CloudStorage;
using SolbeVan.Fenvitia.GameNetwork;
using SolbeVan.Fenvitia.Helpa.Helpers;
using SolbeVan.Fenvitia.InAppPurchasia;
using UnityEngine;
using Xunit;

// The game's managers as App joins them in the main menu, against the backend stand-in. Each test starts on a new device.
[Collection("Engine")]
public class ManagerTests
{
    static readonly BackendServer server = BackendServer.Shared;
    static PersistenceManager Store => PersistenceManager.Instance;
    readonly MainMenu menu;

    public ManagerTests()
    {
        menu = MainMenuScene.Boot();
        // The start fetches the combined data for the anonymous user.
        RunUntil(() => !Store.ShouldDoAction("MainMenuUpdateData", 7200));
    }

    static void RunUntil(Func<bool> condition) => MainMenuScene.RunUntil(condition);

    static T Request<T>(Action<Action<T>> request) where T : class
    {
        T result = null;
        request(r => result = r);
        RunUntil(() => result != null);
        return result;
    }

    static AsyncMessage<PurchasedPuzzlesResult> BuyPuzzle(string id, int price) =>
        Request<AsyncMessage<PurchasedPuzzlesResult>>(cb => CommunicationManager.BuyPuzzle(id, price, cb));

    // Signing in registers the game account and reloads the combined data; both are awaited.
    string SignInToGameNetwork()
    {
        PlayGameServices.authenticate();
        RunUntil(() => Store.HasUserCredentials && !PuzzleScene.Get<bool>(menu, "_isUpdatingCombinedData"));
        return GameNetworkManager.GetUserID();
    }

    [Fact]
    public void RegisterTempUserThenLinkItToTheGameAccountWithItsRatings()
    {
        AsyncMessage<PurchasedPuzzlesResult> bought = BuyPuzzle("sunset", 0);
        Assert.True(bought.WasSuccesful, bought.Error);
        Assert.True(Store.HasTempUserCredentials);
        Assert.False(Store.HasUserCredentials);
        PuzzleRatingManager.Instance.SavePuzzlePunchRating("sunset", 20, 80, false);

        string player = SignInToGameNetwork();
        Assert.Equal(player, Store.GameCenterID);
        Assert.False(Store.HasTempUserCredentials);
        Assert.Equal(player, PuzzleRatingManager.Instance.GetAccountID());
        Assert.Equal(3, PuzzleRatingManager.Instance.GetStarsForPuzzle("sunset"));
        Assert.Equal("sunset", Store.LastUserMessage.puzzles.Single().id);
    }

    [Fact]
    public void CombinedInfoFromTheServerOrTheBundledOfflineData()
    {
        Assert.Equal(new[] { "castle", "forest", "harbour", "sunset" }, Store.LastShopInfoMessage.puzzles.Select(p => p.id).OrderBy(id => id));
        Assert.Equal(6, Store.LastStoreProductsMessage.products.Count);
        Assert.Equal(0, Store.Coins);
        // The anonymous user owns no puzzle, so there is nothing to offer for download.
        Assert.Null(Store.LastUserMessage.puzzles);
        Assert.Null(DownloadManager.GetPuzzlesThatShouldBeDownloaded());

        Store.DataSource = DataSource.LocalResources;
        Assert.Equal(PersistenceManager.LoadCombinedInfoMessageFromResources().shopInfo.puzzles.Count, Store.LastShopInfoMessage.puzzles.Count);
        Assert.NotEmpty(Store.LastUserMessage.puzzles);
        Store.DataSource = DataSource.OnlineData;
    }

    [Fact]
    public void BuySpotlightAndPuzzleWithCoins()
    {
        PromoItemMessage bundle = Store.LastShopInfoMessage.promos.Single();
        AsyncMessage<PurchasedPuzzlesResult> spotlight = Request<AsyncMessage<PurchasedPuzzlesResult>>(cb => CommunicationManager.BuySpotlight(bundle.id, bundle.price, cb));
        Assert.True(spotlight.WasSuccesful, spotlight.Error);
        Assert.Equal(100 - bundle.price, Store.Coins);
        Assert.Equal(bundle.puzzles, Store.LastUserMessage.puzzles.Select(p => p.id));
        Assert.DoesNotContain(Store.LastShopInfoMessage.puzzles, p => bundle.puzzles.Contains(p.id));

        AsyncMessage<PurchasedPuzzlesResult> owned = BuyPuzzle(bundle.puzzles[0], 30);
        Assert.True(CommunicationManager.IsPurchaseExceptions(owned.Exception));
        AsyncMessage<PurchasedPuzzlesResult> tooExpensive = BuyPuzzle("forest", 500);
        Assert.IsType<InsufficientFundsException>(tooExpensive.Exception);
        Assert.True(CommunicationManager.IsPurchaseExceptions(tooExpensive.Exception));

        AsyncMessage<PurchasedPuzzlesResult> puzzle = BuyPuzzle("sunset", 0);
        Assert.Equal((10, 10), (puzzle.Message.OldCoinBalance, puzzle.Message.NewCoinBalance));
        Assert.Contains(Store.LastUserMessage.puzzles, p => p.id == "sunset" && p.fullImage != null);
    }

    [Fact]
    public void RedeemReceiptsOnlyWhenTheStoreWasPaidAndRecoverAnUnredeemedOne()
    {
        // The editor store answers with its fake receipt; the server knows no payment for it.
        CydeRioInAppPurchaseManager.RequestProductInfos();
        InAppPurchaseManager.PurchaseProduct("puzzle.coinpack.1", "");
        RunUntil(() => Store.HasTempUserCredentials && string.IsNullOrEmpty(Store.LastInAppPurchaseReceipt));
        Assert.Equal(0, Store.Coins);

        // A paid receipt whose redemption never got through is found at the next start and credits the coins.
        string paid = Guid.NewGuid().ToString("N");
        server.RegisterPaidReceipt(paid, "puzzle.coinpack.2");
        Store.LastInAppPurchaseReceipt = paid;
        Store.LastInAppPurchaseID = "puzzle.coinpack.2";
        Assert.True(CydeRioInAppPurchaseManager.HasOldInAppPurchaseReceipt(out string receipt, out string id, out string signature, out string userId));
        AsyncMessage<RedemptionResponseMessage> redeemed = Request<AsyncMessage<RedemptionResponseMessage>>(cb => CommunicationManager.RedeemInAppPurchase(receipt, id, signature, userId, cb));
        Assert.Equal(350, redeemed.Message.newCoinsBalance);
        AsyncMessage<RedemptionResponseMessage> again = Request<AsyncMessage<RedemptionResponseMessage>>(cb => CommunicationManager.RedeemInAppPurchase(receipt, id, signature, userId, cb));
        Assert.IsType<ReceiptAlreadyRedeemedException>(again.Exception);
    }

    [Fact]
    public void StoreReadAndDeleteAPuzzleSession()
    {
        PuzzleSession session = new PuzzleSession { puzzle = new PuzzleSave { puzzleId = "castle", punchId = "100", pieces = new List<PuzzlePieceSave>() }, progress = 0.5f, time = 61 };
        PuzzleSessionService.Store(session);
        Assert.True(PuzzleSessionService.HasSession("castle"));
        PuzzleContainer container = new PuzzleContainer(new PuzzleMessage { id = "castle" });
        container.LoadLocalData();
        Assert.Equal(("100", 0.5f), (container.SaveGamePunch, container.Session.progress));
        container.DeleteSaveGame();
        Assert.False(PuzzleSessionService.HasSession("castle"));
        Assert.Null(PuzzleSessionService.GetSession("castle"));
    }

    [Fact]
    public void SaveRatingsWithStarsAndBestTimesAndMergeThemIntoAnAccount()
    {
        PuzzleRatingManager ratings = PuzzleRatingManager.Instance;
        Assert.Equal(1, ratings.SavePuzzlePunchRating("castle", 20, 200, false).stars);
        Assert.Equal(2, ratings.SavePuzzlePunchRating("castle", 20, 100, true).stars);
        ratings.Load();
        PuzzlePunchRating best = ratings.GetPunchRatingForPuzzleAndPunch("castle", 20);
        Assert.Equal((200.0, 100.0), (best.timeWithoutPuzzleTools.Value, best.timeWithPuzzleTools.Value));

        PuzzleRatingsContainer other = PuzzleRatingManager.Load((PuzzlePunchRatings)null);
        other.SavePuzzlePunchRating("castle", 20, 60, false);
        other.SavePuzzlePunchRating("sunset", 40, 300, true);
        ratings.MergeRatingsToAccount(Store.SerializeObject(other.GetAllRatings()), ratings.GetAccountID());
        ratings.Load();
        Assert.Equal(3, ratings.GetPunchRatingForPuzzleAndPunch("castle", 20).stars);
        Assert.Equal(100.0, ratings.GetPunchRatingForPuzzleAndPunch("castle", 20).timeWithPuzzleTools.Value);
        Assert.Equal(5, ratings.GetTotalAmountOfStars());
    }

    [Fact]
    public void CloudSyncOfRatingsNeedsTheGameNetworkAndRestoresLostRatings()
    {
        PuzzleRatingManager.Instance.SavePuzzlePunchRating("castle", 100, 800, false);
        CydeRioCloudStorageManager.SyncCloud(true);
        Assert.Null(CloudStorageManager.GetValue(PuzzleRatingManager.Instance.GetAccountID()));

        string player = SignInToGameNetwork();
        CydeRioCloudStorageManager.SyncCloud(true);
        Assert.NotEmpty(CloudStorageManager.GetValue(player));

        File.Delete(Store.GetFilePath(PuzzleRatingManager.PATH_PUZZLE_RATINGS, player + ".txt"));
        PuzzleRatingManager.Instance.Load();
        Assert.Equal(0, PuzzleRatingManager.Instance.GetTotalAmountOfStars());
        CydeRioCloudStorageManager.SyncCloud(true);
        PuzzleRatingManager.Instance.Load();
        Assert.Equal(3, PuzzleRatingManager.Instance.GetStarsForPuzzle("castle"));
    }

    [Fact]
    public void PushRegistrationAndUnregistrationWithTheBackend()
    {
        CydeRioPushNotificationManager.ToggleState();
        RunUntil(() => Store.IsPushEnabled);
        string token = Store.PushDeviceToken;
        Assert.True(server.IsRegisteredForPush(token));
        Assert.True(CydeRioPushNotificationManager.IsPushAndAlertEnabled);

        CydeRioPushNotificationManager.ToggleState();
        RunUntil(() => !Store.IsPushEnabled);
        Assert.False(server.IsRegisteredForPush(token));
    }

    [Fact]
    public void GameNetworkSignInRegistersTheAccountAndOpensAchievementsAndLeaderboards()
    {
        Assert.False(GameNetworkManager.IsSignedIn());
        int shown = PlayGameServices.achievementsShown;
        GameNetworkManager.ShowAchievementsUI();
        Assert.Equal(shown, PlayGameServices.achievementsShown);

        string player = SignInToGameNetwork();
        Assert.Equal(player, Store.GameCenterID);
        GameNetworkManager.ShowAchievementsUI();
        GameNetworkManager.ShowLeaderboardsUI();
        Assert.Equal(shown + 1, PlayGameServices.achievementsShown);
    }

    [Fact]
    public void AnalyticsEventsAndErrorReportsReachCountly()
    {
        AnalyticsManager.LogEvent("Asked for Push Notification", "Selected Option", "Sign up", "Odd");
        CountlyManager.Event logged = CountlyManager.events.Last();
        Assert.Equal(("Asked for Push Notification", 1L, "Sign up"), (logged.key, logged.count, logged.segmentation.Single().Value));

        string error = "failure " + Guid.NewGuid();
        Debug.LogError(error);
        Debug.LogError(error);
        Assert.Single(CountlyManager.sentReports, r => r.message.StartsWith(error) && r.parameters["_nonfatal"] == "false");
        ErrorReportingManager.LogUnexpectedBehaviour("odd\nthing", error);
        Assert.Equal("odd\\nthing", CountlyManager.sentReports.Last().message);
    }

    [Fact]
    public void SupportMailNamesTheAppTheDeviceAndTheAccount()
    {
        BuyPuzzle("sunset", 0);
        MailDescription mail = MailSupportManager.GetMail();
        Assert.Equal("CydeRio Google Play", mail.EmailSubject);
        Assert.Contains("App-Version: " + Application.version, mail.EmailText);
        Assert.Contains("Temp ID: " + Store.TempAuthID, mail.EmailText);
        Assert.Contains(Store.TempAuthID, mail.MessageText);
        Assert.True(mail.CanComposeMail && PuzzleNativeBindings.OpenMailCompose(mail.EmailAddress, mail.EmailSubject, mail.EmailText));
    }

    [Fact]
    public void RatePromptFromTheThirdStartUntilAnswered()
    {
        Assert.False(AskUserToRateGame.IfEnoughManyAppStarts(2));
        Assert.True(AskUserToRateGame.IfEnoughManyAppStarts(3));
        Assert.Equal(InternationalizationManager.GetString("message_review_question"), MainMenuScene.Answer("No"));
        Assert.True(Store.AskedForAppReview);
        Assert.False(AskUserToRateGame.IfEnoughManyAppStarts(4));
    }

    [Fact]
    public void UpdateRequiredAnswerBlocksThisAppVersion()
    {
        Assert.False(BlockAppUsage.IsAppBlockedException(new InsufficientFundsException()));
        Assert.True(BlockAppUsage.IsAppBlockedException(new UpdateRequiredException()));
        Assert.Equal(Application.version, Store.BlockedAppVersion);
        Assert.Equal(InternationalizationManager.GetString("message_user_management_requires_app_update"), MainMenuScene.Answer("OK"));
        menu.StartMainMenu();
        Assert.True(menu.IsBlocked);
    }

    [Fact]
    public void StorageCheckPassesWithFreeSpaceAndCleanUpDeletesLeastRecentlyUsedFirst()
    {
        Assert.True(PuzzleNativeBindings.GetFreeDiskspace() > 100L * 1024 * 1024);
        Assert.False(BlockAppUsage.IfNotEnoughFileSystemSpaceAndCheckAgain());
        string older = ImageCache.GetFilePath(ImageCacheType.Preview, "a.png"), newer = ImageCache.GetFilePath(ImageCacheType.Thumbnail, "b.png");
        File.WriteAllBytes(older, new byte[10]);
        File.WriteAllBytes(newer, new byte[10]);
        File.SetLastAccessTime(older, DateTime.Now.AddDays(-2));
        File.SetLastAccessTime(newer, DateTime.Now.AddDays(-1));
        ImageCache.Instance.GetTextureFromCache(ImageCacheType.Preview, "a.png");
        List<FileInfo> files = new List<FileInfo> { new FileInfo(older), new FileInfo(newer) };
        files.Sort(ImageCache.Instance.CompareFileInfoByLastAccessTime);
        ImageCache.Instance.DeleteFiles(files, 5);
        Assert.Equal((true, false), (File.Exists(older), File.Exists(newer)));
    }

    [Fact]
    public void DownloadAndCacheAnImage()
    {
        PuzzleContainer castle = new PuzzleContainer(Store.LastShopInfoMessage.puzzles.First(p => p.id == "castle"));
        Assert.False(ImageManager.Instance.IsTextureInCache(castle, ImageCacheType.Preview));
        Texture2D texture = null;
        string error = null;
        int percent = 0;
        App.Instance.StartCoroutine(ImageManager.Instance.DownloadImage(castle, ImageCacheType.Preview, p => percent = p, (e, c, t) => { error = e; texture = t; }));
        RunUntil(() => texture != null);
        Assert.Equal((64, 100), (texture.width, percent));
        Assert.True(ImageManager.Instance.IsTextureInCache(castle, ImageCacheType.Preview));
        Assert.Equal(64, ImageManager.Instance.LoadTextureFromCache(castle, ImageCacheType.Preview).height);

        App.Instance.StartCoroutine(ImageManager.Instance.DownloadImage(castle, ImageCacheType.Puzzle, p => { }, (e, c, t) => error = e));
        RunUntil(() => error != null);
        Assert.Null(ImageManager.Instance.LoadTextureFromCache(castle, ImageCacheType.Puzzle));
    }

    [Fact]
    public void MusicAndSoundSettingsPersistAndMuteThePlayer()
    {
        EngineHost.AssetProvider = (path, type) => type == typeof(AudioClip) ? new AudioClip { length = 1 } : null;
        Assert.False(AudioManager.ToggleMusic());
        Assert.False(AudioManager.ToggleSoundEffects());
        Assert.Equal((false, false, true, true), (Store.IsMusicOn, Store.IsSoundEffectsOn, AudioPlayer.MuteMusic, AudioPlayer.MuteSounds));
        AudioSource sound = AudioManager.PlaySoundEvent("PuzzleSolved");
        Assert.True(sound.isPlaying && sound.mute);

        Assert.True(AudioManager.ToggleMusic());
        AudioManager.Initialize();
        Assert.Equal((false, true), (AudioPlayer.MuteMusic, AudioPlayer.MuteSounds));
        EngineHost.AssetProvider = null;
    }
}
