using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend;
using CydeRio;
using CydeRio.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Boots the app into the main menu with the scenes of the start (example/Scenes.cs), the puzzle scene left empty.
/// </summary>
static class MainMenuScene
{
    public static readonly List<string> Log = new List<string>();

    /// <summary>
    /// A start of the app on a new device (new data folder, statics of a new process) booted into
    /// the main menu, with the combined data of the backend when the app updates it; unless firstStart,
    /// the device has run the app before; device stores what earlier runs left; dataDir keeps the data of an earlier start.
    /// Null while the boot screen waits.
    /// </summary>
    public static MainMenu Boot(bool firstStart = false, Action device = null, string dataDir = null)
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("PUZZLE_DATA_DIR", dataDir ?? Path.Combine(Path.GetTempPath(), "puzzle-views-" + Guid.NewGuid()));
        _ = BackendServer.Shared;
        Prime31.PlayGameServices.attemptSilentAuthentication();
        PuzzleScene.SetStatic(typeof(MainMenu), "_isAppStart", true);
        MainMenu.TutorialWasStartedAutomatically = false;
        InteractionSpacer.Block = false;
        PuzzleScene.SetStatic(typeof(InteractionSpacer), "_lastInteractionTime", float.MinValue);
        PuzzleScene.SetStatic(typeof(InteractionSpacer), "_lastInteractionFrame", -1);
        PuzzleScene.SetStatic(typeof(CrossPromo), "_initialized", false);
        RenmeRia.RDWebManager.AppID = "undefined";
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
        Scenes.Register();
        EngineHost.RegisterScene("Puzzle", () => { });
        EngineHost.LoadScene("InitializeScene");
        EngineHost.RunSeconds(2);
        if (SceneManager.GetActiveScene().name != "MainMenu") return null;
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
}
