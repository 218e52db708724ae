/*
 * Scroll-view states: Initial 0, Animating 1, Maximized 2.
 */
namespace CydeRio
{
    public enum ThumbnailScrollViewState
    {
        Initial,
        Animating,
        Maximized
    }
}
