/*
 * Runs each tutorial as a coroutine that walks a table of steps, waits for each TutorialManager
 * step to complete and logs it, then ends the tutorial. Skipping stops those coroutines and ends
 * the tutorial the same way. The static TutorialDone and the m_tutorial handle are the state
 * shared between the running tutorial, the skip button and leaving the game. Other views reach
 * this object through Services.MenuGame, which is set in Awake.
 */
using System.Collections;
using UnityEngine;
using CydeRio;

/// <summary>
/// The in-game menu: its views (puzzle tools, options, help, top bar), the NGUI button messages
/// that open them, and the core and advanced gameplay tutorials that continue the menu's intro
/// tutorials (steps from 5 on).
/// </summary>
public class MenuGame : MonoBehaviour
{
    /// <summary>
    /// Flag sets: PIECE allows picking up, dragging and dropping a piece on the table, and ROTATE
    /// adds both rotations.
    /// </summary>
    private const TutorialCommand PIECE = TutorialCommand.PiecePickUp | TutorialCommand.PieceDrag | TutorialCommand.TableDrop;
    private const TutorialCommand ROTATE = PIECE | TutorialCommand.PieceRotate | TutorialCommand.PieceQuickRotate;
    /// <summary>
    /// Step numbers start here: row i uses the text key prefix + (5 + i). The first core step reads
    /// tutorial_intro_step_5 and the last reads tutorial_intro_step_12, and the same number goes to
    /// analytics.
    /// </summary>
    private const int FIRST_STEP = 5;

    // Each step waits for its first command and also allows the second.
    private static readonly TutorialCommand[,] s_coreSteps = {
        { TutorialCommand.PieceDrag, PIECE },
        { TutorialCommand.PieceRotate, ROTATE },
        { TutorialCommand.PieceFuse, ROTATE },
        { TutorialCommand.ViewDrag, TutorialCommand.None },
        { TutorialCommand.ViewDragZoom, TutorialCommand.ViewDrag },
        { TutorialCommand.DropBarDrop, ROTATE | TutorialCommand.PieceFuse },
        { TutorialCommand.PuzzleSolved, TutorialCommand.All },
        { TutorialCommand.TutorialNext, TutorialCommand.None },
    };

    /// <summary>
    /// Same row layout as s_coreSteps; its row texts run from tutorial_intro2_step_5 to
    /// tutorial_intro2_step_12.
    /// </summary>
    private static readonly TutorialCommand[,] s_advancedSteps = {
        { TutorialCommand.TogglePuzzleTools, TutorialCommand.None },
        { TutorialCommand.CheatAlignPieces, TutorialCommand.TogglePuzzleTools },
        { TutorialCommand.CheatJoinEdge, TutorialCommand.TogglePuzzleTools },
        { TutorialCommand.CheatFilterEdge, TutorialCommand.TogglePuzzleTools },
        { TutorialCommand.RefCardToggle, TutorialCommand.TogglePuzzleTools },
        { TutorialCommand.SnapToRefToggle, TutorialCommand.TogglePuzzleTools | TutorialCommand.RefCardToggle },
        { TutorialCommand.ToggleOptions, TutorialCommand.None },
        { TutorialCommand.PuzzleSolved, TutorialCommand.All },
    };

    // Panels the core tutorial keeps hidden until it ends.
    private static readonly string[] s_coreHiddenPanels = { "PuzzleTools", "Options" };

    /// <summary>
    /// Set once a tutorial ended or was skipped; leaving then needs no confirmation.
    /// </summary>
    public static bool TutorialDone;

    [SerializeField]
    private PuzzleToolsView m_puzzleToolsView;

    [SerializeField]
    private PopUpOptions m_options;

    [SerializeField]
    private HelpView m_helpView;

    [SerializeField]
    private TopBarView m_topBarView;

    [SerializeField]
    private DataComponent m_data;

    private Coroutine m_tutorial;

    public PuzzleToolsView PuzzleToolsView
    {
        get { return m_puzzleToolsView; }
    }

    public PopUpOptions Options
    {
        get { return m_options; }
    }

    public HelpView HelpView
    {
        get { return m_helpView; }
    }

    public TopBarView TopBarView
    {
        get { return m_topBarView; }
    }

    private void Awake()
    {
        // Reset here because a static survives scene reloads, so each new game starts with the
        // tutorial not done.
        Services.MenuGame = this;
        TutorialDone = false;
    }

    public void StartCoreGameplayTutorial(bool restarted)
    {
        if (restarted)
        {
            AnalyticsManager.LogTutorialRestart(AnalyticsManager.TUTORIAL_BASIC);
        }
        // The core tutorial ends in the menu, not on the score screen.
        Services.PuzzleController.SkipScoreScreen = true;
        foreach (string panel in s_coreHiddenPanels)
        {
            Services.TutorialManager.ShowGui(panel, false);
        }
        // Keeping the handle lets SkipTutorial tell whether a tutorial is running.
        m_tutorial = StartCoroutine(RunTutorial("tutorial_intro_step_", AnalyticsManager.TUTORIAL_BASIC, s_coreSteps, true));
    }

    public void StartAdvancedCoreGameplayTutorial()
    {
        m_tutorial = StartCoroutine(RunTutorial("tutorial_intro2_step_", AnalyticsManager.TUTORIAL_ADVANCED, s_advancedSteps, false));
    }

    private IEnumerator RunTutorial(string prefix, string name, TutorialCommand[,] steps, bool goHome)
    {
        TutorialManager tutorial = Services.TutorialManager;
        tutorial.IsTutorialRunning = true;
        TutorialDone = false;

        // Each step is awaited in turn, so a row is logged only after TutorialManager reports it
        // done; the step that is skipped never reaches the log call.
        for (int i = 0; i < steps.GetLength(0); i++)
        {
            TutorialCommand cmd = steps[i, 0];
            // Only a TutorialNext row shows a Next button; that step completes when
            // NextTutorialStep signals TutorialNext.
            var option = cmd == TutorialCommand.TutorialNext ? TutorialStepDisplayOption.ShowNextButton : TutorialStepDisplayOption.ShowSkipButton;
            yield return StartCoroutine(tutorial.Step(InternationalizationManager.GetString(prefix + (FIRST_STEP + i)), option, cmd, steps[i, 1]));
            AnalyticsManager.LogTutorialStep(name, FIRST_STEP + i);
        }

        EndTutorial();
        // Only the core tutorial leaves the puzzle afterwards, and only when it runs to the end,
        // because SkipTutorial never reaches this line.
        if (goHome)
        {
            Services.PuzzleController.GoHome();
        }
    }

    private void EndTutorial()
    {
        // Clearing the handle makes a later SkipTutorial do nothing.
        m_tutorial = null;
        TutorialDone = true;
        Services.TutorialManager.Finish();
        GameConfig.TargetGameMode = PuzzleMode.Normal;
    }

    #region NGUI button messages
    private void SkipTutorial()
    {
        if (m_tutorial != null)
        {
            // Stops RunTutorial and also the step coroutine it started, since both were started on
            // this MonoBehaviour.
            StopAllCoroutines();
            AnalyticsManager.LogTutorialCanceled();
            EndTutorial();
        }
    }

    private void NextTutorialStep()
    {
        Services.TutorialManager.SignalCommand(TutorialCommand.TutorialNext);
    }

    private void ToggleOptions()
    {
        m_options.ToggleOpen();
    }

    private void TogglePuzzleTools()
    {
        m_puzzleToolsView.Toggle();
    }

    private void ToggleHelp()
    {
        // Nothing happens while the tutorial blocks help; otherwise the view toggles and the
        // command is signalled after it.
        if (Services.TutorialManager.CheckCommandState(TutorialCommand.ShowHelp))
        {
            if (m_helpView.Visible)
            {
                m_helpView.Hide();
            }
            else
            {
                m_helpView.Show();
            }
            Services.TutorialManager.SignalCommand(TutorialCommand.ShowHelp);
        }
    }

    private void GoHome()
    {
        Services.PuzzleController.TryGoHome();
    }
    #endregion

    /// <summary>
    /// Unloads the table backgrounds loaded by the options but not on the table.
    /// </summary>
    public void CleanUpUnsudeTableLayouts()
    {
        // A loaded table whose texture is the one on the table renderer is kept; every other
        // loaded table is destroyed.
        Texture current = Services.Table.GetComponent<Renderer>().material.mainTexture;
        foreach (TableData table in m_data.ListTables())
        {
            if (table.IsLoaded && table.GetTexture() != current)
            {
                table.Destroy();
            }
        }
    }
}
