/*
 * Selects shop, purchased or all puzzles: ShopPuzzles 0, PurchasedPuzzles 1, All 2.
 */
namespace CydeRio
{
    public enum PuzzleSource
    {
        ShopPuzzles,
        PurchasedPuzzles,
        All
    }
}
