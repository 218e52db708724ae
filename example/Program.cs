// The Unity player's part: loads the boot scene, runs frames at the pace of the clock, prints the game's log
// and takes typed commands: click PATH, wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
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
            EngineHost.RunFrame();
            int ahead = (int)((Time.unscaledTime - clock.Elapsed.TotalSeconds) * 1000);
            if (ahead > 0) Thread.Sleep(ahead);
            if (Time.unscaledTime < waitUntil) continue;
            if (commands.IsCompleted) break;
            if (!commands.TryTake(out string command)) continue;
            if (Console.IsInputRedirected) Console.WriteLine("> " + command);
            string[] words = command.Split(' ', 2);
            if (words[0] == "quit") break;
            if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds)) waitUntil = Time.unscaledTime + seconds;
            else if (words[0] == "click" && words.Length == 2) Click(words[1]);
            else if (command.Length > 0) Console.WriteLine("commands: click PATH, wait SECONDS, quit");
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
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.IsInteractable()).Select(b => b.gameObject)
            .Concat(UnityEngine.Object.FindObjectsOfType<UIButtonMessage>().Select(b => b.gameObject));
        foreach (string button in buttons.Select(b => string.Join("/", b.GetComponentsInParent<Transform>(true).Reverse().Select(t => t.name))).Distinct())
            Console.WriteLine("  " + button);
        return false;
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
