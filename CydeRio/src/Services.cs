/*
 * Holds scene-wide references as settable static properties; only TutorialManager is created here,
 * and the rest stay null until something assigns them.
 */
using UnityEngine;

public static class Services
{
    /// <summary>
    /// Runs before first use of any member, so a display's Awake can register with the manager
    /// without prior setup.
    /// </summary>
    static Services()
    {
        TutorialManager = new TutorialManager();
    }

    public static UICamera UICamera { get; set; }
    public static TableCamera TableCamera { get; set; }
    public static ReferenceCard ReferenceCard { get; set; }
    public static PuzzleTable Table { get; set; }
    public static ElementDropBar DropBar { get; set; }
    public static PuzzleSnapToPunch SnapToPunch { get; set; }
    public static TopBarAnimation TopBar { get; set; }
    public static PuzzleGenerator PuzzleGenerator { get; set; }
    public static PuzzleController PuzzleController { get; set; }
    public static PuzzleTouchControler PuzzleTouchControler { get; set; }
    public static PatterPointGenerator PointGenerator { get; set; }
    public static MenuGame MenuGame { get; set; }
    public static MenuScore MenuScore { get; set; }
    public static TutorialManager TutorialManager { get; set; }
    public static UIMessageBox MessageBox { get; set; }

}
