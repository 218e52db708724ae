using System.IO;
using System.Linq;
using Backend;
using CydeRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start (issue 7): the README's sample session, its commands given to the example in-process, against the backend stand-in.
[Collection("Engine")]
public class StartTests
{
    const string Detail = "OverlayCanvas/DetailView/";

    // Each click as a player makes it: once the detail's preview and a purchase have arrived, and the views have settled.
    static void Click(params string[] paths)
    {
        foreach (string path in paths)
        {
            EngineHost.RunSeconds(1);
            MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name != "MainMenu" ||
                !PuzzleScene.Get<bool>(MainMenu.Instance.DetailView, "_isDownloadingPreviewImage") && !MainMenu.Instance.LoadingIndicatorView.gameObject.activeSelf);
            Assert.True(Program.Click(path), path);
        }
    }

    // Typed commands other than clicks, each with the frames it takes.
    static void Type(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
            do Program.Frame(); while (Program.Moving);
        }
    }

    [Fact]
    public void BootBuyWithCoinsPlayAndBackWithTheSessionSaved()
    {
        MainMenu menu = MainMenuScene.Boot();
        Scenes.Register();
        Assert.Equal(4, menu.ShopView.Puzzles.Count);

        // The free puzzle registers the user, who gets the start coins; then one is bought with coins.
        Click("MainMenuCanvas/ShopView/ScrollRect/Content/Page0/Thumbnail", Detail + "BrowseRight", Detail + "BrowseRight", Detail + "BrowseRight",
            Detail + "_buyButton/Button", "OverlayCanvas/MessageView/_buttonYes");
        MainMenuScene.RunUntil(() => PersistenceManager.Instance.Coins == 100);
        Assert.True(PersistenceManager.Instance.HasTempUserCredentials);
        Click(Detail + "BrowseLeft", Detail + "_buyButton/Button", "OverlayCanvas/MessageView/_buttonYes");
        MainMenuScene.RunUntil(() => PersistenceManager.Instance.Coins == 70);
        MainMenuScene.RunUntil(() => menu.CoinsView.CoinsText.text == "70");

        Click(Detail + "PlayButton");
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "Puzzle" && Object.FindObjectsOfType<PuzzlePiece>().Length == 20);
        Assert.Equal("harbour", GameConfig.TargetMotiveId);

        // A piece dragged to a free spot and its neighbour dragged beside it fuse; two fingers pinched apart zoom in; back
        // asks before leaving.
        Click("MenuGame/PuzzleTools/Toggle", "MenuGame/PuzzleTools/Panel/JoinEdge", "MenuGame/PuzzleTools/Toggle");
        // The README's points: piece 8 turned a quarter by a tap and dragged to a free spot, piece 13 dragged beside it.
        Type("down 0 1127 253", "up 0");
        EngineHost.RunSeconds(1);
        Type("down 0 1127 253", "move 0 1400 700", "up 0");
        EngineHost.RunSeconds(1);
        Type("down 0 925 867", "move 0 1494 700", "up 0");
        EngineHost.RunSeconds(1);
        PuzzlePiece[] pieces = PuzzleScene.Pieces;
        Assert.NotNull(pieces[8].Junk);
        Assert.Same(pieces[8].Junk, pieces[13].Junk);
        float height = Services.TableCamera.transform.position.y;
        Type("down 0 300 200 1 400 200", "move 0 200 200 1 600 200", "up 0 1");
        Assert.True(Services.TableCamera.transform.position.y < height);
        Type("back");
        Click("MessageBoxAnchor/MessageBox/Yes");
        MainMenuScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && SceneLoader.Instance == null);
        Assert.True(PuzzleSessionService.HasSession("harbour"));
    }

    [Fact]
    public void ASecondStartOfThePlayerMeetsItsAccountCoinsAndPuzzles()
    {
        _ = BackendServer.Shared;
        string sharedPort = System.Environment.GetEnvironmentVariable(BackendServer.PortVariable);
        string state = Path.Combine(Path.GetTempPath(), "puzzle-backend-state-" + System.Guid.NewGuid() + ".json");
        try
        {
            string dataDir;
            using (BackendServer first = BackendServer.Start(0, state))
            {
                System.Environment.SetEnvironmentVariable(BackendServer.PortVariable, first.Port.ToString());
                MainMenuScene.Boot();
                dataDir = System.Environment.GetEnvironmentVariable("PUZZLE_DATA_DIR");
                Scenes.Register();
                Click("MainMenuCanvas/ShopView/ScrollRect/Content/Page0/Thumbnail", Detail + "BrowseRight", Detail + "BrowseRight", Detail + "BrowseRight",
                    Detail + "_buyButton/Button", "OverlayCanvas/MessageView/_buttonYes");
                MainMenuScene.RunUntil(() => PersistenceManager.Instance.Coins == 100);
            }
            // A new stand-in on the same state file, the game on the same data folder.
            using (BackendServer second = BackendServer.Start(0, state))
            {
                System.Environment.SetEnvironmentVariable(BackendServer.PortVariable, second.Port.ToString());
                MainMenu menu = MainMenuScene.Boot(dataDir: dataDir);
                Assert.DoesNotContain(MainMenuScene.Log, l => l.Contains("Unknown user"));
                Assert.Equal(100, PersistenceManager.Instance.Coins);
                Assert.Equal("sunset", PersistenceManager.Instance.LastUserMessage.puzzles.Single().id);
                Assert.Equal(new[] { "castle", "forest", "harbour" }, menu.ShopView.Puzzles.Select(p => p.PuzzleMessage.id).OrderBy(id => id));
            }
        }
        finally
        {
            System.Environment.SetEnvironmentVariable(BackendServer.PortVariable, sharedPort);
        }
    }
}
