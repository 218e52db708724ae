/*
 * Two user categories: paying 0, the default, and nonPaying 1.
 */
using RenmeRia;

namespace RenmeRia
{
    public enum UserType
    {
        paying,
        nonPaying
    }
}
