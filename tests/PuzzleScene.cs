using System;
using System.Linq;
using System.Reflection;
using CydeRio;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the puzzle scene the way a scene file would: root objects with the project's components
/// and the serialized fields a scene sets; punches are grids of blank pieces linked with
/// PuzzlePunch.FillNodes and PuzzleNode.CreateLink.
/// </summary>
static class PuzzleScene
{
    public const string Name = "PuzzleTest";
    public static readonly Vector2 Screen = new Vector2(1920, 1080);

    public static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, f.FieldType.IsEnum && value is string s ? Enum.Parse(f.FieldType, s) : value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static void SetStatic(Type type, string field, object value) =>
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

    public static T Get<T>(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

    /// <summary>A device that has not run the app (its own data folder), its player signed out of the game network.</summary>
    public static void NewDevice()
    {
        Environment.SetEnvironmentVariable("PUZZLE_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "puzzle-scene-" + Guid.NewGuid()));
        EngineHost.Reset();
        Prime31.PlayGameServices.attemptSilentAuthentication();
    }

    /// <summary>
    /// Loads the puzzle scene for the punch and a blank motif, and runs until the pieces lie on the table; on a new
    /// device unless the motive's session is to be resumed.
    /// </summary>
    public static PuzzleController Start(string punch = "20", string motiveId = null, PuzzleMode mode = PuzzleMode.Normal)
    {
        if (motiveId == null) NewDevice();
        EngineHost.Reset();
        // Statics as a new process has them.
        SetStatic(typeof(PuzzleController), "m_lastRevardPlayPos", 0);
        SetStatic(typeof(PuzzleController), "m_lastRevardPlayTime", 0f);
        EngineHost.AssetProvider = Asset;
        AudioManager.Initialize();
        GameConfig.TargetPunch = punch;
        GameConfig.TargetMotiveId = motiveId ?? "m1";
        GameConfig.TargetMotive = new Texture2D(4, 4);
        GameConfig.TargetGameMode = mode;
        EngineHost.RegisterScene(Name, Build);
        // Leaving goes through a loading scene; here it stays empty.
        EngineHost.RegisterScene("LoadingScene", () => { });
        EngineHost.RegisterScene("loading_scene_ingame", () => { });
        EngineHost.LoadScene(Name);
        EngineHost.RunFrames(10);
        return Services.PuzzleController;
    }

    static Object Asset(string path, Type type)
    {
        if (path.StartsWith("Punch/prefabs/punch_"))
        {
            int count = int.Parse(path.Substring("Punch/prefabs/punch_".Length));
            int w = (int)Math.Ceiling(Math.Sqrt(count * 1.25));
            return Punch(w, count / w);
        }
        if (type == typeof(Material) || path.StartsWith("Materials/")) return new Material(Shader.Find(path));
        if (type == typeof(AudioClip)) return new AudioClip { length = 1, name = path.Substring(path.LastIndexOf('/') + 1) };
        return null;
    }

    static GameObject Obj(string name, Transform parent = null, int layer = 0, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.layer = layer;
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = EngineHost.CreatePrefab(name);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        return c;
    }

    static Renderer Rendered(GameObject go)
    {
        var r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Diffuse"));
        return r;
    }

    /// <summary>A punch of w x h unit pieces in the XZ plane, neighbours linked, the outer ring marked as border.</summary>
    public static GameObject Punch(int w, int h)
    {
        var root = new GameObject("punch_" + w * h);
        var punch = root.AddComponent<PuzzlePunch>();
        var mesh = new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0.1f) } };
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                GameObject p = Obj("p", root.transform, PhysicsUtil.LayerPiece, typeof(MeshFilter), typeof(Rigidbody));
                p.transform.localPosition = new Vector3(x, 0, y);
                p.transform.localRotation = Quaternion.Euler(-90, 0, 0);
                p.GetComponent<MeshFilter>().sharedMesh = mesh;
                Rendered(p);
                var box = p.AddComponent<BoxCollider>();
                box.center = new Vector3(0, 0, 0.05f);
                box.size = new Vector3(1, 1, 0.1f);
            }
        punch.FillNodes();
        var nodes = punch.Nodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            int x = i % w, y = i / w;
            nodes[i].IsBorder = x == 0 || y == 0 || x == w - 1 || y == h - 1;
            if (x > 0) { nodes[i].CreateLink(nodes[i - 1]); nodes[i - 1].CreateLink(nodes[i]); }
            if (y > 0) { nodes[i].CreateLink(nodes[i - w]); nodes[i - w].CreateLink(nodes[i]); }
            nodes[i].gameObject.AddComponent<PuzzlePiece>();
        }
        GameObject boxPrefab = Prefab("box");
        Rendered(boxPrefab);
        Set(punch, "m_box", boxPrefab);
        Set(punch, "m_spawnSpacing", 80f);
        // Kept outside the scene like a prefab: a copy under a prefab holder, the built one removed.
        var copy = (GameObject)Object.Instantiate(root, Prefab("punch holder").transform);
        copy.name = root.name;
        Object.DestroyImmediate(root);
        return copy;
    }

    static void Build()
    {
        int gui = PhysicsUtil.LayerGUI;
        var data = Add<DataComponent>(Obj("Data"), ("m_dataPath", "Data/puzzle_data"));
        Add<InternationalizationManager>(Obj("I18n"), ("i18n", Resources.Load<TextAsset>("i18n")));

        GameObject tableCam = Obj("TableCamera", null, 0, typeof(Camera));
        tableCam.transform.position = new Vector3(0, 10, 0);
        Add<TableCamera>(tableCam, ("m_zoomMax", 19f), ("m_tableLimit", new Vector2(20, 20)), ("m_boundsZoom", new AnimationCurve()));
        Add<RegisterServiceComponent>(tableCam, ("m_ident", "TabelCamera"));

        // GUI in pixels: the orthographic UI camera maps the screen onto (-960..960, -540..540).
        GameObject uiCam = Obj("UICamera", null, 0, typeof(Camera));
        uiCam.transform.position = new Vector3(0, 0, -100);
        var cam = uiCam.GetComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = Screen.y / 2;
        cam.depth = 1;
        Add<UICamera>(uiCam, ("eventReceiverMask", PhysicsUtil.MaskGUI));
        Add<RegisterServiceComponent>(uiCam, ("m_ident", "UICamera"));

        GameObject dragProto = Prefab("DragSystem", typeof(DragJoint), typeof(PuzzleDragSystem));
        Set(dragProto.GetComponent<PuzzleDragSystem>(), "m_joint", dragProto.GetComponent<DragJoint>());
        Obj("Joint", dragProto.transform, 0, typeof(Rigidbody), typeof(FixedJoint));
        GameObject catcher = Obj("TouchControler", null, gui, typeof(BoxCollider));
        catcher.transform.position = new Vector3(0, 0, 10);
        catcher.GetComponent<BoxCollider>().size = new Vector3(Screen.x, Screen.y, 1);
        Add<PuzzleTouchControler>(catcher, ("m_dragProto", dragProto));

        GameObject containerProto = Prefab("Container", typeof(BoxCollider), typeof(FixedJoint), typeof(ElementDropBarContainer));
        containerProto.layer = gui;
        containerProto.GetComponent<BoxCollider>().size = new Vector3(120, 120, 1);
        Set(containerProto.GetComponent<ElementDropBarContainer>(), "m_joint", containerProto.GetComponent<FixedJoint>());
        GameObject bar = Obj("DropBar", null, gui, typeof(BoxCollider));
        bar.transform.position = new Vector3(-Screen.x / 2, -Screen.y / 2 + 60, 0);
        bar.GetComponent<BoxCollider>().size = new Vector3(0, 120, 1);
        bar.GetComponent<BoxCollider>().center = new Vector3(0, 0, 1);
        GameObject lead = Obj("Lead", bar.transform, gui, typeof(FixedJoint), typeof(BoxCollider));
        lead.GetComponent<BoxCollider>().size = new Vector3(120, 120, 1);
        Add<ElementDropBar>(bar, ("m_containerBlueprint", containerProto), ("m_lead", Add<ElementDropBarContainer>(lead, ("m_joint", lead.GetComponent<FixedJoint>()))));

        GameObject table = Obj("Table", null, PhysicsUtil.LayerTable, typeof(BoxCollider), typeof(PuzzleTable));
        table.GetComponent<BoxCollider>().center = new Vector3(0, -0.05f, 0);
        table.GetComponent<BoxCollider>().size = new Vector3(100, 0.1f, 100);
        Rendered(table);

        GameObject points = Obj("PointGenerator", null, 0, typeof(StaticPointSource));
        Set(points.GetComponent<StaticPointSource>(), "m_pointFilePath", "Data/spawn_points");
        var pointGen = Add<PatterPointGenerator>(points, ("m_source", points.GetComponent<StaticPointSource>()), ("m_spawnPatternFile", "Data/spawn_pattern"), ("m_globalPattern", true));

        GameObject card = Obj("ReferenceCard");
        GameObject guiCard = Obj("GuiCard", card.transform, gui);
        GameObject tableCard = Obj("TableCard", card.transform, PhysicsUtil.LayerTable, typeof(BoxCollider));
        tableCard.GetComponent<BoxCollider>().isTrigger = true;
        Rendered(guiCard);
        Rendered(tableCard);
        Add<PuzzleSnapToPunch>(tableCard, ("m_checkPos", tableCard.transform), ("m_checkRot", Obj("Rot", tableCard.transform).transform));
        Get<Transform>(tableCard.GetComponent<PuzzleSnapToPunch>(), "m_checkRot").localRotation = Quaternion.Euler(-90, 0, 0);
        Add<ReferenceCard>(card, ("m_guiCard", guiCard.GetComponent<Renderer>()), ("m_snapToPunch", tableCard.GetComponent<PuzzleSnapToPunch>()));

        GameObject controller = Obj("PuzzleController");
        GameObject junk = Prefab("Junk", typeof(Rigidbody), typeof(PuzzleJunk));
        Add<PuzzleGenerator>(controller, ("m_protoJunk", junk), ("m_pointGen", pointGen));
        Add<PuzzleController>(controller, ("m_data", data), ("m_defaultMaterialPath", "Materials/puzzle_piece"), ("m_endAnimationLenght", 1f),
            ("m_lastPieceEffects", Enumerable.Range(0, 9).Select(i => Prefab("effect")).ToArray()),
            ("m_solvedEffect", Enumerable.Range(0, 9).Select(i => Prefab("effect")).ToArray()));

        GameObject menuGame = Obj("MenuGame", null, gui);
        Add<Menu>(menuGame);
        GameObject options = Obj("Options", menuGame.transform, gui);
        GameObject item = Prefab("Background", typeof(BoxCollider), typeof(DisplayTableData));
        Set(item.GetComponent<DisplayTableData>(), "m_preview", Obj("Preview", item.transform, gui, typeof(UISprite)).GetComponent<UISprite>());
        GameObject select = Obj("BackgroundSelect", options.transform, gui, typeof(UIPanel), typeof(UIDraggablePanel));
        var slider = Add<UISlider>(Obj("Alpha", options.transform, gui, typeof(BoxCollider)), ("eventReceiver", options), ("functionName", "OnReferenceCardAlphaChange"));
        var popUp = Add<PopUpOptions>(options, ("m_data", data), ("m_backgroundItem", item), ("m_panBackgroundSelect", select.GetComponent<UIPanel>()),
            ("m_backgroundPanel", select.GetComponent<UIDraggablePanel>()), ("m_slideAlpha", slider));
        Add<MenuGame>(menuGame, ("m_data", data), ("m_options", popUp));
        options.SetActive(false);
        Add<MenuGeneratePuzzle>(Obj("MenuGeneratePuzzle", null, gui, typeof(Menu)), ("m_data", data), ("m_generator", controller.GetComponent<PuzzleGenerator>()));
        GameObject score = Obj("MenuScore", null, gui, typeof(Menu), typeof(Animation));
        Add<MenuScore>(score);
        Obj("MessageBox", null, gui, typeof(UIMessageBox));
        Obj("TutorialDisplay", null, gui, typeof(GenericTutorialDisplay));
        Obj("Child", Obj("LoadingView").transform).SetActive(false);
        foreach (string panel in new[] { "PuzzleTools", "Options" })
            Obj(panel, menuGame.transform, gui, typeof(TutorialHidePanel));
    }

    /// <summary>Where a world point on the table shows on the screen.</summary>
    public static Vector2 OnScreen(Vector3 world) => Services.TableCamera.GetComponent<Camera>().WorldToScreenPoint(world);

    /// <summary>Fingers down, moved or lifted for one frame.</summary>
    public static void Touch(params (int finger, Vector2 pos, TouchPhase phase)[] touches)
    {
        EngineHost.SetTouches(touches.Select(t => new Touch { fingerId = t.finger, position = t.pos, phase = t.phase }).ToArray());
        EngineHost.RunFrame();
    }

    /// <summary>A finger put down at from, moved to to over some frames, and lifted.</summary>
    public static void Swipe(Vector2 from, Vector2 to, int steps = 10, bool lift = true)
    {
        Touch((0, from, TouchPhase.Began));
        for (int i = 1; i <= steps; i++) Touch((0, Vector2.Lerp(from, to, i / (float)steps), TouchPhase.Moved));
        if (lift) Lift();
    }

    public static void Lift()
    {
        EngineHost.SetTouches();
        EngineHost.RunFrames(2);
    }

    /// <summary>A screen point over the table with no piece near it.</summary>
    public static Vector2 EmptySpot()
    {
        Camera cam = Services.TableCamera.GetComponent<Camera>();
        for (float x = 100; ; x += 50)
        {
            Ray ray = cam.ScreenPointToRay(new Vector3(x, Screen.y / 2));
            Vector3 onTable = ray.GetPoint(-ray.origin.y / ray.direction.y);
            if (Pieces.All(p => (p.Trans.position - onTable).magnitude > 2)) return new Vector2(x, Screen.y / 2);
        }
    }

    public static PuzzlePiece[] Pieces => Object.FindObjectsOfType<PuzzlePiece>().OrderBy(p => p.Id).ToArray();

    /// <summary>Lays b beside a as in the punch, at a's turn, the way two fitting pieces meet on the table.</summary>
    public static void PlaceBeside(PuzzlePiece a, PuzzlePiece b)
    {
        Vector3 d = b.Node.PunchPos - a.Node.PunchPos;
        Transform tb = b.RootTransfrom;
        tb.rotation = a.Trans.rotation;
        tb.position += a.Trans.TransformPoint(new Vector3(d.x, -d.z, d.y)) - b.Trans.position;
    }

    /// <summary>Does the physics engine's part: the body of piece a (its junk's, once fused) collides with piece b.</summary>
    public static void Collide(PuzzlePiece a, PuzzlePiece b)
    {
        a.RootTransfrom.SendMessage("OnCollisionEnter", new Collision { collider = b.GetComponent<Collider>() });
    }

    /// <summary>Fuses the pieces one by one, each beside a neighbour fused before it.</summary>
    public static void FuseInOrder(PuzzlePiece[] pieces, int width)
    {
        for (int i = 1; i < pieces.Length; i++)
        {
            PuzzlePiece neighbour = pieces[i % width == 0 ? i - width : i - 1];
            PlaceBeside(neighbour, pieces[i]);
            Collide(neighbour, pieces[i]);
        }
    }
}
