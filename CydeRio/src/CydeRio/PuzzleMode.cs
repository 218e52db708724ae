/*
 * Normal play is 0; the two tutorial modes follow as 1 and 2.
 */
namespace CydeRio
{
    public enum PuzzleMode
    {
        Normal,
        CoreTutorial,
        AdvancedCoreTutorial
    }
}
