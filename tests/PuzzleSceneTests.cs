/*
 * Plays puzzles in the puzzle scene with simulated touches, frames and time, and checks what the
 * scene does. This covers piece generation and spawn points, dragging and turning, fusing pieces
 * into junks, snapping onto the reference card, the drop bar, the helper tools, saving and
 * resuming, menus, options, messages, the tutorial and sounds. Scene start and input go through
 * PuzzleScene's static helpers, imported with using static. Each test instance listens to the
 * engine log, and Dispose fails the test if any error or exception was logged. The shared Engine
 * collection keeps these tests from running in parallel with the manager tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CydeRio;
using Prime31;
using SolbeVan.Fenvitia.GameNetwork;
using UnityEngine;
using Xunit;
using static PuzzleScene;
using Object = UnityEngine.Object;

[Collection("Engine")]
public class PuzzleSceneTests : IDisposable
{
    /// <summary>
    /// Error and exception log entries from this test, each with its stack trace. Dispose reports
    /// them all at once.
    /// </summary>
    readonly List<string> m_errors = new List<string>();

    public PuzzleSceneTests()
    {
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string message, string stack, LogType type)
    {
        // Warnings and ordinary log messages are ignored.
        if (type == LogType.Exception || type == LogType.Error) m_errors.Add(message + "\n" + stack);
    }

    public void Dispose()
    {
        // Unsubscribing first stops this instance's list from collecting log entries from later
        // tests. The device is reset before the assert, so a failing test still leaves a fresh
        // device behind.
        Application.logMessageReceived -= OnLog;
        NewDevice();
        Assert.True(m_errors.Count == 0, string.Join("\n", m_errors));
    }

    [Fact]
    public void StartScattersThePunchPiecesWithTheMotif()
    {
        // The default start is the 20-piece punch. Twenty distinct positions mean no two pieces
        // share a spawn point. No parent means no piece starts in a junk, and a time scale of 1
        // means the game is not paused.
        PuzzleController controller = Start();
        PuzzlePiece[] pieces = Pieces;

        Assert.Equal(20, controller.TotalPieceCount);
        Assert.Equal(20, pieces.Select(p => p.transform.position).Distinct().Count());
        Assert.All(pieces, p => Assert.Null(p.transform.parent));
        Assert.All(pieces, p => Assert.Same(GameConfig.TargetMotive, p.GetComponent<Renderer>().sharedMaterial.mainTexture));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("MenuGame", MenuManager.Instance.ActiveMenu);
        Assert.True(Services.TableCamera.GetComponent<Camera>().enabled);

        // Every piece count the data offers starts, its pieces shuffled onto distinct spawn points.
        foreach ((string punch, int count) in new[] { ("40", 42), ("60", 60), ("100", 104), ("150", 150), ("200", 204), ("300", 300), ("400", 408) })
        {
            Start(punch);
            EngineHost.RunFrames(10);
            Assert.Equal(count, Services.PuzzleController.TotalPieceCount);
            Assert.Equal(count, Pieces.Select(p => p.transform.position).Distinct().Count());
        }

        // A piece made without a rigidbody gets one at Bind, and it can be locked.
        PuzzlePiece bare = new GameObject("bare", typeof(PuzzlePiece)).GetComponent<PuzzlePiece>();
        // Bind gives the bare piece a rigidbody, and locking its position makes that body
        // kinematic.
        bare.Bind();
        bare.PosLocked = true;
        Assert.True(bare.RootRigidbody.isKinematic);
    }

    [Fact]
    public void SpawnPointsEndWhereTheirRingsAndCellsEnd()
    {
        Start();
        PatterPointGenerator rings = Services.PointGenerator;
        // Each ring is stored as a 2-D array whose first dimension is its point count, so the sum
        // is every point the rings hold. The private field is read by name.
        int held = Get<int[][,]>(rings, "m_preCalcBulk").Sum(ring => ring.GetLength(0));

        // Asked for more points than they hold, the rings and the source's 61 cells give what they have.
        Assert.Equal(held, rings.GetPoints(5000).Length);
        Assert.Equal(61, rings.GetComponent<StaticPointSource>().GetPoints(5000).Length);
        // The points of each ring in random order, the last ring ending the enumeration.
        Scenes.Set(rings, "m_sortPointsRandom", true);
        for (int i = 0; i < 20; i++)
        {
            var points = new List<Vector2>();
            for (IEnumerator<Vector2> all = rings.GetPointEnumerator(); all.MoveNext();) points.Add(all.Current);
            Assert.Equal(points.Count, points.Distinct().Count());
        }

        // The tree of generated points keeps equal points in one leaf.
        var tree = new QuadTree(new Bounds(Vector3.zero, Vector3.one));
        // Five identical points are all counted inside the tree's bounds.
        tree.Clear();
        for (int i = 0; i < 5; i++) tree.AddPoint(new Vector2(0.1f, 0.2f));
        Assert.Equal(5, tree.GetPointCount(tree.Bounds));
    }

    [Fact]
    public void APunchTakesNewMeshesByTheirNames()
    {
        // Two pieces under the punch and two models under "meshes", model i at x = 2i. The meshes
        // are separate objects that share names, so the assert shows each piece took its model's
        // actual mesh and position by name: piece1 moves to (2, 0, 0).
        var punch = new GameObject("punch", typeof(PuzzlePunch)).GetComponent<PuzzlePunch>();
        var meshes = new GameObject("meshes");
        for (int i = 0; i < 2; i++)
        {
            Transform piece = new GameObject("p", typeof(MeshFilter)).transform, model = new GameObject("m", typeof(MeshFilter)).transform;
            piece.parent = punch.transform;
            model.parent = meshes.transform;
            model.localPosition = new Vector3(2 * i, 0, 0);
            piece.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "piece" + i };
            model.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "piece" + i };
        }
        punch.FillNodes();
        punch.UpdateLinksAndMesh(meshes);
        for (int i = 0; i < 2; i++)
        {
            Transform piece = punch.transform.GetChild(i), model = meshes.transform.GetChild(i);
            Assert.Equal((model.GetComponent<MeshFilter>().sharedMesh, model.localPosition), (piece.GetComponent<MeshFilter>().sharedMesh, piece.localPosition));
        }
    }

    [Fact]
    public void InGermanThePiecesLieAndFuseAsInEnglish()
    {
        Start();
        // The German culture writes decimals with a comma. Starting again must give the same
        // screen positions as the English start, and two pieces must still fuse. The finally block
        // restores the culture even when an assert fails.
        Vector2[] english = Pieces.Select(p => OnScreen(p.Trans.position)).ToArray();
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Start();
            Assert.Equal(english, Pieces.Select(p => OnScreen(p.Trans.position)));
            FuseInOrder(Pieces.Take(2).ToArray(), 5);
            Assert.Same(Pieces[0].Junk, Pieces[1].Junk);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TouchesTurnDragAndDropAPiece()
    {
        Start();
        PuzzlePiece piece = Pieces[0];
        // The drag system is read from the private field m_dragControler and cast to the concrete
        // class for its transform and DragJoint.
        var drag = (PuzzleDragSystem)Get<IPuzzleDragSystem>(Services.PuzzleTouchControler, "m_dragControler");
        float before = piece.Angle;

        // A tap turns the piece a quarter.
        Touch((0, OnScreen(piece.Trans.position), TouchPhase.Began));
        Lift();
        // A touch that begins and lifts is a tap. The piece's angle must end within 1 degree of a
        // quarter turn from its aligned starting angle.
        Assert.Equal(90f, Mathf.Abs(Mathf.DeltaAngle(PuzzleDragSystem.AlignAngle(before), piece.Angle)), 1);

        // A drag holds it under the finger, lifted above the table; a second finger's tap turns it.
        Vector2 to = EmptySpot();
        // The finger stays down (lift: false), so the piece is still held when the checks run.
        // Both the drag point and the piece must be within 5 pixels of the target, with the piece
        // raised above y = 0.
        Swipe(OnScreen(piece.Trans.position), to, lift: false);
        EngineHost.RunFrames(2);
        Assert.Same(piece.gameObject, drag.GetComponent<DragJoint>().TargetObject);
        Assert.Equal(PhysicsUtil.LayerPieceDrag, piece.Layer);
        Assert.True((OnScreen(drag.transform.position) - to).magnitude < 5, OnScreen(drag.transform.position) + " " + to);
        Assert.True((OnScreen(piece.Trans.position) - to).magnitude < 5, OnScreen(piece.Trans.position) + " " + to);
        Assert.True(piece.Trans.position.y > 0);
        float yaw = drag.transform.eulerAngles.y;
        // A second finger tapping 200 pixels to the right, while the first stays still, turns the
        // drag by 90 degrees.
        Touch((0, to, TouchPhase.Stationary), (1, to + new Vector2(200, 0), TouchPhase.Began));
        Touch((0, to, TouchPhase.Stationary), (1, to + new Vector2(200, 0), TouchPhase.Ended));
        Assert.Equal(90f, Mathf.Abs(Mathf.DeltaAngle(yaw, drag.transform.eulerAngles.y)), 1);

        Lift();
        // Releasing restores the piece layer and clears the joint. Half a second later the piece
        // rests at y = 0 within 5 pixels of the drop point.
        Assert.Equal(PhysicsUtil.LayerPiece, piece.Layer);
        Assert.Null(drag.GetComponent<DragJoint>().TargetObject);
        // Let go, it lies on the table where it was dropped.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0f, piece.Trans.position.y, 3);
        Assert.True((OnScreen(piece.Trans.position) - to).magnitude < 5, OnScreen(piece.Trans.position) + " " + to);
    }

    [Fact]
    public void APieceDroppedBesideItsFittingNeighbourFuses()
    {
        PuzzleController controller = Start();
        PuzzlePiece[] p = Pieces;
        // FuseTrack is static and keeps counting across tests, so the test compares against the
        // value read here.
        long fused = PuzzleController.FuseTrack.Value;
        FuseInOrder(new[] { p[0] }, 5);

        // Piece 2 where piece 1 belongs does not fit; piece 5 below piece 0 does (and touches piece 2 at a corner).
        Upright(p[2]);
        // Beside(a, b) is where b belongs next to a. Piece 2 is dropped in piece 1's place and
        // fuses with nothing. Piece 5, dropped in its own place, forms a junk with piece 0.
        DragTo(p[2], Beside(p[0], p[1]));
        Assert.Null(p[0].Junk);
        Assert.Null(p[2].Junk);
        Upright(p[5]);
        DragTo(p[5], Beside(p[0], p[5]));
        Assert.NotNull(p[0].Junk);
        Assert.Same(p[0].Junk, p[5].Junk);
        Assert.Null(p[2].Junk);
        Assert.Equal(fused + 1, PuzzleController.FuseTrack.Value);
        Assert.Contains("piece_join", Playing());
        // After one fuse, 19 separate parts remain: 18 loose pieces and the junk. The asserted
        // progress is 1 − 19/21, about 0.095.
        Assert.Equal(1 - 19f / 21, controller.Progress, 3);

        // A loose piece touched by a falling junk it fits joins it, and the junk stops.
        PuzzleJunk junk = p[0].Junk;
        Upright(p[1]);
        p[1].Trans.rotation = p[0].Trans.rotation;
        p[1].Trans.position = Beside(p[0], p[1]);
        junk.Rigidbody.velocity = new Vector3(0, -1, 0);
        // The collision is delivered directly, with p[0]'s collider as the other party, while the
        // junk falls at 1 unit/s. The loose piece joins the junk, and the junk's velocity drops to
        // zero.
        p[1].SendMessage("OnCollisionEnter", new Collision { collider = p[0].GetComponent<Collider>() });
        Assert.Same(junk, p[1].Junk);
        Assert.Equal(Vector3.zero, junk.Rigidbody.velocity);
    }

    [Fact]
    public void TwoJunksFuseIntoOneThatSpansThemBoth()
    {
        Start();
        PuzzlePiece[] p = Pieces;
        TwoJunksApart(p);
        Assert.True((p[0].Junk.WorldCenter - p[2].Junk.WorldCenter).magnitude > 2);

        // Dropping p[2] in its place next to p[1] fuses the two junks into one. Its world centre
        // is the mean of the four pieces' box-collider centres, within 0.01.
        DragTo(p[2], Beside(p[1], p[2]));
        PuzzleJunk junk = p[0].Junk;
        Assert.All(p.Take(4), x => Assert.Same(junk, x.Junk));
        Vector3 middle = p.Take(4).Aggregate(Vector3.zero, (sum, x) => sum + x.Trans.TransformPoint(x.GetComponent<BoxCollider>().center)) / 4;
        Assert.True((junk.WorldCenter - middle).magnitude < 0.01f, junk.WorldCenter + " " + middle);
    }

    [Fact]
    public void APieceDroppedOnItsPlaceOnTheCardSnapsAndLocks()
    {
        Start();
        PuzzleToolsView tools = Services.MenuGame.PuzzleToolsView;
        tools.SendMessage("ToggleReferenceCard");
        tools.SendMessage("ToggleSnap");
        Assert.True(Services.ReferenceCard.SnapModeEnabled);

        // A piece turned by the align tool to the solved turn (180, as the card lies), dropped on its place on the card.
        tools.SendMessage("AlignPieces");
        PuzzlePiece piece = Pieces[7];
        Transform card = Services.ReferenceCard.SnapToPunch.transform;
        // The drop target is 0.05 off the exact place in x. After half a second the piece sits
        // exactly on its place, locked and kinematic, at the card's turn of 180 degrees.
        Swipe(OnScreen(piece.Trans.position), OnScreen(card.TransformPoint(piece.Node.PunchPos + new Vector3(0.05f, 0, 0))));
        EngineHost.RunSeconds(0.5f);

        Assert.True(piece.PosLocked);
        Assert.True(piece.RootRigidbody.isKinematic);
        Assert.Equal(card.TransformPoint(piece.Node.PunchPos), piece.Trans.position);
        Assert.Equal(180, Mathf.RoundToInt(piece.Angle));
        var used = GameConfig.Interactions;
        // One use each of previewing on the table, snapping, and a snap that actually placed a
        // piece.
        Assert.Equal((1, 1, 1), (used.ToolPlacePreviewOnTable, used.ToolSnapToPreview, used.ToolSnapToPreviewUsed));

        // With the card and snap on, JoinEdge locks the border in its places, at the same turn.
        tools.SendMessage("JoinEdge");
        Assert.All(Pieces.Where(p => p.IsBorder), p => Assert.Equal((true, 180), (p.PosLocked, Mathf.RoundToInt(p.Angle))));
        Assert.All(Pieces.Where(p => p.IsBorder), p => Assert.True((card.TransformPoint(p.Node.PunchPos) - p.Trans.position).magnitude < 0.01f));
    }

    [Fact]
    public void EveryPieceSnappedOnTheCardFinishesThePuzzle()
    {
        Start();
        PuzzleToolsView tools = Services.MenuGame.PuzzleToolsView;
        tools.SendMessage("ToggleReferenceCard");
        tools.SendMessage("ToggleSnap");
        tools.SendMessage("AlignPieces");
        Transform card = Services.ReferenceCard.SnapToPunch.transform;
        // Every piece is swiped to its own place on the card. Three seconds later the score menu
        // is showing and no pieces are left.
        foreach (PuzzlePiece piece in Pieces) Swipe(OnScreen(piece.Trans.position), OnScreen(card.TransformPoint(piece.Node.PunchPos)), 3);
        EngineHost.RunSeconds(3);

        Assert.Equal("MenuScore", MenuManager.Instance.ActiveMenu);
        Assert.Empty(Pieces);
    }

    [Fact]
    public void FingersOnTheTablePanAndZoomTheCamera()
    {
        Start();
        TableCamera cam = Services.TableCamera;
        Vector2 spot = EmptySpot();

        // Dragging the table 200 pixels to the right moves the camera below x = −1, opposite to
        // the finger.
        Swipe(spot, spot + new Vector2(200, 0), lift: false);
        Assert.True(cam.transform.position.x < -1, cam.transform.position.ToString());
        Lift();
        // Once the pan's swing has settled, the camera stays there.
        EngineHost.RunSeconds(1);
        Vector3 panned = cam.transform.position;
        EngineHost.RunSeconds(2);
        // The position sampled one second after release must not move by 0.01 or more in the next
        // two seconds.
        Assert.True((cam.transform.position - panned).magnitude < 0.01f, cam.transform.position + " " + panned);

        float zoom = cam.CurrentZoom;
        Touch((0, spot, TouchPhase.Began));
        // The second finger starts 100 pixels from the first and moves out 20 pixels per step to
        // 200. Spreading the fingers lowers CurrentZoom.
        Touch((0, spot, TouchPhase.Stationary), (1, spot + new Vector2(100, 0), TouchPhase.Began));
        for (int i = 1; i <= 5; i++) Touch((0, spot, TouchPhase.Stationary), (1, spot + new Vector2(100 + 20 * i, 0), TouchPhase.Moved));
        Assert.True(cam.CurrentZoom < zoom);
        Lift();
    }

    [Fact]
    public void TheDropBarTakesGroupsGivesBackAndScrolls()
    {
        Start();
        PuzzlePiece[] p = Pieces;
        ElementDropBar bar = Services.DropBar;

        // Screen point (30, 60) drops onto bar slot 0. Piece 1 dropped at (60, 60) joins that
        // slot, making it a piece group. The counters record one piece drop and one group drop.
        Swipe(OnScreen(p[0].Trans.position), new Vector2(30, 60));
        Assert.Equal(0, bar.GetDropBarIndex(p[0]));
        Assert.Equal(PhysicsUtil.LayerGUIIgnoreCol, p[0].Layer);
        Swipe(OnScreen(p[1].Trans.position), new Vector2(60, 60));
        Assert.Equal(DraggableType.PieceGroup, bar.GetContainer(0).Dragabale.Type);
        Assert.Equal((2, 1, 1), (bar.PieceCount, GameConfig.Interactions.DropBarPiece, GameConfig.Interactions.DropBarPieceGroup));

        // Dragging from the slot to an empty spot takes the whole group back. Both pieces return
        // to the piece layer with no parent.
        Swipe(new Vector2(60, 60), EmptySpot());
        Assert.Equal(0, bar.PieceCount);
        Assert.All(new[] { p[0], p[1] }, piece => Assert.Equal((PhysicsUtil.LayerPiece, (Transform)null), (piece.Layer, piece.RootTransfrom.parent)));

        foreach (PuzzlePiece piece in p.Skip(2)) bar.AddPiece(piece, -1);
        bar.Reposition();
        EngineHost.RunFrames(5);
        float x = bar.transform.position.x;
        Transform held = ((PuzzlePiece)bar.GetContainer(0).Dragabale).Trans, container = bar.GetContainer(0).transform;
        Vector3 offset = held.position - container.position;
        // The finger stays down, so the bar is still scrolling when its x is checked against a
        // move of more than 100 units.
        Swipe(new Vector2(60, 60), new Vector2(60 - 300, 60), lift: false);
        Assert.True(bar.transform.position.x < x - 100);
        // The pieces in the bar follow their containers.
        EngineHost.RunFrames(2);
        // The piece's x offset from its container, measured before the scroll, must hold within
        // 0.1 afterwards.
        Assert.True(Mathf.Abs(container.position.x + offset.x - held.position.x) < 0.1f);
        Lift();
    }

    [Fact]
    public void TheDropBarKeepsItsSlotsFilledAndHeld()
    {
        Start();
        ElementDropBar bar = Services.DropBar;
        PuzzlePiece inner = Pieces.First(p => !p.IsBorder), border = Pieces.First(p => p.IsBorder);

        // A piece taken out of a group in the bar leaves the rest held on the slot.
        Swipe(OnScreen(inner.Trans.position), new Vector2(30, 60));
        Swipe(OnScreen(border.Trans.position), new Vector2(60, 60));
        ElementDropBarContainer slot = bar.GetContainer(0);
        Services.PuzzleController.UnlockPiece(border);
        Assert.Same(slot.Dragabale.RootRigidbody, slot.GetComponent<Joint>().connectedBody);
        Vector2 onBar = UICamera.mainCamera.WorldToScreenPoint(inner.Trans.position), onSlot = UICamera.mainCamera.WorldToScreenPoint(slot.transform.position);
        Assert.True((onBar - onSlot).magnitude < 60, onBar + " " + onSlot);

        // A piece let go over the empty bar itself takes a slot; empty slots side by side all go.
        Services.PuzzleController.UnlockPiece(inner);
        var drag = Get<IPuzzleDragSystem>(Services.PuzzleTouchControler, "m_dragControler");
        // The hover's touch is over the bar object itself rather than a slot, and the drop passes
        // no container. The border piece still lands in slot 0.
        bar.Hover(new[] { new UICamera.MouseOrTouch { hoveredObject = bar.gameObject, pos = new Vector2(30, 60) } }, border, drag, false);
        bar.DropPiece(border, null, false);
        Assert.Equal(0, bar.GetDropBarIndex(border));
        // Adding at index 3 leaves empty slots between. Cleanup removes them, so the inner piece
        // ends at index 1.
        bar.AddPiece(inner, 3);
        bar.Cleanup();
        Assert.Equal(1, bar.GetDropBarIndex(inner));
    }

    [Fact]
    public void AJunkTakenBackFromTheBarKeepsItsModelsScale()
    {
        Start();
        PuzzlePiece[] p = Pieces;
        FuseInOrder(new[] { p[0], p[1] }, 5);
        // A child model scaled to 0.5 under p[0]. After the junk goes into the bar and back out,
        // the junk, the piece and the model each have their original scale.
        Transform model = new GameObject("model", typeof(MeshFilter)).transform;
        model.parent = p[0].Trans;
        model.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        Swipe(OnScreen(p[0].Trans.position), new Vector2(30, 60));
        Swipe(new Vector2(30, 60), EmptySpot());
        Assert.Equal(Vector3.one, p[0].Junk.transform.localScale);
        Assert.Equal(Services.PuzzleGenerator.PiceLocalScale, p[0].Trans.localScale);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), model.localScale);
    }

    [Fact]
    public void TheToolsViewRunsEachHelperTool()
    {
        PuzzleController controller = Start();
        PuzzleToolsView tools = Services.MenuGame.PuzzleToolsView;
        tools.SendMessage("Toggle");
        Assert.True(tools.IsVisible());

        // AlignPieces brings every piece within about 7 degrees of Euler(270, 180, 0). JoinRandom
        // then leaves exactly one junk after a frame.
        tools.SendMessage("AlignPieces");
        Assert.All(Pieces, p => Assert.True(Quaternion.Angle(Quaternion.Euler(270, 180, 0), p.Trans.rotation) <= 7.01f));
        tools.SendMessage("JoinRandom");
        EngineHost.RunFrame();
        Assert.Single(Object.FindObjectsOfType<PuzzleJunk>());
        PuzzlePiece[] inner = Pieces.Where(p => !p.IsBorder && !p.HasJunk).ToArray();
        tools.SendMessage("FilterEdge");
        // FilterEdge sends all loose inner pieces into slot 0. JoinEdge fuses the whole border
        // into one junk, which lands in slot 1.
        Assert.All(inner, p => Assert.Equal(0, Services.DropBar.GetDropBarIndex(p)));
        tools.SendMessage("JoinEdge");
        PuzzlePiece[] border = Pieces.Where(p => p.IsBorder).ToArray();
        Assert.All(border, p => Assert.Same(border[0].Junk, p.Junk));
        Assert.Equal(1, Services.DropBar.GetDropBarIndex(border[0]));

        var used = GameConfig.Interactions;
        Assert.Equal((1, 1, 1), (used.ToolSolvePiecesRotation, used.ToolMoveInnerPiecesToDropBar, used.ToolSolveBorderPieces));
        // Four helps were used: AlignPieces, JoinRandom, FilterEdge and JoinEdge. Toggle only
        // shows the view and does not count.
        Assert.Equal((4, 1), (controller.SaveSession().HelpsUsed, controller.HelpJoinEdgeUsed));
    }

    [Fact]
    public void ARandomJoinJoinsOnceAndAJunkLeavesAGroupOfTheBarWhole()
    {
        Start();
        PuzzlePiece[] p = Pieces;
        TwoJunksApart(p);
        // The pieces beside the two junks wait in a group of the drop bar: the help joins two loose pieces.
        foreach (int i in new[] { 4, 5, 6, 7, 8 }) Services.DropBar.AddPiece(p[i], 0);
        // Counts loose pieces plus junks. Joining two loose pieces removes two loose pieces and
        // adds one junk, so the count falls by exactly 1.
        Func<int> free = () => Pieces.Count(x => !x.HasJunk) + Object.FindObjectsOfType<PuzzleJunk>().Length;
        int before = free();
        Services.MenuGame.PuzzleToolsView.SendMessage("JoinRandom");
        EngineHost.RunFrame();
        Assert.Equal(before - 1, free());

        // A junk put into the group, taken out, leaves it whole.
        Services.DropBar.AddPiece(p[0], 0);
        // Taken out of the bar, p[0] stays a child of its junk, and the junk itself ends with no
        // parent.
        Services.PuzzleController.UnlockPiece(p[0]);
        Assert.Equal((p[0].Junk.transform, (Transform)null), (p[0].Trans.parent, p[0].Junk.transform.parent));
    }

    [Fact]
    public void TheLastFuseFinishesWithScoreAndStars()
    {
        PuzzleController controller = Start();
        // The Completed counter for the 20-piece punch is read before the finish. The two seconds
        // of play put time on the timer.
        Track completed = MetricService.Instance.Tracker.GetTrack("Punsh20", "Completed");
        long before = completed.Value;
        EngineHost.RunSeconds(2);

        FuseInOrder(Pieces, 5);
        // The timer stops at the last fuse. Three seconds later the score menu shows, the counter
        // has risen by one, the motif has 3 stars, and no pieces remain.
        Assert.False(controller.Timer.Running);
        EngineHost.RunSeconds(3);

        Assert.Equal("MenuScore", MenuManager.Instance.ActiveMenu);
        Assert.False(Services.MenuGame.gameObject.activeSelf);
        Assert.Equal(before + 1, completed.Value);
        Assert.Equal(3, PuzzleRatingManager.Instance.GetPunchRatingForPuzzleAndPunch(GameConfig.TargetMotiveId, 20).stars);
        Assert.Empty(Pieces);
        // The finish turns the box's body about the vertical through a point, as a transform turns.
        Transform turned = new GameObject("turned").transform;
        Rigidbody box = new GameObject("box", typeof(Rigidbody)).GetComponent<Rigidbody>();
        turned.rotation = box.rotation = Quaternion.Euler(270, 0, 0);
        turned.RotateAround(Vector3.right, Vector3.up, 90);
        // Both turn 90 degrees about the vertical through (1, 0, 0). The body must match the
        // transform in rotation and position within tight tolerances.
        box.RotateAround(Vector3.right, Vector3.up, 90);
        Assert.True(Quaternion.Angle(turned.rotation, box.rotation) < 0.01f && (turned.position - box.position).magnitude < 1e-4f);

        // The score hides, and home leaves from the score screen without asking.
        Assert.True(Program.Click("MenuScore/HideButton"));
        Assert.True(Program.Click("MenuGameHomeButton"));
        EngineHost.RunFrames(5);
        Assert.Equal(NextScene.MainMenu, SceneLoader.NextScene);
    }

    [Fact]
    public void FinishingSignedInUnlocksAchievementsAndSubmitsScores()
    {
        Start();
        // The provider is created and signed in before the finish, so the finish can unlock the
        // Start, Puzzle and Speed achievements for 20 pieces and submit to the three boards.
        GameNetworkManager.CreateProvider();
        PlayGameServices.authenticate();
        FuseInOrder(Pieces, 5);
        EngineHost.RunSeconds(1);

        Assert.Contains(MetricService.GetAchievementID("Start"), PlayGameServices.unlockedAchievements);
        Assert.Contains(MetricService.GetAchievementID("Puzzle", "20"), PlayGameServices.unlockedAchievements);
        Assert.Contains(MetricService.GetAchievementID("Speed", "20"), PlayGameServices.unlockedAchievements);
        foreach (string board in new[] { "Puzzles", "Clean", "Speed" })
            Assert.Contains(PlayGameServices.submittedScores, s => s.leaderboardId == MetricService.GetLeaderboardID(board, "20"));
    }

    [Fact]
    public void LeavingSavesTheSessionAndStartingAgainResumesIt()
    {
        Start();
        string id = GameConfig.TargetMotiveId;
        PuzzlePiece[] p = Pieces;
        FuseInOrder(new[] { p[0], p[1] }, 5);
        Swipe(OnScreen(p[2].Trans.position), new Vector2(30, 60));
        // Only pieces on the table layer are recorded, keyed by Id. After resuming, p[pose.Key]
        // looks up each piece by indexing the array with its Id.
        var poses = Pieces.Where(x => x.Layer == PhysicsUtil.LayerPiece).ToDictionary(x => x.Id, x => x.Trans.position);
        float time = Services.PuzzleController.Timer.Time;

        // GoHome asks first. Answering yes saves the session, leaves for the main menu and
        // destroys the pieces.
        Services.MenuGame.SendMessage("GoHome");
        Assert.True(Services.MessageBox.Open);
        Services.MessageBox.SendMessage("OnYes");
        EngineHost.RunFrames(5);
        Assert.True(PuzzleSessionService.HasSession(id));
        Assert.Equal(NextScene.MainMenu, SceneLoader.NextScene);
        Assert.Empty(Pieces);

        // Starting the same motif resumes the session. Positions match within 1e-3, the junk and
        // the bar slot are restored, and the timer does not start again from zero.
        Start(motiveId: id);
        p = Pieces;
        Assert.All(poses, pose => Assert.True((p[pose.Key].Trans.position - pose.Value).magnitude < 1e-3f));
        Assert.Same(p[0].Junk, p[1].Junk);
        Assert.Equal(0, Services.DropBar.GetDropBarIndex(p[2]));
        Assert.True(Services.PuzzleController.Timer.Time >= time);
    }

    [Fact]
    public void BackAsksBeforeLeavingAndRestartBuildsTheSamePuzzleAnew()
    {
        PuzzleController controller = Start();
        // The first Escape opens the leave question and pauses the timer. The second Escape closes
        // it.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFrame();
        Assert.True(Services.MessageBox.Open);
        Assert.False(controller.Timer.Running);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFrame();
        Assert.False(Services.MessageBox.Open);

        PuzzlePiece[] old = Pieces;
        FuseInOrder(new[] { old[0], old[1] }, 5);
        Assert.True(Program.Click("MenuGame/OptionsButton"));
        Assert.True(Program.Click("MenuGame/Options/Restart"));
        Assert.False(Services.MenuGame.Options.IsVisible());
        // Restart with "No" still rebuilds the puzzle. The old pieces are destroyed, which Unity's
        // == null reports, and 20 new loose pieces show zero progress.
        Services.MessageBox.SendMessage("OnNo");
        EngineHost.RunFrame();

        Assert.All(old, p => Assert.True(p == null));
        Assert.Equal(20, Pieces.Length);
        Assert.All(Pieces, p => Assert.False(p.HasJunk));
        Assert.Equal(0f, controller.Progress, 2);
    }

    [Fact]
    public void OptionsChangeTheTableBackgroundAndTheCardAlpha()
    {
        PuzzleController controller = Start();
        // Opening the options pauses the timer, and closing them at the end restarts it.
        Assert.True(Program.Click("MenuGame/OptionsButton"));
        PopUpOptions options = Services.MenuGame.Options;
        Assert.True(options.IsVisible());
        Assert.False(controller.Timer.Running);

        // Each table and the card's transparency are chosen with taps.
        Func<Vector3, Vector2> onUi = world => UICamera.mainCamera.WorldToScreenPoint(world);
        DisplayTableData[] items = options.GetComponentsInChildren<DisplayTableData>();
        Assert.Equal(2, items.Length);
        foreach (DisplayTableData item in items)
        {
            // Tapping each of the two tables puts its texture on the table renderer, so the last
            // one tapped, felt, ends up shown.
            Touch((0, onUi(item.transform.position), TouchPhase.Began));
            Lift();
            Assert.Same(Get<TableData>(item, "m_data").GetTexture(), Services.Table.GetComponent<Renderer>().material.mainTexture);
        }
        TableData felt = Get<TableData>(items[1], "m_data");
        UISlider slider = options.GetComponentInChildren<UISlider>();
        BoxCollider box = slider.GetComponent<BoxCollider>();
        // The tap lands 20% of the slider's width left of its centre, so the card's alpha becomes
        // 0.5 − 0.2 = 0.3.
        Touch((0, onUi(slider.transform.TransformPoint(box.center + new Vector3(box.size.x * -0.2f, 0, 0))), TouchPhase.Began));
        Lift();
        Assert.Equal(0.3f, Services.ReferenceCard.TableColor.a, 2);

        Assert.True(Program.Click("MenuGame/OptionsButton"));
        Assert.True(controller.Timer.Running);
        // After closing, the first table's data is no longer loaded, while the chosen felt stays
        // loaded.
        Assert.False(Get<TableData>(items[0], "m_data").IsLoaded);
        Assert.True(felt.IsLoaded);
    }

    [Fact]
    public void TheDeveloperMenuGeneratesTheChosenPuzzle()
    {
        Start();
        MenuManager.Instance.ActiveMenu = "MenuGeneratePuzzle";
        EngineHost.RunFrame();
        // The developer menu offers 9 punches. Choosing "punch_40" and generating starts a
        // 42-piece game with the wool texture and every piece at angle 0.
        var menu = MenuManager.Instance.GetActiveMenu().GetComponent<MenuGeneratePuzzle>();
        UIPopupList punches = Get<UIPopupList>(menu, "m_punchPopupList");
        Assert.Equal(9, punches.items.Count);
        punches.selection = "punch_40";

        menu.SendMessage("GeneratePuzzle");
        EngineHost.RunFrame();
        Assert.Equal("MenuGame", MenuManager.Instance.ActiveMenu);
        Assert.Equal(42, Pieces.Length);
        Texture wool = Pieces[0].GetComponent<Renderer>().sharedMaterial.mainTexture;
        Assert.Equal("wool", wool.name);
        Assert.All(Pieces, p => Assert.Equal(0f, p.Angle, 1));
    }

    [Fact]
    public void MenusSwitchByNameAndBack()
    {
        Start();
        MenuManager menus = MenuManager.Instance;
        // Setting ActiveMenu by name shows that menu and hides the game menu. NavigateBack
        // restores the game menu.
        menus.ActiveMenu = "MenuScore";
        Assert.True(menus.GetMenu("MenuScore").gameObject.activeSelf);
        Assert.False(Services.MenuGame.gameObject.activeSelf);

        menus.NavigateBack();
        Assert.Equal("MenuGame", menus.ActiveMenu);
        Assert.True(Services.MenuGame.gameObject.activeSelf);
        Assert.False(menus.GetMenu("MenuScore").gameObject.activeSelf);

        // Back walks the history back through three menus.
        menus.ActiveMenu = "MenuScore";
        menus.ActiveMenu = "MenuGeneratePuzzle";
        // Each NavigateBack steps one entry back through the order the menus were opened.
        menus.NavigateBack();
        Assert.Equal("MenuScore", menus.ActiveMenu);
        menus.NavigateBack();
        Assert.Equal("MenuGame", menus.ActiveMenu);
    }

    [Fact]
    public void TheTopBarClosesAndOpensAtItsAnchor()
    {
        Start();
        GameObject bar = new GameObject("TopBar");
        UIAnchor anchor = bar.AddComponent<UIAnchor>();
        anchor.relativeOffset = new Vector2(0, 0.45f);
        TopBarAnimation top = bar.AddComponent<TopBarAnimation>();
        // The component's private fields are set by name, and the speed curve is held at 1.
        // Closing moves the anchor offset to the hidden y of 0.6 within a second. Opening returns
        // it to the 0.45 set before.
        Scenes.Set(top, "m_trans", bar.transform);
        Scenes.Set(top, "m_ancor", anchor);
        Scenes.Set(top, "m_hiddenPos", new Vector3(0, 0.6f, 0));
        Scenes.Set(top, "m_speedCurve", new AnimationCurve(new Keyframe { value = 1 }));
        EngineHost.RunFrame();

        top.Open = false;
        EngineHost.RunSeconds(1);
        Assert.Equal(new Vector2(0, 0.6f), anchor.relativeOffset);
        top.Open = true;
        EngineHost.RunSeconds(1);
        Assert.Equal(new Vector2(0, 0.45f), anchor.relativeOffset);
    }

    [Fact]
    public void MessagesShowTheSheetTextsInTheChosenLanguage()
    {
        Start();
        // German texts are expected while the language is "de". The finally block restores "en"
        // even when an assert fails.
        InternationalizationManager.Language = "de";
        try
        {
            Services.MenuGame.SendMessage("GoHome");
            Assert.Equal("Möchtest du das Puzzle verlassen? Dein Fortschritt wird gespeichert.", Get<UILabel>(Services.MessageBox, "m_text").text);
            Assert.Equal(("Ja", "Nein"), (Get<UILabel>(Services.MessageBox, "m_yesLable").text, Get<UILabel>(Services.MessageBox, "m_noLabel").text));
        }
        finally
        {
            InternationalizationManager.Language = "en";
        }
    }

    [Fact]
    public void AnAnswerMayAskTheNextQuestion()
    {
        Start();
        UIMessageBox box = Services.MessageBox;
        UIMessageBox.Result? second = null;
        // The first box's callback opens the second one. After Yes the box is open again, and No
        // arrives as the second result.
        box.ShowMessage("first", UIMessageBox.DisplayOption.None, r => box.ShowMessage("second", UIMessageBox.DisplayOption.None, r2 => second = r2));
        Assert.True(Program.Click("MessageBoxAnchor/MessageBox/Yes"));
        Assert.True(box.Open);
        Assert.True(Program.Click("MessageBoxAnchor/MessageBox/No"));
        Assert.Equal(UIMessageBox.Result.No, second);
    }

    [Fact]
    public void TheCoreTutorialGoesStepByStepAndEndsWhenSkipped()
    {
        // The core tutorial begins at step 5 with the tools hidden.
        Start(mode: PuzzleMode.CoreTutorial);
        TutorialManager tutorial = Services.TutorialManager;
        GenericTutorialDisplay display = Object.FindObjectOfType<GenericTutorialDisplay>();
        GameObject tools = Services.MenuGame.transform.Find("PuzzleTools").gameObject;
        Assert.True(tutorial.IsTutorialRunning);
        Assert.Equal(InternationalizationManager.GetString("tutorial_intro_step_5"), display.Text);
        Assert.False(tools.activeSelf);

        // The step lets the player drag pieces, not the table.
        Vector2 spot = EmptySpot();
        // Panning the table leaves the camera at x = 0, while dragging a piece advances to step 6.
        Swipe(spot, spot + new Vector2(200, 0));
        Assert.Equal(0f, Services.TableCamera.transform.position.x);
        Swipe(OnScreen(Pieces[0].Trans.position), OnScreen(Pieces[0].Trans.position) + new Vector2(100, 0));
        EngineHost.RunFrames(3);
        Assert.Equal(InternationalizationManager.GetString("tutorial_intro_step_6"), display.Text);

        // Turning, fusing and a pan lead to the zoom step; it ends where the pinch turns back.
        Touch((0, OnScreen(Pieces[0].Trans.position), TouchPhase.Began));
        Lift();
        FuseInOrder(Pieces.Take(2).ToArray(), 5);
        Swipe(spot, spot + new Vector2(200, 0));
        EngineHost.RunFrames(3);
        Assert.Equal(InternationalizationManager.GetString("tutorial_intro_step_9"), display.Text);
        Touch((0, spot, TouchPhase.Began));
        // Spreading the second finger out to 200 pixels keeps step 9. Moving it back in to 180
        // advances to step 10.
        for (int i = 0; i <= 5; i++) Touch((0, spot, TouchPhase.Stationary), (1, spot + new Vector2(100 + 20 * i, 0), i == 0 ? TouchPhase.Began : TouchPhase.Moved));
        Assert.Equal(InternationalizationManager.GetString("tutorial_intro_step_9"), display.Text);
        Touch((0, spot, TouchPhase.Stationary), (1, spot + new Vector2(180, 0), TouchPhase.Moved));
        EngineHost.RunFrames(3);
        Assert.Equal(InternationalizationManager.GetString("tutorial_intro_step_10"), display.Text);
        Lift();

        // Skip ends the tutorial, marks it done, shows the tools and leaves the ViewDrag command
        // enabled.
        Assert.True(Program.Click("TutorialDisplay/TextPanel/Skip"));
        Assert.False(tutorial.IsTutorialRunning);
        Assert.True(MenuGame.TutorialDone);
        Assert.True(tools.activeSelf);
        Assert.True(tutorial.CheckCommandState(TutorialCommand.ViewDrag));

        // The display animates to half its scale and stops there.
        display.AnimateTo(0.5f);
        EngineHost.RunSeconds(1);
        Assert.Equal((0.5f, false), (display.transform.localScale.x, Get<bool>(display, "m_animRunning")));
    }

    [Fact]
    public void PuzzleEventsPlayTheirSounds()
    {
        Start();
        // Starting plays a music_game_ track and puzzle_start.
        Assert.Contains(Playing(), c => c.StartsWith("music_game_"));
        Assert.Contains("puzzle_start", Playing());

        PuzzlePiece[] p = Pieces;
        // Fusing three pieces in order plays join_reward_chain_1.
        FuseInOrder(new[] { p[0], p[1], p[2] }, 5);
        Assert.Contains("join_reward_chain_1", Playing());

        // Touching a piece plays the pick-up sound, and lifting the finger plays the drop sound.
        Touch((0, OnScreen(p[10].Trans.position), TouchPhase.Began));
        Assert.Contains("pick_up_single", Playing());
        Lift();
        Assert.Contains("drop_to_table_single", Playing());

        // A second finger turning a held piece plays the turn's sound once, not on channel after channel.
        Vector2 at = OnScreen(p[10].Trans.position);
        Touch((0, at, TouchPhase.Began));
        // The second finger circles the first at 200 pixels, 0.1 radian per step. Exactly one
        // rotate_single may be playing.
        for (int i = 0; i <= 5; i++)
            Touch((0, at, TouchPhase.Stationary), (1, at + new Vector2(200 * (float)Math.Sin(i * 0.1), 200 * (float)Math.Cos(i * 0.1)), i == 0 ? TouchPhase.Began : TouchPhase.Moved));
        Assert.Single(Playing(), c => c == "rotate_single");
        Lift();
    }
}
