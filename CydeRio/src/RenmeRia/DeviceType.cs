/*
 * Three device categories; iPad is 0 and therefore the default.
 */
using RenmeRia;

namespace RenmeRia
{
    public enum DeviceType
    {
        iPad,
        iPhoneClassic,
        iPhone4inch
    }
}
