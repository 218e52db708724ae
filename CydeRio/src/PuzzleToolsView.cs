/*
 * Each tool handler follows the same order: ask the tutorial whether the command is allowed, act,
 * then log the tool and signal the command. A running tutorial can therefore both block a tool and
 * advance when the tool is used. The open state is kept in m_open alongside the panel's active
 * flag, and opening the panel closes the options popup first.
 */
using UnityEngine;
using CydeRio;

/// <summary>
/// The helper tools panel: its NGUI buttons run PuzzleController's tools and the reference card's
/// switches, each while the tutorial allows it, and log the tool used.
/// </summary>
public class PuzzleToolsView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_panel;

    private bool m_open;

    public void Init()
    {
        Close();
    }

    public bool IsVisible()
    {
        return m_open;
    }

    public void Toggle()
    {
        // A blocked toggle changes nothing and signals nothing.
        if (Services.TutorialManager.CheckCommandState(TutorialCommand.TogglePuzzleTools))
        {
            if (m_open)
            {
                Close();
            }
            else
            {
                Open();
            }
            Services.TutorialManager.SignalCommand(TutorialCommand.TogglePuzzleTools);
        }
    }

    private void Open()
    {
        // Keeps at most one of the tools panel and the options popup open.
        if (Services.MenuGame.Options.IsVisible())
        {
            Services.MenuGame.Options.Close();
        }
        m_panel.SetActive(true);
        m_open = true;
    }

    public void Close()
    {
        m_panel.SetActive(false);
        m_open = false;
    }

    public void OnClose()
    {
        Close();
    }

    private bool Use(TutorialCommand cmd)
    {
        return Services.TutorialManager.CheckCommandState(cmd);
    }

    private void Used(TutorialCommand cmd, PuzzleTool tool)
    {
        AnalyticsManager.LogGameEventPuzzleTool(tool);
        Services.TutorialManager.SignalCommand(cmd);
    }

    #region NGUI button messages
    private void AlignPieces()
    {
        if (Use(TutorialCommand.CheatAlignPieces))
        {
            Services.PuzzleController.AlignPieces();
            Used(TutorialCommand.CheatAlignPieces, PuzzleTool.solve_pieces_rotation);
        }
    }

    private void FilterEdge()
    {
        if (Use(TutorialCommand.CheatFilterEdge))
        {
            Services.PuzzleController.FilterEdge();
            Used(TutorialCommand.CheatFilterEdge, PuzzleTool.move_inner_pieces_to_dropbar);
        }
    }

    private void JoinEdge()
    {
        if (Use(TutorialCommand.CheatJoinEdge))
        {
            Services.PuzzleController.JoinEdge();
            Used(TutorialCommand.CheatJoinEdge, PuzzleTool.solve_border_pieces);
        }
    }

    private void JoinRandom()
    {
        // Gated on the general PuzzleCommand and, unlike the other tools, neither logged nor
        // signalled.
        if (Use(TutorialCommand.PuzzleCommand))
        {
            Services.PuzzleController.JoinRandom();
        }
    }

    private void ToggleReferenceCard()
    {
        if (Use(TutorialCommand.RefCardToggle))
        {
            ReferenceCard card = Services.ReferenceCard;
            // Taking the card off the table also turns snapping off inside ReferenceCard.
            card.OnTable = !card.OnTable;
            // Flags the session as changed after the card moves.
            Services.PuzzleController.SessionDirty = true;
            if (card.OnTable)
            {
                // Logged only when the card goes onto the table, not when it returns to the GUI.
                AnalyticsManager.LogGameEventPuzzleTool(PuzzleTool.place_preview_on_table);
            }
            Services.TutorialManager.SignalCommand(TutorialCommand.RefCardToggle);
        }
    }

    private void ToggleSnap()
    {
        ReferenceCard card = Services.ReferenceCard;
        // Snapping can be toggled only while the card lies on the table; otherwise nothing happens
        // and the tutorial is not signalled.
        if (Use(TutorialCommand.SnapToRefToggle) && card.OnTable)
        {
            card.SnapModeEnabled = !card.SnapModeEnabled;
            Services.PuzzleController.SessionDirty = true;
            if (card.SnapModeEnabled)
            {
                AnalyticsManager.LogGameEventPuzzleTool(PuzzleTool.snap_to_preview);
            }
            Services.TutorialManager.SignalCommand(TutorialCommand.SnapToRefToggle);
        }
    }
    #endregion
}
