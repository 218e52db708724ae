/*
 * Bit-flag set of tutorial-relevant user actions backed by a 64-bit long, so several commands can
 * be combined into one value and tested by masking.
 */
using System;

namespace CydeRio
{
    /// <summary>
    /// With Flags, combined values print as comma-separated names; each member from PuzzleCommand
    /// to ToggleLockTable is a distinct power of two, from 1 up to 2^53.
    /// </summary>
    [Flags]
    public enum TutorialCommand : long
    {
        /// <summary>
        /// None is zero, so ANDing any value with None never shows a match; compare with None by
        /// equality instead.
        /// </summary>
        None = 0,
        PuzzleCommand  = 1,
        PieceQuickRotate = 2,
        PieceRotate = 4,
        PieceButtonRotate = 8,
        PieceFuse = 16,
        PieceDrag = 32,
        PiecePickUp = 64,
        RefCardDrag = 128,
        RefCardDragZoom = 256,
        ViewDrag = 512,
        ViewDragZoom = 1024,
        ViewZoom = 2048,
        PuzzleSolved = 4096,
        DropBarDrag = 8192,
        DropBarDrop = 16384,
        ChangeMenu = 32768,
        UIToggle = 65536,
        TutorialSkip = 131072,
        TutorialNext = 262144,
        ForbiddenTutorialCommand = 524288,
        ButtonContinue = 1048576,
        MyPuzzlesOnShowPuzzle = 2097152,
        DetailViewSelectPunch = 4194304,
        DetailViewStartGame = 8388608,
        MyPuzzlesOnExpand = 16777216,
        DetailViewOnClose = 33554432,
        ShopOnExpand = 67108864,
        ScrollViewPagingLeft = 134217728,
        ScrollViewPagingRight = 268435456,
        ShopOpenSorting = 536870912,
        ShopSelectedPrice = 1073741824,
        /// <summary>
        /// DetailViewBrowse is 2^31, beyond the int range, which is why the enum needs the long
        /// backing type from here on.
        /// </summary>
        DetailViewBrowse = 2147483648,
        ShopOnShowPuzzle = 4294967296,
        DetailViewBuyPuzzle = 8589934592,
        SpotlightOpen = 17179869184,
        SpotlightClose = 34359738368,
        InAppPurchaseOpen = 68719476736,
        InAppPurchaseClose = 137438953472,
        MessageViewPressYes = 274877906944,
        RefCardToggle = 549755813888,
        SnapToRefToggle = 1099511627776,
        CheatAlignPieces = 2199023255552,
        CheatFilterEdge = 4398046511104,
        CheatJoinEdge = 8796093022208,
        ToggleOptions = 17592186044416,
        OptionsBackgroundChange = 35184372088832,
        OptionsRefCardAplhaChange = 70368744177664,
        OptionsRotationSnapToggle = 140737488355328,
        TableDrop = 281474976710656,
        ToggleTopBar = 562949953421312,
        RefCardFuse = 1125899906842624,
        ShowHelp = 2251799813685248,
        TogglePuzzleTools = 4503599627370496,
        ToggleLockTable = 9007199254740992,
        /// <summary>
        /// All is long.MaxValue, 2^63 minus 1, which sets bits 0 through 62 and so contains every
        /// member above, while the sign bit stays clear.
        /// </summary>
        All = 9223372036854775807,
    }
}
