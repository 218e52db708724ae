/*
 * Three server environments: Development 0, Integration 1, Production 2; Development is the
 * default.
 */
namespace CydeRio
{
    public enum ServerType
    {
        Development,
        Integration,
        Production
    }
}
