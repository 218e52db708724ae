// The Unity player's part: loads the boot scene, runs frames at the pace of the clock, prints the game's log
// and takes typed commands: click PATH, wait SECONDS, quit; fingers (down, move, up), back, screen; on the Android
// device (PUZZLE_PLATFORM=Android) permission granted|denied and push TEXT.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static void Main()
    {
        EngineHost.LogOutput = Console.Out;
        // A development build: it talks to a development server (the stand-in) and keeps the game's log on.
        CydeRio.ConfigurationManager.ServerType = CydeRio.ServerType.Development;
        if (Enum.TryParse(Environment.GetEnvironmentVariable("PUZZLE_PLATFORM"), out RuntimePlatform platform)) EngineHost.Platform = platform;
        Scenes.Register();
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line.Trim());
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        EngineHost.LoadScene("InitializeScene");
        Stopwatch clock = Stopwatch.StartNew();
        float waitUntil = 0;
        while (!EngineHost.QuitRequested)
        {
            Frame();
            int ahead = (int)((Time.unscaledTime - clock.Elapsed.TotalSeconds) * 1000);
            if (ahead > 0) Thread.Sleep(ahead);
            if (Time.unscaledTime < waitUntil || Moving) continue;
            if (commands.IsCompleted) break;
            if (!commands.TryTake(out string command)) continue;
            if (Console.IsInputRedirected) Console.WriteLine("> " + command);
            string[] words = command.Split(' ', 2);
            if (words[0] == "quit") break;
            if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) waitUntil = Time.unscaledTime + seconds;
            else Command(command);
        }
    }

    /// <summary>A frame with the fingers' touches.</summary>
    public static void Frame()
    {
        EngineHost.SetTouches(Touches());
        EngineHost.RunFrame();
        Settle();
    }

    /// <summary>While fingers move, the next command waits.</summary>
    public static bool Moving => moveFrames > 0;

    /// <summary>A typed command other than wait and quit.</summary>
    public static void Command(string command)
    {
        string[] words = command.Split(' ', 2);
        if (words[0] == "click" && words.Length == 2) Click(words[1]);
        else if (words[0] == "back") EngineHost.PressKey(KeyCode.Escape);
        else if (words[0] == "screen") PrintScreen();
        else if (words[0] == "permission" && words.Length == 2 && (words[1] == "granted" || words[1] == "denied"))
        {
            if (!EngineHost.AnswerPermission(words[1] == "granted")) Console.WriteLine("no permission request waits");
        }
        else if (words[0] == "push" && words.Length == 2)
            Prime31.GoogleCloudMessaging.pendingNotifications.Add(new Dictionary<string, object> { ["subtitle"] = words[1] });
        else if (!MoveFingers(command) && command.Length > 0)
            Console.WriteLine("commands: click PATH, wait SECONDS, down F X Y [F X Y], move F X Y [F X Y], up F [F], back, screen, permission granted|denied, push TEXT, quit");
    }

    // The fingers on the screen by id, each with its phase in the coming frame; a move takes MoveFrames frames (a quarter
    // second), the moving fingers a step nearer their targets in each.
    const int MoveFrames = 15;
    static readonly Dictionary<int, Touch> Fingers = new Dictionary<int, Touch>();
    static readonly Dictionary<int, Vector2> Targets = new Dictionary<int, Vector2>();
    static int moveFrames;

    // down F X Y [F X Y ...] puts fingers down, move F X Y [...] moves them there, up F [F ...] lifts them.
    static bool MoveFingers(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int[] numbers = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : int.MinValue).ToArray();
        int group = words[0] == "up" ? 1 : 3;
        if (!new[] { "down", "move", "up" }.Contains(words[0]) || numbers.Length == 0 || numbers.Length % group != 0 || numbers.Contains(int.MinValue)) return false;
        for (int i = 0; i < numbers.Length; i += group)
        {
            int id = numbers[i];
            Vector2 point = group == 3 ? new Vector2(numbers[i + 1], numbers[i + 2]) : Vector2.zero;
            if (words[0] == "down") Fingers[id] = new Touch { fingerId = id, position = point, phase = TouchPhase.Began };
            else if (!Fingers.ContainsKey(id)) Console.WriteLine("finger " + id + " is not down");
            else if (words[0] == "up") Fingers[id] = new Touch { fingerId = id, position = Fingers[id].position, phase = TouchPhase.Ended };
            else Targets[id] = point;
        }
        if (Targets.Count > 0) moveFrames = MoveFrames;
        return true;
    }

    // Before a frame: the fingers' touches, the moving ones a step nearer their targets.
    static Touch[] Touches()
    {
        foreach (var (id, target) in Targets)
            Fingers[id] = new Touch { fingerId = id, position = Fingers[id].position + (target - Fingers[id].position) / moveFrames, phase = TouchPhase.Moved };
        if (moveFrames > 0 && --moveFrames == 0) Targets.Clear();
        return Fingers.Values.ToArray();
    }

    // After a frame: lifted fingers are gone, the others hold still until a command moves them.
    static void Settle()
    {
        foreach (Touch t in Fingers.Values.ToList())
        {
            if (t.phase == TouchPhase.Ended) Fingers.Remove(t.fingerId);
            else Fingers[t.fingerId] = new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary };
        }
    }

    // Presses the button at the object path (an NGUI one with a tap on its spot of the screen); otherwise names the
    // buttons that can be pressed now.
    public static bool Click(string path)
    {
        GameObject target = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .Select(t => Find(t, path.Split('/'), 0)).FirstOrDefault(found => found != null);
        if (EngineHost.Click(target) || Tap(target)) return true;
        Console.WriteLine("nothing to click at " + path + "; buttons:");
        PrintButtons();
        return false;
    }

    static void PrintButtons()
    {
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.IsInteractable()).Select(b => b.gameObject)
            .Concat(UnityEngine.Object.FindObjectsOfType<UIButtonMessage>().Select(b => b.gameObject));
        foreach (string button in buttons.Select(PathOf).Distinct())
            Console.WriteLine("  " + button);
    }

    static string PathOf(Component c) => PathOf(c.gameObject);

    static string PathOf(GameObject go) => string.Join("/", go.GetComponentsInParent<Transform>(true).Reverse().Select(t => t.name));

    // What the screen shows: the visible texts and labels, the buttons, and in the puzzle scene each piece (with its
    // turn and junk) and junk at its screen point.
    static void PrintScreen()
    {
        Console.WriteLine("texts:");
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.isActiveAndEnabled && t.text.Length > 0))
            Console.WriteLine("  " + PathOf(text) + ": " + text.text);
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.isActiveAndEnabled && l.text.Length > 0))
            Console.WriteLine("  " + PathOf(label) + ": " + label.text);
        Console.WriteLine("buttons:");
        PrintButtons();
        if (Services.TableCamera == null) return;
        Func<Component, Vector3, string> point = (c, world) =>
        {
            Camera camera = c.gameObject.layer == PhysicsUtil.LayerGUI || c.gameObject.layer == PhysicsUtil.LayerGUIIgnoreCol ? UICamera.mainCamera : Services.TableCamera.GetComponent<Camera>();
            Vector3 onScreen = camera.WorldToScreenPoint(world);
            return Mathf.RoundToInt(onScreen.x) + " " + Mathf.RoundToInt(onScreen.y);
        };
        Func<Component, Vector3, string> at = (c, world) => " at " + point(c, world);
        // The in-game options' table backgrounds and the card's transparency slider, to tap; the table and the card.
        foreach (DisplayTableData table in UnityEngine.Object.FindObjectsOfType<DisplayTableData>())
            Console.WriteLine("  " + PathOf(table) + " " + Scenes.Get<UISprite>(table, "m_preview").spriteName + at(table, table.transform.position));
        foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
        {
            BoxCollider box = slider.GetComponent<BoxCollider>();
            Vector3 half = new Vector3(box.size.x / 2, 0, 0);
            Console.WriteLine("  " + PathOf(slider) + " " + slider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture) + " from " +
                point(slider, slider.transform.TransformPoint(box.center - half)) + " to " + point(slider, slider.transform.TransformPoint(box.center + half)));
        }
        Texture background = Services.Table.GetComponent<Renderer>().material.mainTexture;
        Console.WriteLine("  table " + (background != null ? background.name : "blank"));
        ReferenceCard card = Services.ReferenceCard;
        if (card.OnTable)
            Console.WriteLine("  reference card" + at(card.SnapToPunch, card.SnapToPunch.transform.position) + " transparency " +
                card.TableColor.a.ToString("0.00", CultureInfo.InvariantCulture) + (card.SnapModeEnabled ? ", snap on" : ""));
        foreach (PuzzleJunk junk in UnityEngine.Object.FindObjectsOfType<PuzzleJunk>())
            Console.WriteLine("  junk " + junk.Ident + at(junk, junk.WorldCenter) + ": pieces " + string.Join(" ", junk.Pieces.Select(p => p.Id)));
        foreach (PuzzlePiece piece in UnityEngine.Object.FindObjectsOfType<PuzzlePiece>().OrderBy(p => p.Id))
            Console.WriteLine("  piece " + piece.Id + at(piece, piece.transform.position) + " turned " + Mathf.RoundToInt(piece.Angle) + (piece.Junk != null ? " in junk " + piece.Junk.Ident : ""));
    }

    // The first active object on the path, children in their order (a path can name several objects).
    static GameObject Find(Transform t, string[] names, int i)
    {
        if (t.name != names[i] || !t.gameObject.activeInHierarchy) return null;
        if (i == names.Length - 1) return t.gameObject;
        foreach (Transform child in t)
        {
            GameObject found = Find(child, names, i + 1);
            if (found != null) return found;
        }
        return null;
    }

    static bool Tap(GameObject target)
    {
        Collider collider = target == null ? null : target.GetComponent<Collider>();
        if (collider == null) return false;
        Camera camera = UnityEngine.Object.FindObjectsOfType<UICamera>().Where(c => c.isActiveAndEnabled && (c.eventReceiverMask & 1 << target.layer) != 0)
            .Select(c => c.GetComponent<Camera>()).FirstOrDefault(c => c.enabled);
        if (camera == null) return false;
        Vector2 spot = camera.WorldToScreenPoint(collider.bounds.center);
        foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            EngineHost.SetTouches(new Touch { position = spot, phase = phase });
            EngineHost.RunFrame();
        }
        EngineHost.SetTouches();
        return true;
    }
}
