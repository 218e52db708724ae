/*
 * Drives the game's managers through a booted main menu and checks what they produce: purchases,
 * receipt redemption, ratings and their merge, cloud sync, analytics and error reports, support
 * mail, the rate prompt, app blocking, cache clean-up, image download and pooling, and audio
 * settings. Each test gets its own class instance, so the constructor boots the menu anew and
 * pumps the engine until the combined data fetch has been recorded. Shop, store and user messages
 * are therefore loaded before any test body runs. Asynchronous manager calls go through Request,
 * which hands over a callback and pumps frames until that callback has delivered.
 */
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
using UnityEngine;
using Xunit;

// The game's managers as App joins them in the main menu, against the backend stand-in. Each test starts on a new device.
[Collection("Engine")]
public class ManagerTests
{
    /// <summary>
    /// Static and shared by every test, so anything registered on it, such as a paid receipt,
    /// outlives the test that registered it.
    /// </summary>
    static readonly BackendServer server = BackendServer.Shared;
    /// <summary>
    /// An expression-bodied property, so Instance is read again on every use rather than captured
    /// once when the class loads.
    /// </summary>
    static PersistenceManager Store => PersistenceManager.Instance;
    /// <summary>
    /// Kept for SignInToGameNetwork, which reads a private flag of this menu.
    /// </summary>
    readonly MainMenu menu;

    public ManagerTests()
    {
        // xUnit builds a new instance for every test, so the boot and the wait below run before
        // each test body.
        menu = MainMenuScene.Boot();
        // The start fetches the combined data for the anonymous user.
        RunUntil(() => !Store.ShouldDoAction("MainMenuUpdateData", 7200));
    }

    /// <summary>
    /// Every wait in this class goes through the scene's frame pump, so callbacks and coroutines
    /// only advance inside these calls.
    /// </summary>
    static void RunUntil(Func<bool> condition) => MainMenuScene.RunUntil(condition);

    /// <summary>
    /// Turns a callback-style manager call into a blocking one. Returns the first non-null value
    /// the callback receives.
    /// </summary>
    static T Request<T>(Action<Action<T>> request) where T : class
    {
        // Stays null until the callback fires, and the wait condition is a non-null result, so a
        // null answer never counts as arrival.
        T result = null;
        // The lambda writes the captured local, which the RunUntil condition then reads on each
        // frame.
        request(r => result = r);
        RunUntil(() => result != null);
        return result;
    }

    /// <summary>
    /// Price is passed straight through; every call in these tests buys at 0.
    /// </summary>
    static AsyncMessage<PurchasedPuzzlesResult> BuyPuzzle(string id, int price) =>
        Request<AsyncMessage<PurchasedPuzzlesResult>>(cb => CommunicationManager.BuyPuzzle(id, price, cb));

    // Signing in registers the game account and reloads the combined data; both are awaited.
    string SignInToGameNetwork()
    {
        // Credentials alone are not enough to return. The menu's private _isUpdatingCombinedData
        // is read by field name through PuzzleScene.Get, so renaming that field breaks this wait.
        PlayGameServices.authenticate();
        RunUntil(() => Store.HasUserCredentials && !PuzzleScene.Get<bool>(menu, "_isUpdatingCombinedData"));
        // Tests compare this ID with the stored GameCenterID, the rating account and the cloud
        // storage key.
        return GameNetworkManager.GetUserID();
    }

    [Fact]
    public void RegisterTempUserThenLinkItToTheGameAccountWithItsRatings()
    {
        // With no account yet, a purchase leaves only temp credentials, which the next two asserts
        // check. The rating saved next belongs to that temp user.
        AsyncMessage<PurchasedPuzzlesResult> bought = BuyPuzzle("sunset", 0);
        Assert.True(bought.WasSuccesful, bought.Error);
        Assert.True(Store.HasTempUserCredentials);
        Assert.False(Store.HasUserCredentials);
        PuzzleRatingManager.Instance.SavePuzzlePunchRating("sunset", 20, 80, false);

        // After sign-in the temp user is gone and its data has moved. The rating account becomes
        // the player, and the 20-piece sunset rating (80 s without tools) still shows 3 stars.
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
        // Sorted before comparing so the check does not depend on the order the server lists
        // puzzles in.
        Assert.Equal(new[] { "castle", "forest", "harbour", "sunset" }, Store.LastShopInfoMessage.puzzles.Select(p => p.id).OrderBy(id => id));
        Assert.Equal(6, Store.LastStoreProductsMessage.products.Count);
        Assert.Equal(0, Store.Coins);
        // The anonymous user owns no puzzle, so there is nothing to offer for download.
        Assert.Null(Store.LastUserMessage.puzzles);
        Assert.Null(DownloadManager.GetPuzzlesThatShouldBeDownloaded());
        // Filtering purchased puzzles by "sunset" finds nothing, because the user owns nothing.
        Assert.Empty(Store.LoadPuzzlesByCategoryAndSortOrder(PuzzleSource.PurchasedPuzzles, null, null, new List<string> { "sunset" }));

        // Switching the source swaps in the combined info bundled with the app. Its shop list must
        // match the bundled file's count, and its user owns puzzles, unlike the anonymous online
        // user.
        Store.DataSource = DataSource.LocalResources;
        Assert.Equal(PersistenceManager.LoadCombinedInfoMessageFromResources().shopInfo.puzzles.Count, Store.LastShopInfoMessage.puzzles.Count);
        Assert.NotEmpty(Store.LastUserMessage.puzzles);
        Store.DataSource = DataSource.OnlineData;
    }

    [Fact]
    public void ABoughtPuzzleLeavesTheShopAndCannotBeBoughtAgain()
    {
        // The second purchase does not throw. Its failure arrives as the message's Exception,
        // which IsPurchaseExceptions recognises as a purchase error.
        Assert.True(BuyPuzzle("sunset", 0).WasSuccesful);
        Assert.DoesNotContain(Store.LastShopInfoMessage.puzzles, p => p.id == "sunset");
        AsyncMessage<PurchasedPuzzlesResult> owned = BuyPuzzle("sunset", 0);
        Assert.IsType<EntityAlreadyOwnedException>(owned.Exception);
        Assert.True(CommunicationManager.IsPurchaseExceptions(owned.Exception));
    }

    [Fact]
    public void APaidReceiptCreditsItsCoinsOnce()
    {
        // A fresh receipt ID for each run, because the shared server keeps its record of redeemed
        // receipts between tests.
        string paid = Guid.NewGuid().ToString("N");
        server.RegisterPaidReceipt(paid, "puzzle.coinpack.2");
        // A Func, so the very same receipt and product can be sent twice.
        Func<AsyncMessage<RedemptionResponseMessage>> redeem = () =>
            Request<AsyncMessage<RedemptionResponseMessage>>(cb => CommunicationManager.RedeemInAppPurchase(paid, "puzzle.coinpack.2", "", "", cb));
        // From the 0-coin start, one redemption of the pack gives a balance of 350. The second
        // redemption is refused with ReceiptAlreadyRedeemedException.
        Assert.Equal(350, redeem().Message.newCoinsBalance);
        Assert.IsType<ReceiptAlreadyRedeemedException>(redeem().Exception);
    }

    // A callback that throws runs once; the answer after it still arrives, once.
    [Fact]
    public void AnAnswerArrivesAfterACallbackThatThrows()
    {
        // The extra half second after both counters move gives any repeated delivery time to
        // arrive, so the tuple check can require exactly one of each.
        int failed = 0, arrived = 0;
        CommunicationManager.RequestGoogleDeveloperPayload(m => { failed++; throw new InvalidOperationException("callback fails"); });
        RunUntil(() => failed > 0);
        CommunicationManager.RequestGoogleDeveloperPayload(m => arrived++);
        RunUntil(() => arrived > 0);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal((1, 1), (failed, arrived));
    }

    [Fact]
    public void SaveRatingsWithStarsAndBestTimesAndMergeThemIntoAnAccount()
    {
        PuzzleRatingManager ratings = PuzzleRatingManager.Instance;
        // Times are kept separately with and without tools. 200 s without tools gives 1 star, and
        // 100 s with tools raises it to 2. The reload proves that both best times were written to
        // disk.
        Assert.Equal(1, ratings.SavePuzzlePunchRating("castle", 20, 200, false).stars);
        Assert.Equal(2, ratings.SavePuzzlePunchRating("castle", 20, 100, true).stars);
        ratings.Load();
        PuzzlePunchRating best = ratings.GetPunchRatingForPuzzleAndPunch("castle", 20);
        Assert.Equal((200.0, 100.0), (best.timeWithoutPuzzleTools.Value, best.timeWithPuzzleTools.Value));

        // A ratings container built from null ratings starts empty, so it holds only the two
        // ratings saved next.
        PuzzleRatingsContainer other = PuzzleRatingManager.Load((PuzzlePunchRatings)null);
        other.SavePuzzlePunchRating("castle", 20, 60, false);
        other.SavePuzzlePunchRating("sunset", 40, 300, true);
        // Merging keeps the better value per field. Castle's 60 s without tools lifts it to 3
        // stars, and its 100 s with-tools time survives. The total of 5 is 3 for castle plus 2
        // from the sunset rating.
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
        // Before sign-in, a sync stores nothing under the rating account.
        CydeRioCloudStorageManager.SyncCloud(true);
        Assert.Null(CloudStorageManager.GetValue(PuzzleRatingManager.Instance.GetAccountID()));

        string player = SignInToGameNetwork();
        CydeRioCloudStorageManager.SyncCloud(true);
        Assert.NotEmpty(CloudStorageManager.GetValue(player));

        // Deleting the local ratings file (ratings folder, player ID + ".txt") makes the reload
        // see 0 stars. The next sync restores castle's 3 stars from the value stored under the
        // player ID.
        File.Delete(Store.GetFilePath(PuzzleRatingManager.PATH_PUZZLE_RATINGS, player + ".txt"));
        PuzzleRatingManager.Instance.Load();
        Assert.Equal(0, PuzzleRatingManager.Instance.GetTotalAmountOfStars());
        CydeRioCloudStorageManager.SyncCloud(true);
        PuzzleRatingManager.Instance.Load();
        Assert.Equal(3, PuzzleRatingManager.Instance.GetStarsForPuzzle("castle"));
    }

    [Fact]
    public void AnalyticsEventsAndErrorReportsReachCountly()
    {
        // The resulting event carries count 1 and a segmentation with exactly one entry, valued
        // "Sign up".
        AnalyticsManager.LogEvent("Asked for Push Notification", "Selected Option", "Sign up", "Odd");
        CountlyManager.Event logged = CountlyManager.events.Last();
        Assert.Equal(("Asked for Push Notification", 1L, "Sign up"), (logged.key, logged.count, logged.segmentation.Single().Value));

        // A unique message, so Assert.Single can only match this test's report. The same error is
        // logged twice, yet exactly one report with it carries _nonfatal "false".
        string error = "failure " + Guid.NewGuid();
        Debug.LogError(error);
        Debug.LogError(error);
        Assert.Single(CountlyManager.sentReports, r => r.message.StartsWith(error) && r.parameters["_nonfatal"] == "false");
        // The newline in the description reaches the report as the two characters backslash and n.
        ErrorReportingManager.LogUnexpectedBehaviour("odd\nthing", error);
        Assert.Equal("odd\\nthing", CountlyManager.sentReports.Last().message);
    }

    [Fact]
    public void SupportMailNamesTheAppTheDeviceAndTheAccount()
    {
        // The purchase creates temp credentials, so TempAuthID has a value for the mail to
        // contain.
        BuyPuzzle("sunset", 0);
        MailDescription mail = MailSupportManager.GetMail();
        Assert.Equal("CydeRio Google Play", mail.EmailSubject);
        Assert.Contains("App-Version: " + Application.version, mail.EmailText);
        Assert.Contains("Temp ID: " + Store.TempAuthID, mail.EmailText);
        Assert.Contains(Store.TempAuthID, mail.MessageText);
    }

    [Fact]
    public void RatePromptFromTheThirdStartUntilAnswered()
    {
        // The prompt is due from the third start. Answering "No" shows the review question and
        // records AskedForAppReview, which stops the prompt at the fourth start.
        Assert.False(AskUserToRateGame.IfEnoughManyAppStarts(2));
        Assert.True(AskUserToRateGame.IfEnoughManyAppStarts(3));
        Assert.Equal(InternationalizationManager.GetString("message_review_question"), MainMenuScene.Answer("No"));
        Assert.True(Store.AskedForAppReview);
        Assert.False(AskUserToRateGame.IfEnoughManyAppStarts(4));
    }

    [Fact]
    public void UpdateRequiredAnswerBlocksThisAppVersion()
    {
        // Only UpdateRequiredException blocks the app. It records the running version as blocked
        // and shows the update message.
        Assert.False(BlockAppUsage.IsAppBlockedException(new InsufficientFundsException()));
        Assert.True(BlockAppUsage.IsAppBlockedException(new UpdateRequiredException()));
        Assert.Equal(Application.version, Store.BlockedAppVersion);
        Assert.Equal(InternationalizationManager.GetString("message_user_management_requires_app_update"), MainMenuScene.Answer("OK"));
    }

    [Fact]
    public void StorageCheckPassesWithFreeSpaceAndCleanUpDeletesLeastRecentlyUsedFirst()
    {
        // With free space the check reports nothing to block.
        Assert.False(BlockAppUsage.IfNotEnoughFileSystemSpaceAndCheckAgain());
        string older = ImageCache.GetFilePath(ImageCacheType.Preview, "a.png"), newer = ImageCache.GetFilePath(ImageCacheType.Thumbnail, "b.png");
        File.WriteAllBytes(older, new byte[10]);
        File.WriteAllBytes(newer, new byte[10]);
        // Access times start with a.png as the older file. Reading a.png through the cache then
        // refreshes it, so after sorting b.png is the least recently used file. With a limit of 5,
        // only b.png is deleted.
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
        // The castle preview starts out of the cache. Downloading it reports progress up to 100
        // and delivers a 64-pixel texture, which is cached.
        Assert.False(ImageManager.Instance.IsTextureInCache(castle, ImageCacheType.Preview));
        Texture2D texture = null;
        string error = null;
        int percent = 0;
        App.Instance.StartCoroutine(ImageManager.Instance.DownloadImage(castle, ImageCacheType.Preview, p => percent = p, (e, c, t) => { error = e; texture = t; }));
        RunUntil(() => texture != null);
        Assert.Equal((64, 100), (texture.width, percent));
        Assert.True(ImageManager.Instance.IsTextureInCache(castle, ImageCacheType.Preview));
        Assert.Equal(64, ImageManager.Instance.LoadTextureFromCache(castle, ImageCacheType.Preview).height);

        // The Puzzle-type download for castle reports an error and caches nothing for that type.
        App.Instance.StartCoroutine(ImageManager.Instance.DownloadImage(castle, ImageCacheType.Puzzle, p => { }, (e, c, t) => error = e));
        RunUntil(() => error != null);
        Assert.Null(ImageManager.Instance.LoadTextureFromCache(castle, ImageCacheType.Puzzle));

        // Two views load the same image at once: the pool keeps one entry that counts both uses, in one pool.
        TexturePoolManager pool = new TexturePoolManager();
        // Registering the same puzzle twice counts two uses, so one deactivation leaves it active.
        // Deactivating the second use and registering again brings it back to active without
        // leaving an inactive entry.
        pool.RegisterTexture(castle, texture, null);
        pool.RegisterTexture(castle, ImageManager.Instance.LoadTextureFromCache(castle, ImageCacheType.Preview), null);
        pool.DeactivateTexture(castle);
        Assert.Equal((1, 0), (pool.ActivePoolSize, pool.InactivePoolSize));
        pool.DeactivateTexture(castle);
        pool.RegisterTexture(castle, texture, null);
        Assert.Equal((1, 0), (pool.ActivePoolSize, pool.InactivePoolSize));
    }

    [Fact]
    public void MusicAndSoundSettingsPersistAndMuteThePlayer()
    {
        // Any audio asset resolves to a one-second clip, so PlaySoundEvent has something to play.
        // The provider is cleared at the end.
        EngineHost.AssetProvider = (path, type) => type == typeof(AudioClip) ? new AudioClip { length = 1 } : null;
        // Each toggle returns the new setting. Both start on, so both return false here and mute
        // the player.
        Assert.False(AudioManager.ToggleMusic());
        Assert.False(AudioManager.ToggleSoundEffects());
        Assert.Equal((false, false, true, true), (Store.IsMusicOn, Store.IsSoundEffectsOn, AudioPlayer.MuteMusic, AudioPlayer.MuteSounds));
        AudioSource sound = AudioManager.PlaySoundEvent("PuzzleSolved");
        Assert.True(sound.isPlaying && sound.mute);

        // Initialize reapplies the stored settings. Music is back on, and sound effects stay
        // muted.
        Assert.True(AudioManager.ToggleMusic());
        AudioManager.Initialize();
        Assert.Equal((false, true), (AudioPlayer.MuteMusic, AudioPlayer.MuteSounds));
        EngineHost.AssetProvider = null;
    }
}
