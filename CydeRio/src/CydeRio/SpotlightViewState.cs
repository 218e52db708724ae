/*
 * Spotlight view states, with Animating 1 between Closed 0 and Opened 2.
 */
namespace CydeRio
{
    public enum SpotlightViewState
    {
        Closed,
        Animating,
        Opened
    }
}
