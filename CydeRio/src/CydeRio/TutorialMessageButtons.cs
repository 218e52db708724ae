/*
 * Button sets for a tutorial message; None is 0 and the default.
 */
namespace CydeRio
{
    public enum TutorialMessageButtons
    {
        None,
        Continue,
        YesAndLater
    }
}
