/*
 * Gates player actions during a tutorial with a bit mask of allowed commands. A coroutine can wait
 * until one chosen command, optionally with one parameter, is performed.
 */
namespace CydeRio
{
	using System.Collections;

public class TutorialSystem
{
	public TutorialSystem()
	{
	}

	private TutorialCommand allowedCommands = TutorialCommand.All;
	private TutorialCommand triggerCommands;
	private bool triggered;

	public bool IsTutorialRunning { get; set; }

	public string AllowedParameter { get; set; }

	public bool IsParameterForbidden(string name)
	{
		if(string.IsNullOrEmpty(AllowedParameter))
		{
			return false;
		}

		return !name.Equals(AllowedParameter);
	}

	public void SetAllCommandsAllowed(bool allowed)
	{
		if(allowed)
		{
			allowedCommands = TutorialCommand.All;
		}
		else
		{
			allowedCommands = TutorialCommand.None;
		}
	}

	public void AddAllowedCommand(TutorialCommand cmd)
	{
		allowedCommands |= cmd;
	}

	public void AddForbiddenCommand(TutorialCommand cmd)
	{
		allowedCommands &= ~cmd;
	}

	public bool IsCommandForbidden(TutorialCommand cmd)
	{
		return !IsCommandAllowed(cmd);
	}

	public bool IsCommandAllowed(TutorialCommand cmd)
	{
		// Every bit of cmd must be allowed, so a combined value passes only if all its parts do.
		return (allowedCommands & cmd) == cmd;
	}

	public bool IsWaitingForCommand(TutorialCommand command)
	{
		return (triggerCommands & command) == command;
	}

	public void SignalPerformedCommand(TutorialCommand command)
	{
		if(IsWaitingForCommand(command))
		{
			triggered = true;
			// Narrowed to the performed command, so after a wait on a combined value only that
			// command still counts as awaited.
			triggerCommands = command;
		}
	}

	public void SignalPerformedCommand(TutorialCommand command, string param)
	{
		if(IsWaitingForCommand(command))
		{
			// An empty AllowedParameter accepts any parameter.
			if(string.IsNullOrEmpty(AllowedParameter) || param.Equals(AllowedParameter))
			{
				triggered = true;
				triggerCommands = command;
			}
		}
	}

	/// <summary>
	/// Narrows the allowed commands to cmd and yields each frame until SignalPerformedCommand
	/// matches. The narrowed mask stays in place afterwards.
	/// </summary>
	public IEnumerator WaitOnlyForCommand(TutorialCommand cmd, string parameter = null)
	{
		allowedCommands = cmd;
		AllowedParameter = parameter;
		triggered = false;
		triggerCommands = cmd;

		while(!triggered)
		{
			yield return null;
		}
	}
}
}
