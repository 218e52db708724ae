using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend;
using CydeRio;
using CydeRio.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the boot, main-menu and loading scenes the way their scene files would: the root objects
/// with the project's components, and the children that code finds by structure. Everything else
/// is left to the engine stand-in's blanks.
/// </summary>
static class MainMenuScene
{
    static readonly string[] SpriteNames =
    {
        "broken_puzzle", "overlay_wrap_top_left", "white", "overlay_star_white", "overlay_savegame", "button_expand",
        "button_contract", "button_innner_transparent", "button_generic_white", "coin_glow_156", "button_border_green",
        "button_border_lightblue", "button_border_deepblue", "button_border_yellow", "button_border_red", "plus",
        "icon_gamecenter", "icon_google_play_games", "icon_amazon_gamecircle", "punch_preview_020", "punch_preview_042",
        "punch_preview_060", "punch_preview_100", "punch_preview_150", "punch_preview_200", "punch_preview_300",
        "punch_preview_400", "punch_preview_500", "options_music_on", "options_music_off", "options_sound_on",
        "options_sound_off", "options_push_on", "options_push_off"
    };

    public static readonly List<string> Log = new List<string>();

    /// <summary>
    /// A start of the app on a new device (new data folder, statics of a new process) booted into
    /// the main menu, with the combined data of the backend when the app updates it; unless firstStart,
    /// the device has run the app before; device stores what earlier runs left.
    /// </summary>
    public static MainMenu Boot(bool firstStart = false, Action device = null)
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("PUZZLE_DATA_DIR", Path.Combine(Path.GetTempPath(), "puzzle-views-" + Guid.NewGuid()));
        _ = BackendServer.Shared;
        Prime31.PlayGameServices.attemptSilentAuthentication();
        PuzzleScene.SetStatic(typeof(MainMenu), "_isAppStart", true);
        MainMenu.TutorialWasStartedAutomatically = false;
        InteractionSpacer.Block = false;
        PuzzleScene.SetStatic(typeof(InteractionSpacer), "_lastInteractionTime", float.MinValue);
        SolbeVan.Fenvitia.InAppPurchasia.InAppPurchaseManager.Provider = null;
        SolbeVan.Fenvitia.PushNotification.PushNotificationManager.Provider = null;
        SolbeVan.Fenvitia.CloudStorage.CloudStorageManager.Provider = null;
        SolbeVan.Fenvitia.GameNetwork.GameNetworkManager.Provider = null;
        PuzzleScene.SetStatic(typeof(PersistenceManager), "_instance", null);
        _ = firstStart || PersistenceManager.Instance.IsFirstAppStart;
        device?.Invoke();
        Log.Clear();
        Application.logMessageReceived -= Record;
        Application.logMessageReceived += Record;
        EngineHost.RegisterScene("InitializeScene", BuildBoot);
        EngineHost.RegisterScene("MainMenu", BuildMenu);
        EngineHost.RegisterScene("LoadingScene", BuildLoading);
        EngineHost.RegisterScene("loading_scene_ingame", BuildLoading);
        EngineHost.RegisterScene("Puzzle", () => { });
        EngineHost.LoadScene("InitializeScene");
        EngineHost.RunSeconds(2);
        RunUntil(() => !PuzzleScene.Get<bool>(MainMenu.Instance, "_isUpdatingCombinedData"));
        return MainMenu.Instance;
    }

    static void Record(string message, string stackTrace, LogType type) => Log.Add(type + ": " + message);

    /// <summary>Runs frames until the condition holds; server answers arrive in real time.</summary>
    public static void RunUntil(Func<bool> condition)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed.TotalSeconds > 20) throw new TimeoutException(string.Join("\n", Log));
            EngineHost.RunFrame();
            System.Threading.Thread.Sleep(1);
        }
    }

    public static void Click(Component target)
    {
        EngineHost.RunSeconds(0.3f);
        if (!EngineHost.Click(target.gameObject)) throw new InvalidOperationException(target.name + " took no click\n" + string.Join("\n", Log));
        EngineHost.RunSeconds(0.5f);
    }

    /// <summary>The text of the open message, after the tap on one of its buttons ("Yes", "No", "OK"; null: none).</summary>
    public static string Answer(string button)
    {
        MessageView view = MainMenu.Instance.MessageView;
        RunUntil(() => view.IsVisible);
        string text = PuzzleScene.Get<Text>(view, "_text").text;
        if (button != null) Click(PuzzleScene.Get<Button>(view, "_button" + button));
        return text;
    }

    static GameObject UI(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();

    static Sprite Sprite(string name)
    {
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static void Localisation() => PuzzleScene.Set(new GameObject("Localisation").AddComponent<InternationalizationManager>(), "i18n", Resources.Load<TextAsset>("i18n"));

    static void BuildBoot()
    {
        Localisation();
        var boot = UI("InitializeScene", null, typeof(Canvas)).AddComponent<InitializeScene>();
        PuzzleScene.Set(boot, "_errorText", Add<Text>("ErrorText", UI("ErrorPanel", boot.transform).transform));
        PuzzleScene.Set(boot, "_loadingIndicatorImage", Add<Image>("LoadingIndicator", UI("LoadingPanel", boot.transform).transform));
    }

    static void BuildLoading() => new GameObject("LoadingScene").AddComponent<LoadingScene>();

    static void BuildMenu()
    {
        Localisation();
        new GameObject("EventSystem", typeof(EventSystem));
        var overlay = UI("OverlayCanvas", null, typeof(Canvas));
        var app = overlay.AddComponent<App>();
        var menu = overlay.AddComponent<MainMenu>();
        app.MainMenu = menu;
        var canvas = UI("MainMenuCanvas", null, typeof(Canvas), typeof(MainMenuLayouter)).transform;
        menu.MainMenuCanvas = canvas.GetComponent<Canvas>();
        menu.Layouter = canvas.GetComponent<MainMenuLayouter>();
        menu.ShopView = ScrollView<ThumbnailScrollView>("ShopView", canvas, ThumbnailScrollViewType.Shop);
        menu.MyPuzzlesView = ScrollView<ThumbnailScrollView>("MyPuzzlesView", canvas, ThumbnailScrollViewType.MyPuzzles);
        menu.SpotlightView = Spotlight(canvas);
        menu.DetailView = Detail(overlay.transform);
        menu.MessageView = Add<MessageView>("MessageView", overlay.transform);
        foreach (string name in new[] { "_buttonYes", "_buttonNo", "_buttonOK" })
        {
            var button = UI(name, menu.MessageView.transform, typeof(Image)).AddComponent<Button>();
            Add<Text>("Text", button.transform);
            PuzzleScene.Set(menu.MessageView, name, button);
        }
        menu.SerializedAssets = Add<SerializedAssets>("SerializedAssets", overlay.transform);
        PuzzleScene.Set(menu.SerializedAssets, "_sprites", SpriteNames.Select(Sprite).ToList());
    }

    static T ScrollView<T>(string name, Transform parent, ThumbnailScrollViewType type) where T : ThumbnailScrollView
    {
        var view = UI(name, parent, typeof(Image)).AddComponent<T>();
        view.Type = type;
        PuzzleScene.Set(view, "_expandContractButton", UI("ExpandContract", view.transform, typeof(Image)).AddComponent<Button>());
        RectTransform content = ScrollRect(view.transform);
        PuzzleScene.Set(view, "_pages", Enumerable.Range(0, 3).Select(i => UI("Page" + i, content, typeof(GridLayoutGroup)).AddComponent<ThumbnailPageView>()).ToArray());
        return view;
    }

    static RectTransform ScrollRect(Transform parent)
    {
        var scrollRect = Add<ScrollRect>("ScrollRect", parent);
        scrollRect.content = (RectTransform)UI("Content", scrollRect.transform).transform;
        return scrollRect.content;
    }

    static SpotlightView Spotlight(Transform parent)
    {
        var view = UI("SpotlightView", parent, typeof(RectMask2D)).AddComponent<SpotlightView>();
        RectTransform content = ScrollRect(view.transform);
        for (int i = 0; i < 3; i++)
        {
            var item = UI("Spotlight" + i, content, typeof(RawImage), typeof(Button)).AddComponent<SpotlightItemView>();
            PuzzleScene.Set(item, "_spotlightSubtitle", Add<Text>("Subtitle", UI("SubtitlePanel", item.transform).transform));
        }
        view.ThumbnailView = ScrollView<SpotlightThumbnailView>("ThumbnailView", view.transform, ThumbnailScrollViewType.SpotlightContent);
        foreach (string name in new[] { "HeaderNewsView", "BodyNewsView" })
        {
            var news = Add<SpotlightNewsView>(name, view.transform);
            ScrollRect(news.transform);
            news.ScrollView = news.GetComponentInChildren<ScrollRect>();
            PuzzleScene.Set(view, name, news);
        }
        return view;
    }

    static DetailView Detail(Transform parent)
    {
        var view = Add<DetailView>("DetailView", parent);
        view.MotifImage = UI("Motif", view.transform, typeof(EventTrigger)).AddComponent<RawImage>();
        view.PlayButton = Add<Button>("PlayButton", view.transform);
        Add<Text>("Text", view.PlayButton.transform);
        view.BrowseLeftButton = UI("BrowseLeft", view.transform, typeof(Animator)).AddComponent<Button>();
        view.BrowseRightButton = UI("BrowseRight", view.transform, typeof(Animator)).AddComponent<Button>();
        var punches = view.PunchSelectionView = Add<PunchSelectionView>("PunchSelectionView", view.transform);
        Func<string, PunchSelectionItem> punch = id =>
        {
            var image = UI(id, punches.transform, typeof(LayoutElement)).AddComponent<Image>();
            image.sprite = Sprite("punch");
            return image.gameObject.AddComponent<PunchSelectionItem>();
        };
        punches.PunchItems = new[] { "20", "40", "60", "100", "150", "200", "300", "400", "500" }.Select(punch).ToList();
        // Where the scene's vertical layout group puts them.
        punches.PunchItems.ForEach(item => ((RectTransform)item.transform).anchoredPosition = new Vector2(0, -60 * punches.PunchItems.IndexOf(item)));
        PuzzleScene.Set(punches, "_hypen", punch("-"));
        PuzzleScene.Set(punches, "_visiblePunchItemIfDisabled", new List<PunchSelectionItem> { punches.PunchItems[0], punches.PunchItems[8] });
        return view;
    }
}
