using System.Linq;
using CydeRio;
using UnityEngine.SceneManagement;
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
        MainMenuScene.RunUntil(() => menu.ShopView.Puzzles.Any(p => p.PuzzleMessage.id == "harbour"));
        Assert.Equal(new[] { "forest", "castle", "harbour", "sunset" }, menu.ShopView.Puzzles.Select(p => p.PuzzleMessage.id));
        Assert.Equal("0", menu.CoinsView.CoinsText.text);
        Assert.Empty(menu.MyPuzzlesView.Puzzles);
    }
}
