using System.Linq;
using CydeRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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
        Assert.Equal(new[] { "forest", "castle", "harbour", "sunset" }, menu.ShopView.Puzzles.Select(p => p.PuzzleMessage.id));
        Assert.Equal("0", menu.CoinsView.CoinsText.text);
        Assert.Empty(menu.MyPuzzlesView.Puzzles);
    }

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
        MainMenuScene.Click(shop.ExpandContractButton);
        MainMenuScene.RunUntil(() => shop.State == ThumbnailScrollViewState.Maximized);
        Assert.False(menu.SpotlightView.gameObject.activeSelf);

        PopoverSelectionView popover = shop.SortingAndCategoryView.PopoverSelectionView;
        MainMenuScene.Click(shop.SortingAndCategoryView.SortingButton.Button);
        MainMenuScene.Click(popover.TextItems.First(t => t.text == InternationalizationManager.GetString("scrollview_sorting_price")));
        Assert.Equal(new[] { "sunset", "harbour", "castle", "forest" }, Ids(shop));

        MainMenuScene.Click(shop.SortingAndCategoryView.CategoryButton.Button);
        MainMenuScene.Click(popover.TextItems.First(t => t.text == "Cities"));
        Assert.Equal(new[] { "harbour", "castle" }, Ids(shop));
        Assert.False(popover.IsVisible);

        MainMenuScene.Click(shop.ExpandContractButton);
        MainMenuScene.RunUntil(() => shop.State == ThumbnailScrollViewState.Initial);
        Assert.True(menu.SpotlightView.gameObject.activeSelf);
    }
}

[Collection("Engine")]
public class PurchaseTests
{
    static ThumbnailItemView Thumbnail(ThumbnailScrollView view, string id) =>
        view.Pages.SelectMany(p => p.ThumbnailItemViews).First(t => t.PuzzleContainer?.PuzzleMessage.id == id);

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
        MainMenuScene.RunUntil(() => !PuzzleScene.Get<bool>(detail, "_isDownloadingPreviewImage"));
    }

    [Fact]
    public void BuyPuzzlesWithCoinsFromDetailView()
    {
        MainMenu menu = MainMenuScene.Boot();
        MainMenuScene.Click(Thumbnail(menu.ShopView, "sunset"));
        Buy(menu.DetailView);
        Assert.True(menu.DetailView.PlayButton.gameObject.activeSelf);
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "100");

        // Another device spends coins meanwhile: the server refuses, the message view tells, the balance is reloaded.
        var user = new PeldeRen.UserCredentials(ProtoDataModel.AuthIdType.TEMP, PersistenceManager.Instance.TempAuthID, PersistenceManager.Instance.TempAccessToken);
        new PeldeRen.ShopService("localhost", Backend.BackendServer.Shared.Port, ProtoDataModel.ClientDeviceType.IPAD, ProtoDataModel.ClientVersion.V1_7).buyPuzzle("harbour", 30, user);
        BrowseLeft(menu.DetailView);
        BrowseLeft(menu.DetailView);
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
        Transform packages = PuzzleScene.Get<RectTransform>(menu.InAppPurchaseView, "_packages");
        Assert.Equal(5, packages.childCount);
        Assert.Equal("???", packages.GetChild(0).Find("7 Buy Button/Price").GetComponent<Text>().text);

        // The editor store's receipt is unpaid: the server refuses it and the receipt is dropped.
        MainMenuScene.Click(packages.GetChild(0).GetComponent<Button>());
        MainMenuScene.Answer("Yes");
        Assert.Equal(InternationalizationManager.GetString("application_error_invalid_iap_receipt"), MainMenuScene.Answer("OK"));
        Assert.Empty(PersistenceManager.Instance.LastInAppPurchaseReceipt);

        // A receipt left from a purchase the app could not redeem, which the store confirms as paid.
        Backend.BackendServer.Shared.RegisterPaidReceipt("FakeReceipt", "puzzle.coinpack.2");
        PersistenceManager.Instance.LastInAppPurchaseReceipt = "FakeReceipt";
        PersistenceManager.Instance.LastInAppPurchaseID = "puzzle.coinpack.2";
        MainMenuScene.Click(menu.InAppPurchaseView.CloseButton);
        MainMenuScene.Click(menu.CoinsView.Button);
        Assert.Equal(InternationalizationManager.GetString("message_unredeemed_iap_receipt"), MainMenuScene.Answer("OK"));
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "350");
    }

    [Fact]
    public void SpotlightShowsOffersAndNewsAndSellsTheBundle()
    {
        MainMenu menu = MainMenuScene.Boot();
        MainMenuScene.Click(Thumbnail(menu.ShopView, "sunset"));
        Buy(menu.DetailView);
        MainMenuScene.Click(menu.DetailView.CloseButton);
        SpotlightItemView[] items = menu.SpotlightView.ScrollRect.content.GetComponentsInChildren<SpotlightItemView>();

        MainMenuScene.Click(items.First(i => i.PuzzleContainer.NewsItemMessage != null));
        Assert.Equal(SpotlightViewState.Opened, menu.SpotlightView.State);
        Assert.Equal("Have fun.", menu.SpotlightView.HeaderNewsView.ScrollView.content.GetComponentInChildren<Text>().text);
        MainMenuScene.Click(menu.SpotlightView.OfferView.CloseButton);

        MainMenuScene.Click(items.First(i => i.PuzzleContainer.PromoItemMessage != null));
        Assert.Equal(new[] { "castle", "harbour" }, menu.SpotlightView.ThumbnailView.Puzzles.Select(p => p.PuzzleMessage.id));
        MainMenuScene.Click(PuzzleScene.Get<Button>(menu.SpotlightView.OfferView, "_buySpotlightButton"));
        MainMenuScene.Answer("Yes");
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "10" && !menu.PuzzleDownloadView.IsVisible);
        Assert.Equal(3, menu.MyPuzzlesView.Puzzles.Count);
        Assert.True(ImageManager.Instance.IsTextureInCache(menu.MyPuzzlesView.Puzzles.First(p => p.PuzzleMessage.id == "castle"), ImageCacheType.Puzzle));
    }

    [Fact]
    public void DetailViewBrowsesAndShowsStarsAndBestTimeOfTheChosenPieceCount()
    {
        MainMenu menu = MainMenuScene.Boot();
        PuzzleRatingManager.Instance.SavePuzzlePunchRating("sunset", 60, 125, false);
        MainMenuScene.Click(Thumbnail(menu.ShopView, "sunset"));
        Buy(menu.DetailView);
        MainMenuScene.Click(menu.DetailView.PunchSelectionView.PunchItems[2]);
        Assert.Equal("60", menu.DetailView.PunchSelectionView.PunchID);
        Assert.Equal(2, PersistenceManager.Instance.LastSelectedPunch);
        var rating = PuzzleRatingManager.Instance.GetPunchRatingForPuzzleAndPunch("sunset", 60);
        var description = PuzzleScene.Get<DetailViewDescriptionView>(menu.DetailView, "_descriptionView");
        Assert.Equal(ScoreManager.ConvertPuzzlePunchRatingToString(rating), PuzzleScene.Get<Text>(description, "_highscoreValue").text);
        Assert.Equal(rating.stars >= 1 ? 1 : 0, PuzzleScene.Get<Image>(description, "_filledStarImage1").color.a);

        BrowseLeft(menu.DetailView);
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
        Assert.Equal((InternationalizationManager.GetString("detail_continue"), "100"), (play.text, menu.DetailView.PunchSelectionView.PunchID));

        MainMenuScene.Click(menu.DetailView.PunchSelectionView.PunchItems[0]);
        Assert.Equal(InternationalizationManager.GetString("detail_message_delete_savegame"), MainMenuScene.Answer("Yes"));
        Assert.Null(PuzzleSessionService.GetSession("sunset"));
        Assert.Equal((InternationalizationManager.GetString("detail_play"), "20"), (play.text, menu.DetailView.PunchSelectionView.PunchID));

        MainMenuScene.Click(menu.DetailView.PlayButton);
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "Puzzle");
        Assert.Equal(("sunset", "20"), (GameConfig.TargetMotiveId, GameConfig.TargetPunch));
        Assert.NotNull(GameConfig.TargetMotive);
        Assert.NotNull(SceneLoader.Instance);

        // The puzzle scene reports it is ready, and later goes back to the menu.
        SceneLoader.FinishLoading();
        SceneLoader.LoadScene(NextScene.MainMenu, null);
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && SceneLoader.Instance == null);
    }
}
