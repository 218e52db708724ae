using System;
using System.Linq;
using System.Reflection;
using CydeRio;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the puzzle scene of the start (example/Scenes.cs) and plays the player's touches.
/// </summary>
static class PuzzleScene
{
    public static readonly Vector2 Screen = new Vector2(1920, 1080);

    public static void SetStatic(Type type, string field, object value) =>
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

    public static T Get<T>(object target, string field) => Scenes.Get<T>(target, field);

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
        Scenes.Register();
        AudioManager.Initialize();
        GameConfig.TargetPunch = punch;
        GameConfig.TargetMotiveId = motiveId ?? "m1";
        GameConfig.TargetMotive = new Texture2D(4, 4);
        GameConfig.TargetGameMode = mode;
        // Leaving goes through a loading scene; here it stays empty.
        EngineHost.RegisterScene("LoadingScene", () => { });
        EngineHost.RegisterScene("loading_scene_ingame", () => { });
        EngineHost.LoadScene("Puzzle");
        EngineHost.RunFrames(10);
        return Services.PuzzleController;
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

    /// <summary>The clips the game's audio plays now.</summary>
    public static string[] Playing() => AudioPlayer.Instance.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();

    /// <summary>Where b lies beside a as in the punch, at a's turn.</summary>
    public static Vector3 Beside(PuzzlePiece a, PuzzlePiece b)
    {
        Vector3 d = b.Node.PunchPos - a.Node.PunchPos;
        return a.Trans.TransformPoint(new Vector3(d.x, -d.z, d.y));
    }

    /// <summary>A finger drags the piece to the point on the table and lets it go; it comes to rest there.</summary>
    public static void DragTo(PuzzlePiece piece, Vector3 world)
    {
        Swipe(OnScreen(piece.Trans.position), OnScreen(world), 5);
        EngineHost.RunSeconds(0.2f);
        Assert.True((piece.Trans.position - world).magnitude < 0.05f, piece.Id + " lies at " + piece.Trans.position + ", not " + world);
    }

    /// <summary>Taps turn the piece a quarter at a time until it stands as in the punch.</summary>
    public static void Upright(PuzzlePiece piece)
    {
        while (Mathf.Abs(Mathf.DeltaAngle(piece.Angle, 0)) > 45)
        {
            Touch((0, OnScreen(piece.Trans.position), TouchPhase.Began));
            Lift();
        }
    }

    /// <summary>
    /// Each piece, stood upright, is dragged beside a neighbour dragged before it, the first to a free part of the table.
    /// </summary>
    public static void FuseInOrder(PuzzlePiece[] pieces, int width)
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            Upright(pieces[i]);
            DragTo(pieces[i], i == 0 ? new Vector3(4.8f, 0, -2) : Beside(pieces[i % width == 0 ? i - width : i - 1], pieces[i]));
        }
    }

    /// <summary>Pieces 0 and 1 fused where FuseInOrder lays them, 2 and 3 fused apart from them: two junks that fit.</summary>
    public static void TwoJunksApart(PuzzlePiece[] p)
    {
        FuseInOrder(new[] { p[0], p[1] }, 5);
        Upright(p[2]);
        Upright(p[3]);
        DragTo(p[2], new Vector3(4.8f, 0, 2));
        DragTo(p[3], Beside(p[2], p[3]));
    }
}
