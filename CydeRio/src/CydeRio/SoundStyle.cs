/*
 * Two sound styles: Default 0 and Error 1.
 */
namespace CydeRio
{
    public enum SoundStyle
    {
        Default,
        Error
    }
}
