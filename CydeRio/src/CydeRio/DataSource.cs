/*
 * Two-value enum; OnlineData is 0 and so the default value.
 */
namespace CydeRio
{
    public enum DataSource
    {
        OnlineData,
        LocalResources
    }
}
