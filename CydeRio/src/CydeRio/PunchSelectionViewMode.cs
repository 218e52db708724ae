/*
 * Four view modes; Initializing is 0 and so the default value.
 */
namespace CydeRio
{
    public enum PunchSelectionViewMode
    {
        Initializing,
        PunchSelection,
        StoreMode,
        BlockingSaveGameMode
    }
}
