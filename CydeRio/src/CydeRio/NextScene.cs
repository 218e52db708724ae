/*
 * Two scene targets; MainMenu is 0 and so the default.
 */
namespace CydeRio
{
    public enum NextScene
    {
        MainMenu,
        Puzzle
    }
}
