using System.Collections;
using System.Collections.Generic;
using CydeRio;

/// <summary>
/// The in-game tutorial: gates the puzzle's actions through the command flags of a TutorialSystem
/// while a tutorial runs, shows its steps on the registered display and hides or shows the GUI
/// panels registered by name. The running flag is the one the menu's tutorials set.
/// </summary>
public class TutorialManager
{
    private readonly TutorialSystem m_system = new TutorialSystem();
    private readonly Dictionary<string, ITutorialGui> m_guis = new Dictionary<string, ITutorialGui>();
    private ITutorialDisplay m_display;

    public bool IsTutorialRunning
    {
        get { return CydeRio.TutorialManager.IsTutorialRunning; }
        set { CydeRio.TutorialManager.IsTutorialRunning = value; }
    }

    public bool CheckCommandState(TutorialCommand cmd)
    {
        return !IsTutorialRunning || m_system.IsCommandAllowed(cmd);
    }

    public void SignalCommand(TutorialCommand cmd)
    {
        m_system.SignalPerformedCommand(cmd);
    }

    public void SignalCommand(TutorialCommand cmd, string ident)
    {
        m_system.SignalPerformedCommand(cmd, ident);
    }

    public void SignalCommand(TutorialCommand cmd, int value)
    {
        m_system.SignalPerformedCommand(cmd, value.ToString());
    }

    public void SignalCommand(TutorialCommand cmd, float value)
    {
        m_system.SignalPerformedCommand(cmd, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public void RegisterGui(string name, ITutorialGui gui)
    {
        m_guis[name] = gui;
    }

    public void SetDisplay(ITutorialDisplay display)
    {
        m_display = display;
    }

    public void ShowGui(string name, bool show)
    {
        ITutorialGui gui;
        if (m_guis.TryGetValue(name, out gui))
        {
            if (show)
            {
                gui.TutorialShow();
            }
            else
            {
                gui.TutorialHide();
            }
        }
    }

    /// <summary>
    /// Shows the step's text and waits until cmd is performed; meanwhile only cmd and the allowed
    /// commands may be done.
    /// </summary>
    public IEnumerator Step(string text, TutorialStepDisplayOption option, TutorialCommand cmd, TutorialCommand allowed)
    {
        m_display.Text = text;
        m_display.Option = option;
        m_display.Show();

        IEnumerator wait = m_system.WaitOnlyForCommand(cmd);
        bool waiting = wait.MoveNext();
        m_system.AddAllowedCommand(allowed);
        while (waiting)
        {
            yield return null;
            waiting = wait.MoveNext();
        }
    }

    /// <summary>
    /// Ends a tutorial: every action is allowed again, the display hides and the panels show.
    /// </summary>
    public void Finish()
    {
        IsTutorialRunning = false;
        m_system.SetAllCommandsAllowed(true);
        if (m_display != null)
        {
            m_display.Hide();
        }
        foreach (ITutorialGui gui in m_guis.Values)
        {
            gui.TutorialReset();
        }
    }
}
