/*
 * Eight sort orders; MyPuzzleDefault is 0 and thus the default value.
 */
namespace CydeRio
{
    public enum SortOrder
    {
        MyPuzzleDefault,
        BuyDate,
        NeverPlayed,
        SaveGames,
        ReleaseDate,
        Price,
        Popularity,
        Alphabet
    }
}
