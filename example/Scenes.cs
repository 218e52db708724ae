// The scenes the game loads, built the way their scene files would build them: the root objects with the
// project's components, the children that code finds by structure and the references a scene sets from the
// shipped data. Every other serialized reference is left to the engine stand-in's blanks. Missing art
// (materials, audio clips, sprites, punch prefabs) comes blank from Asset. The tests build scenes through here too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CydeRio;
using CydeRio.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds each scene by hand and registers the builders with EngineHost. Most private serialized
/// fields are set by name through Set and Field, so a renamed field fails only when its scene is
/// built, with MissingFieldException. Punch prefabs are built on demand and cached per asset path.
/// </summary>
public static class Scenes
{
    // The sprites the main menu looks up by name in its SerializedAssets.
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

    /// <summary>
    /// Punch prefabs by the asset path the data names. An entry is reused only while it does not
    /// read as null.
    /// </summary>
    static readonly Dictionary<string, GameObject> Punches = new Dictionary<string, GameObject>();

    /// <summary>The scene names the game loads, and the asset provider; the puzzle scene is the one LoadingScene names.</summary>
    public static void Register()
    {
        // Set before any scene loads, so art requested while a scene is built comes from Asset.
        EngineHost.AssetProvider = Asset;
        EngineHost.RegisterScene("InitializeScene", Boot);
        EngineHost.RegisterScene("MainMenu", MainMenu);
        // Both loading scene names build the same single LoadingScene object.
        EngineHost.RegisterScene("LoadingScene", Loading);
        EngineHost.RegisterScene("loading_scene_ingame", Loading);
        // The puzzle scene's name is the enum member's text, so renaming NextScene.Puzzle renames
        // the scene.
        EngineHost.RegisterScene(NextScene.Puzzle.ToString(), Puzzle);
    }

    /// <summary>A blank placeholder for art that is not a file under Resources.</summary>
    public static Object Asset(string path, Type type)
    {
        // The blank takes the path's last segment as its name, e.g. "Materials/puzzle_piece" gives
        // "puzzle_piece".
        string name = Path.GetFileName(path);
        Object blank = null;
        // A material gets the shader found under that name; an audio clip one second long; a
        // sprite a 16 by 16 blank. Any type a GameObject can be assigned to (GameObject or Object)
        // returns the punch prefab at once, under the prefab's own name.
        if (type == typeof(Material)) blank = new Material(Shader.Find(name));
        else if (type == typeof(AudioClip)) blank = new AudioClip { length = 1 };
        else if (type == typeof(Sprite)) blank = Sprite(name);
        else if (type.IsAssignableFrom(typeof(GameObject))) return PunchPrefab(path);
        // Only blanks made above are renamed. Any other type returns null.
        if (blank != null) blank.name = name;
        return blank;
    }

    /// <summary>Sets a serialized field, as a scene file does (an enum by its name).</summary>
    public static void Set(object target, string field, object value)
    {
        FieldInfo f = Field(target.GetType(), field);
        // A string given for an enum field is parsed as a member name, e.g. ("m_globalPattern",
        // true) is stored as is. A value of the wrong type makes SetValue throw.
        f.SetValue(target, f.FieldType.IsEnum && value is string name ? Enum.Parse(f.FieldType, name) : value);
    }

    /// <summary>
    /// Reads a field found the same way as Set. A wrong T throws on the cast.
    /// </summary>
    public static T Get<T>(object target, string field) => (T)Field(target.GetType(), field).GetValue(target);

    static FieldInfo Field(Type type, string name)
    {
        // Walks from the most derived type up, because a private field of a base class is not
        // returned when its subclass is searched. A field declared lower down shadows one of the
        // same name above it.
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        // Reached when no class in the chain declares the name.
        throw new MissingFieldException(type.Name, name);
    }

    static Sprite Sprite(string name)
    {
        // A 16 by 16 blank texture, pivot at its centre. The name is what the menu's sprite
        // lookups match on.
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Only the new object's own layer is set; its children keep theirs.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, int layer = 0, params Type[] components)
    {
        var go = new GameObject(name, components) { layer = layer };
        // Without a parent the object is a scene root. With one, worldPositionStays false keeps
        // its local position at zero under that parent.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// RectTransform goes first so the object is built as a UI element before the other components.
    /// </summary>
    static GameObject UI(string name, Transform parent, params Type[] components) => Obj(name, parent, 0, new[] { typeof(RectTransform) }.Concat(components).ToArray());

    static T Add<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();

    /// <summary>
    /// Fields are set in the given order after the component is added.
    /// </summary>
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        return c;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        // Components are added in the order given.
        GameObject go = EngineHost.CreatePrefab(name);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Each scene that needs text (boot, menu, puzzle) builds its own localisation object from the
    /// i18n resource.
    /// </summary>
    static void Localisation() => Add<InternationalizationManager>(Obj("InternationalizationManager"), ("i18n", Resources.Load<TextAsset>("i18n")));

    static void Boot()
    {
        Localisation();
        // The error text and the loading indicator each sit in their own panel under the boot
        // canvas.
        var boot = UI("InitializeScene", null, typeof(Canvas)).AddComponent<InitializeScene>();
        Set(boot, "_errorText", Add<Text>("ErrorText", UI("ErrorPanel", boot.transform).transform));
        Set(boot, "_loadingIndicatorImage", Add<Image>("LoadingIndicator", UI("LoadingPanel", boot.transform).transform));
    }

    static void Loading() => Obj("LoadingScene").AddComponent<LoadingScene>();

    static void MainMenu()
    {
        Localisation();
        Obj("EventSystem", null, 0, typeof(EventSystem));
        Obj("CrossPromo", null, 0, typeof(CrossPromo));
        var overlay = UI("OverlayCanvas", null, typeof(Canvas));
        // App and the menu share the overlay object, and App is handed the menu directly.
        var app = overlay.AddComponent<App>();
        var menu = overlay.AddComponent<CydeRio.MainMenu>();
        app.MainMenu = menu;
        // The layouter lives on the menu canvas object itself, and both references are read back
        // from it.
        var canvas = UI("MainMenuCanvas", null, typeof(Canvas), typeof(MainMenuLayouter)).transform;
        menu.MainMenuCanvas = canvas.GetComponent<Canvas>();
        menu.Layouter = canvas.GetComponent<MainMenuLayouter>();
        menu.ShopView = ScrollView<ThumbnailScrollView>("ShopView", canvas, ThumbnailScrollViewType.Shop);
        menu.MyPuzzlesView = ScrollView<ThumbnailScrollView>("MyPuzzlesView", canvas, ThumbnailScrollViewType.MyPuzzles);
        menu.SpotlightView = Spotlight(canvas);
        menu.DetailView = Detail(overlay.transform);
        menu.MessageView = Add<MessageView>("MessageView", overlay.transform);
        menu.TutorialView = Add<TutorialView>("TutorialView", overlay.transform);
        // This bubble is also named MessageView but sits under TutorialView, so its path differs
        // from the overlay's message view.
        var bubble = menu.TutorialView.MessageView = Add<TutorialMessageView>("MessageView", menu.TutorialView.transform);
        // Three paragraph texts, Paragraph0 to Paragraph2.
        Set(bubble, "_paragraphsTexts", Enumerable.Range(0, 3).Select(i => Add<Text>("Paragraph" + i, bubble.transform)).ToList());
        // Each button object is named after its field, e.g. OverlayCanvas/MessageView/_buttonYes,
        // and carries a child Text.
        foreach (string name in new[] { "_buttonYes", "_buttonNo", "_buttonOK" })
        {
            var button = UI(name, menu.MessageView.transform, typeof(Image)).AddComponent<Button>();
            Add<Text>("Text", button.transform);
            Set(menu.MessageView, name, button);
        }
        menu.SerializedAssets = Add<SerializedAssets>("SerializedAssets", overlay.transform);
        // The sprites keep the order of SpriteNames.
        Set(menu.SerializedAssets, "_sprites", SpriteNames.Select(Sprite).ToList());
    }

    static T ScrollView<T>(string name, Transform parent, ThumbnailScrollViewType type) where T : ThumbnailScrollView
    {
        // The view type is set before its parts are added.
        var view = UI(name, parent, typeof(Image)).AddComponent<T>();
        view.Type = type;
        // The spotlight's strip holds its title, button and thumbnails in the child its view hides while a news item shows.
        Transform holder = view is SpotlightThumbnailView strip ? (strip.ThumbnailsChildGameObject = UI("Thumbnails", view.transform)).transform : view.transform;
        // Title, expand button and scroll rect go under the holder, which for the spotlight strip
        // is its Thumbnails child.
        Set(view, "_title", Add<Text>("_title", holder));
        Set(view, "_expandContractButton", UI("ExpandContract", holder, typeof(Image)).AddComponent<Button>());
        RectTransform content = ScrollRect(holder);
        // Three pages, each a grid layout, inside the scroll rect's content.
        Set(view, "_pages", Enumerable.Range(0, 3).Select(i => UI("Page" + i, content, typeof(GridLayoutGroup)).AddComponent<ThumbnailPageView>()).ToArray());
        return view;
    }

    static RectTransform ScrollRect(Transform parent)
    {
        // The content child is assigned to the scroll rect and returned, so callers fill it.
        var scrollRect = Add<ScrollRect>("ScrollRect", parent);
        scrollRect.content = (RectTransform)UI("Content", scrollRect.transform).transform;
        return scrollRect.content;
    }

    static SpotlightView Spotlight(Transform parent)
    {
        // The spotlight view masks its children with RectMask2D.
        var view = UI("SpotlightView", parent, typeof(RectMask2D)).AddComponent<SpotlightView>();
        RectTransform content = ScrollRect(view.transform);
        // Three spotlight items, each with a raw image, a button and a subtitle under its own
        // panel.
        for (int i = 0; i < 3; i++)
        {
            var item = UI("Spotlight" + i, content, typeof(RawImage), typeof(Button)).AddComponent<SpotlightItemView>();
            Set(item, "_spotlightSubtitle", Add<Text>("Subtitle", UI("SubtitlePanel", item.transform).transform));
        }
        // The offer's rows and the thumbnails are held by the children that the views hide while a news item shows.
        var offer = view.OfferView = Add<SpotlightOfferView>("OfferView", view.transform);
        // The rows below go under this child rather than the offer view itself.
        offer.OfferViewChildGameObject = UI("Offer", offer.transform);
        // Each named row is an object under the offer child. The field's declared type picks what
        // is stored: a GameObject field gets the row itself, any other field a new component of
        // that type on the row. A name SpotlightOfferView lacks throws.
        foreach (string name in new[] { "WhiteBottomBorderImage", "_numberOfPuzzles", "_offerDetails", "InformationRow1", "InformationRow2", "_buySpotlightButton", "_discountText", "_priceText", "_offerInformationText" })
        {
            GameObject row = UI(name, offer.OfferViewChildGameObject.transform);
            Type type = Field(typeof(SpotlightOfferView), name).FieldType;
            Set(offer, name, type == typeof(GameObject) ? row : (object)row.AddComponent(type));
        }
        // As a SpotlightThumbnailView, its title, button and pages go under a Thumbnails child.
        view.ThumbnailView = ScrollView<SpotlightThumbnailView>("ThumbnailView", view.transform, ThumbnailScrollViewType.SpotlightContent);
        foreach (string name in new[] { "HeaderNewsView", "BodyNewsView" })
        {
            // Each news view gets its own scroll rect, found again through GetComponentInChildren
            // and stored on the view.
            var news = Add<SpotlightNewsView>(name, view.transform);
            ScrollRect(news.transform);
            news.ScrollView = news.GetComponentInChildren<ScrollRect>();
            Set(view, name, news);
        }
        return view;
    }

    static DetailView Detail(Transform parent)
    {
        var view = Add<DetailView>("DetailView", parent);
        // The motif image also carries an EventTrigger.
        view.MotifImage = UI("Motif", view.transform, typeof(EventTrigger)).AddComponent<RawImage>();
        view.PlayButton = Add<Button>("PlayButton", view.transform);
        Add<Text>("Text", view.PlayButton.transform);
        // Both browse buttons carry an Animator.
        view.BrowseLeftButton = UI("BrowseLeft", view.transform, typeof(Animator)).AddComponent<Button>();
        view.BrowseRightButton = UI("BrowseRight", view.transform, typeof(Animator)).AddComponent<Button>();
        // Only the discount button has a discount text.
        var buy = Add<DetailViewBuyButton>("_buyButton", view.transform);
        Set(view, "_buyButton", buy);
        // Only the buy button's DiscountText is given to SetNone.
        EngineHost.SetNone(buy, "DiscountText");
        var punches = view.PunchSelectionView = Add<PunchSelectionView>("PunchSelectionView", view.transform);
        // Each punch item is an object named by its id, with a layout element, an image with a
        // blank sprite and the item component.
        Func<string, PunchSelectionItem> punch = id =>
        {
            var image = UI(id, punches.transform, typeof(LayoutElement)).AddComponent<Image>();
            image.sprite = Sprite("punch");
            return image.gameObject.AddComponent<PunchSelectionItem>();
        };
        // Nine items in this order, indices 0 for "20" through 8 for "500".
        punches.PunchItems = new[] { "20", "40", "60", "100", "150", "200", "300", "400", "500" }.Select(punch).ToList();
        // Where the scene's vertical layout group puts them.
        punches.PunchItems.ForEach(item => ((RectTransform)item.transform).anchoredPosition = new Vector2(0, -60 * punches.PunchItems.IndexOf(item)));
        // Made after the list, so the "-" item is a tenth child but not one of PunchItems.
        Set(punches, "_hypen", punch("-"));
        // The first and last items, "20" and "500".
        Set(punches, "_visiblePunchItemIfDisabled", new List<PunchSelectionItem> { punches.PunchItems[0], punches.PunchItems[8] });
        return view;
    }

    // The puzzle scene: NGUI in pixels on an orthographic camera (the screen maps onto -960..960, -540..540), in front
    // of the touch catcher; the table seen from above. Home (a root object, as the game finds it by name) and the
    // message box's buttons are NGUI buttons.
    static void Puzzle()
    {
        // The screen size is read once, when the scene is built. At 1920 by 1080 the UI camera's
        // size is 540.
        Vector2 screen = new Vector2(Screen.width, Screen.height);
        int gui = PhysicsUtil.LayerGUI;
        // The project's physics settings: a dragged piece passes over the others; what lies in the drop bar touches nothing.
        Physics.IgnoreLayerCollision(PhysicsUtil.LayerPieceDrag, PhysicsUtil.LayerPiece);
        // The loop covers all 32 layers, the drop bar's own layer included.
        for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(PhysicsUtil.LayerGUIIgnoreCol, layer);
        Localisation();
        // Data comes from the path stored here; the controller, options and menus are handed this
        // same component.
        var data = Add<DataComponent>(Obj("Data"), ("m_dataPath", "Data/puzzle_data"));

        GameObject tableCam = Obj("TableCamera", null, 0, typeof(Camera));
        // The table camera stands 10 units above the table's centre.
        tableCam.transform.position = new Vector3(0, 10, 0);
        Add<TableCamera>(tableCam, ("m_zoomMax", 19f), ("m_zoomSensitivity", 0.02f), ("m_tableLimit", new Vector2(20, 20)), ("m_boundsZoom", new AnimationCurve()));
        Add<RegisterServiceComponent>(tableCam, ("m_ident", "TabelCamera"));

        GameObject uiCam = Obj("UICamera", null, 0, typeof(Camera));
        uiCam.transform.position = new Vector3(0, 0, -100);
        var cam = uiCam.GetComponent<Camera>();
        cam.orthographic = true;
        // Half the screen height as orthographic size makes one world unit one pixel.
        cam.orthographicSize = screen.y / 2;
        // A higher depth than the table camera, so the UI draws over the table.
        cam.depth = 1;
        // Program's Tap looks for a UI camera whose mask holds the target's layer, which this mask
        // supplies for GUI objects.
        Add<UICamera>(uiCam, ("eventReceiverMask", PhysicsUtil.MaskGUI));
        Add<RegisterServiceComponent>(uiCam, ("m_ident", "UICamera"));

        GameObject dragProto = Prefab("DragSystem", typeof(DragJoint), typeof(PuzzleDragSystem));
        // The drag system is wired to the joint on its own prefab, with a Joint child below it.
        Set(dragProto.GetComponent<PuzzleDragSystem>(), "m_joint", dragProto.GetComponent<DragJoint>());
        Obj("Joint", dragProto.transform, 0, typeof(Rigidbody), typeof(FixedJoint));
        GameObject catcher = Obj("TouchControler", null, gui, typeof(BoxCollider));
        // The UI camera at z -100 looks toward +z. The catcher at z 10 is 110 away, farther than
        // buttons at z 0, so buttons are hit before it.
        catcher.transform.position = new Vector3(0, 0, 10);
        // The catcher covers the whole screen in pixels.
        catcher.GetComponent<BoxCollider>().size = new Vector3(screen.x, screen.y, 1);
        Add<PuzzleTouchControler>(catcher, ("m_dragProto", dragProto));

        GameObject containerProto = Prefab("Container", typeof(BoxCollider), typeof(FixedJoint), typeof(ElementDropBarContainer));
        containerProto.layer = gui;
        // Containers are 120 square, the same as the drop bar's lead.
        containerProto.GetComponent<BoxCollider>().size = new Vector3(120, 120, 1);
        Set(containerProto.GetComponent<ElementDropBarContainer>(), "m_joint", containerProto.GetComponent<FixedJoint>());
        // The drop bar sits at the screen's left edge under an anchor, as in its scene.
        GameObject barAnchor = Obj("DropBarAnchor", null, gui);
        // The offset (-0.5, -0.5) ties the anchor to the screen's bottom left corner.
        Add<UIAnchor>(barAnchor, ("uiCamera", cam), ("relativeOffset", new Vector2(-0.5f, -0.5f)));
        GameObject bar = Obj("DropBar", barAnchor.transform, gui, typeof(BoxCollider));
        // The bar sits 60 px up, half its collider's 120 height.
        bar.transform.localPosition = new Vector3(0, 60, 0);
        bar.GetComponent<BoxCollider>().size = new Vector3(0, 120, 1);
        bar.GetComponent<BoxCollider>().center = new Vector3(0, 0, 1);
        GameObject lead = Obj("Lead", bar.transform, gui, typeof(FixedJoint), typeof(BoxCollider));
        lead.GetComponent<BoxCollider>().size = new Vector3(120, 120, 1);
        // The bar gets the container prototype and the lead, whose own container is wired to the
        // lead's joint.
        Add<ElementDropBar>(bar, ("m_containerBlueprint", containerProto), ("m_lead", Add<ElementDropBarContainer>(lead, ("m_joint", lead.GetComponent<FixedJoint>()))));

        GameObject table = Obj("Table", null, PhysicsUtil.LayerTable, typeof(BoxCollider), typeof(PuzzleTable));
        // Centre -0.05 and height 0.1 put the table's top face at y 0, where the pieces lie.
        table.GetComponent<BoxCollider>().center = new Vector3(0, -0.05f, 0);
        table.GetComponent<BoxCollider>().size = new Vector3(100, 0.1f, 100);
        Rendered(table);

        GameObject points = Obj("PointGenerator", null, 0, typeof(StaticPointSource));
        Set(points.GetComponent<StaticPointSource>(), "m_pointFilePath", "Data/spawn_points");
        // The generator reads spawn points from the static source on the same object.
        var pointGen = Add<PatterPointGenerator>(points, ("m_source", points.GetComponent<StaticPointSource>()), ("m_spawnPatternFile", "Data/spawn_pattern"), ("m_globalPattern", true));

        GameObject card = Obj("ReferenceCard");
        GameObject guiCard = Obj("GuiCard", card.transform, gui);
        GameObject tableCard = Obj("TableCard", card.transform, PhysicsUtil.LayerTable, typeof(BoxCollider));
        tableCard.GetComponent<BoxCollider>().isTrigger = true;
        // The card lies on the table beside the scattered pieces, a thin trigger over the places of the largest punch's
        // pieces (24 by 17): a piece lying on it touches it, a dragged one passes above. It lies at the turn the game takes
        // as solved (AlignPieces' 180), turned about the vertical with the frame its places are measured in, left of the
        // pieces: its first places (a small punch's) in sight.
        tableCard.transform.position = new Vector3(-5, 0, 3);
        // Card and table camera differ in layer: the card's trigger is on the Table layer.
        tableCard.transform.rotation = Quaternion.Euler(0, 180, 0);
        // Local x -0.5 to 23.5 and z -0.5 to 16.5 cover a 24 by 17 grid of unit pieces at spacing
        // 1. In y it spans -0.05 to 0.01, reaching across the table top at 0.
        tableCard.GetComponent<BoxCollider>().center = new Vector3(11.5f, -0.02f, 8);
        tableCard.GetComponent<BoxCollider>().size = new Vector3(24, 0.06f, 17);
        Rendered(guiCard);
        Rendered(tableCard);
        Add<PuzzleSnapToPunch>(tableCard, ("m_checkPos", tableCard.transform), ("m_checkRot", Obj("Rot", tableCard.transform).transform));
        // The check rotation child turns -90 about x, the same turn each punch piece gets.
        Get<Transform>(tableCard.GetComponent<PuzzleSnapToPunch>(), "m_checkRot").localRotation = Quaternion.Euler(-90, 0, 0);
        // Rendered must run first, since the card reads the GuiCard renderer it added.
        Add<ReferenceCard>(card, ("m_guiCard", guiCard.GetComponent<Renderer>()), ("m_snapToPunch", tableCard.GetComponent<PuzzleSnapToPunch>()));

        GameObject controller = Obj("PuzzleController");
        GameObject junk = Prefab("Junk", typeof(Rigidbody), typeof(PuzzleJunk));
        junk.layer = PhysicsUtil.LayerPiece;
        // Junk prefabs live on the piece layer; the generator spawns them with the point generator
        // set up above.
        Add<PuzzleGenerator>(controller, ("m_protoJunk", junk), ("m_pointGen", pointGen));
        // Nine blank effect prefabs for the last piece and nine for the solved puzzle.
        Add<PuzzleController>(controller, ("m_data", data), ("m_defaultMaterialPath", "Materials/puzzle_piece"), ("m_endAnimationLenght", 1f),
            ("m_lastPieceEffects", Enumerable.Range(0, 9).Select(i => Prefab("effect")).ToArray()),
            ("m_solvedEffect", Enumerable.Range(0, 9).Select(i => Prefab("effect")).ToArray()));

        GameObject menuGame = Obj("MenuGame", null, gui);
        Add<Menu>(menuGame);
        GameObject options = Obj("Options", menuGame.transform, gui);
        // The table backgrounds: items (a unit collider each, scaled by 100 in the grid) in a grid inside the clipped
        // panel above; the card's transparency slider below, 500 wide.
        GameObject item = Prefab("Background", typeof(BoxCollider), typeof(DisplayTableData));
        item.layer = gui;
        // PrintScreen reads this preview sprite back through m_preview.
        Set(item.GetComponent<DisplayTableData>(), "m_preview", Obj("Preview", item.transform, gui, typeof(UISprite)).GetComponent<UISprite>());
        GameObject select = Obj("BackgroundSelect", options.transform, gui, typeof(UIPanel), typeof(UIDraggablePanel));
        select.transform.localPosition = new Vector3(-100, 150, 0);
        select.GetComponent<UIPanel>().clipRange = new Vector4(200, 0, 400, 120);
        GameObject grid = Obj("Grid", select.transform, gui, typeof(UIGrid));
        GameObject alpha = Obj("Alpha", options.transform, gui, typeof(BoxCollider));
        // The alpha collider starts at the object's origin (centre 250, size 500). Under options
        // it spans x -250 to 250, the ends PrintScreen reports.
        alpha.transform.localPosition = new Vector3(-250, -150, 0);
        alpha.GetComponent<BoxCollider>().center = new Vector3(250, 0, 0);
        alpha.GetComponent<BoxCollider>().size = new Vector3(500, 50, 1);
        var slider = Add<UISlider>(alpha, ("eventReceiver", options), ("functionName", "OnReferenceCardAlphaChange"));
        var popUp = Add<PopUpOptions>(options, ("m_data", data), ("m_backgroundItem", item), ("m_panBackgroundSelect", select.GetComponent<UIPanel>()),
            ("m_backgroundPanel", select.GetComponent<UIDraggablePanel>()), ("m_slideAlpha", slider), ("m_backgroundGrid", grid.GetComponent<UIGrid>()));
        // Home goes to the controller, which stays active on the score screen too; options and help beside it, restart
        // inside the options.
        GameObject home = NguiButton("MenuGameHomeButton", null, new Vector3(-screen.x / 2 + 60, screen.y / 2 - 60, 0), controller, "TryGoHome");
        NguiButton("OptionsButton", menuGame.transform, new Vector3(-screen.x / 2 + 180, screen.y / 2 - 60, 0), menuGame, "ToggleOptions");
        NguiButton("HelpButton", menuGame.transform, new Vector3(-screen.x / 2 + 300, screen.y / 2 - 60, 0), menuGame, "ToggleHelp");
        NguiButton("Restart", options.transform, new Vector3(0, -300, 0), options, "Restart");
        // The top bar is given the home button even though home is a root object outside MenuGame.
        var topBar = Add<TopBarView>(Obj("TopBar", menuGame.transform, gui), ("m_homeButton", home));
        // The helper tools: a toggle and the panel of tool buttons, each sending its tool's name.
        GameObject tools = Obj("PuzzleTools", menuGame.transform, gui, typeof(TutorialHidePanel));
        // At 1080 height the toggle sits at y 480 and the six tools below it at 360 down to -240,
        // 120 px apart.
        NguiButton("Toggle", tools.transform, new Vector3(screen.x / 2 - 60, screen.y / 2 - 60, 0), tools, "Toggle");
        GameObject panel = Obj("Panel", tools.transform, gui);
        string[] toolNames = { "AlignPieces", "JoinRandom", "JoinEdge", "FilterEdge", "ToggleReferenceCard", "ToggleSnap" };
        for (int i = 0; i < toolNames.Length; i++)
            NguiButton(toolNames[i], panel.transform, new Vector3(screen.x / 2 - 60, screen.y / 2 - 180 - 120 * i, 0), tools, toolNames[i]);
        // Deactivated after its buttons exist. Program's Find skips inactive objects, so the tools
        // cannot be clicked until the panel shows.
        panel.SetActive(false);
        // Added after the options, top bar and tools view exist, since it is handed all three.
        Add<MenuGame>(menuGame, ("m_data", data), ("m_options", popUp), ("m_topBarView", topBar), ("m_puzzleToolsView", Add<PuzzleToolsView>(tools, ("m_panel", panel))));
        // The options start hidden, so MenuGame/Options/Restart resolves only once they show.
        options.SetActive(false);
        Add<MenuGeneratePuzzle>(Obj("MenuGeneratePuzzle", null, gui, typeof(Menu)), ("m_data", data), ("m_generator", controller.GetComponent<PuzzleGenerator>()));
        GameObject score = Obj("MenuScore", null, gui, typeof(Menu), typeof(Animation));
        // Hide sits 400 px below the centre and sends HideScore to the score object.
        Add<MenuScore>(score, ("m_hideButton", NguiButton("HideButton", score.transform, new Vector3(0, -400, 0), score, "HideScore")));
        // The message box places itself at z -450 in its parent: the parent brings it in front of the touch catcher.
        GameObject messageBox = Obj("MessageBox", Obj("MessageBoxAnchor").transform, gui);
        // With the box at local z -450, 445 puts it at world z -5: nearer the camera than the
        // catcher at 10 and the buttons at 0.
        messageBox.transform.parent.position = new Vector3(0, 0, 445);
        // Yes and No sit 150 px either side of the box's centre and report to the box itself.
        Add<UIMessageBox>(messageBox, ("m_yesButton", NguiButton("Yes", messageBox.transform, new Vector3(-150, 0, 0), messageBox, "OnYes")),
            ("m_noButton", NguiButton("No", messageBox.transform, new Vector3(150, 0, 0), messageBox, "OnNo")));
        // The tutorial's text panel, hidden until a step shows, holds its next and skip buttons.
        GameObject display = Obj("TutorialDisplay", null, gui);
        GameObject textPanel = Obj("TextPanel", display.transform, gui, typeof(UIPanel));
        // Next and Skip send their messages to MenuGame, not to the display.
        Add<GenericTutorialDisplay>(display, ("m_textPanel", textPanel.GetComponent<UIPanel>()), ("m_hideOnAwake", true), ("m_openScale", Vector2.one), ("m_animTime", 4f),
            ("m_tutorialNextObject", NguiButton("Next", textPanel.transform, new Vector3(150, -300, 0), menuGame, "NextTutorialStep")),
            ("m_tutorialSkipObject", NguiButton("Skip", textPanel.transform, new Vector3(-150, -300, 0), menuGame, "SkipTutorial")));
        // A LoadingView root holding one inactive child.
        Obj("Child", Obj("LoadingView").transform).SetActive(false);
        // This second Options under MenuGame shares its name with the options panel. A path lookup
        // goes through children in order and passes over the first while it is inactive.
        Obj("Options", menuGame.transform, gui, typeof(TutorialHidePanel));
    }

    static GameObject NguiButton(string name, Transform parent, Vector3 position, GameObject target, string message)
    {
        // Buttons are 100 px square on the GUI layer, inside the UI camera's event mask.
        // UIButtonMessage sends the given function name to the target.
        GameObject button = Obj(name, parent, PhysicsUtil.LayerGUI, typeof(BoxCollider));
        button.transform.localPosition = position;
        button.GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
        Add<UIButtonMessage>(button, ("target", target), ("functionName", message));
        return button;
    }

    /// <summary>
    /// Gives an object a mesh renderer with its own Diffuse material, so later renderer lookups
    /// find one.
    /// </summary>
    static void Rendered(GameObject go) => go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));

    // The punch prefab the data names at this path: its grid of blank unit pieces in the XZ plane, numbered with
    // PuzzlePunch.FillNodes, neighbours linked with PuzzleNode.CreateLink, the outer ring marked as border.
    static GameObject PunchPrefab(string path)
    {
        // Built once per path unless the cached copy has been destroyed.
        if (Punches.TryGetValue(path, out GameObject made) && made != null) return made;
        DataComponent data = Object.FindObjectOfType<DataComponent>();
        // Finds the punch whose MeshPath is this path, stopping at the first match. Without a
        // DataComponent in the scene or without a match, the result is null, which Asset returns
        // as is.
        PunchData punchData = data?.ListPunchIdents().Select(data.GetPunch).FirstOrDefault(p => p.MeshPath == path);
        if (punchData == null) return null;
        int w = punchData.PiecesX, h = punchData.PiecesY;
        var root = new GameObject(Path.GetFileName(path));
        var punch = root.AddComponent<PuzzlePunch>();
        // All pieces share this mesh. Its two vertices bound one unit in x and y and 0.1 in z.
        var mesh = new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0.1f) } };
        // Rows outer and columns inner, so the piece at (x, y) is child y * w + x.
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                GameObject p = Obj("p", root.transform, PhysicsUtil.LayerPiece, typeof(MeshFilter), typeof(Rigidbody));
                p.transform.localPosition = new Vector3(x * punchData.GridSpacing.x, 0, y * punchData.GridSpacing.y);
                // Turning -90 about x points local z upward, so the collider below, centred at z
                // 0.05 and 0.1 deep, spans y 0 to 0.1, resting on the table top.
                p.transform.localRotation = Quaternion.Euler(-90, 0, 0);
                p.GetComponent<MeshFilter>().sharedMesh = mesh;
                Rendered(p);
                var collider = p.AddComponent<BoxCollider>();
                collider.center = new Vector3(0, 0, 0.05f);
                collider.size = new Vector3(1, 1, 0.1f);
            }
        // The index arithmetic below takes Nodes in the same order as the pieces were created.
        punch.FillNodes();
        List<PuzzleNode> nodes = punch.Nodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            // E.g. with w 24, node 25 is x 1, y 1, linked to 24 on its left and 1 below.
            int x = i % w, y = i / w;
            // Every node in the first or last row or column is a border node.
            nodes[i].IsBorder = x == 0 || y == 0 || x == w - 1 || y == h - 1;
            // Each neighbour pair is linked both ways, once, from the later node.
            if (x > 0) { nodes[i].CreateLink(nodes[i - 1]); nodes[i - 1].CreateLink(nodes[i]); }
            if (y > 0) { nodes[i].CreateLink(nodes[i - w]); nodes[i - w].CreateLink(nodes[i]); }
            // The piece component is added only after the node's links are made.
            nodes[i].gameObject.AddComponent<PuzzlePiece>();
        }
        GameObject box = Prefab("box");
        Rendered(box);
        // The punch gets a rendered blank box prefab as its box.
        Set(punch, "m_box", box);
        // Kept outside the scene like a prefab: a copy under a prefab holder, the built one removed.
        var copy = (GameObject)Object.Instantiate(root, Prefab("punch holder").transform);
        copy.name = root.name;
        Object.DestroyImmediate(root);
        return Punches[path] = copy;
    }
}
