/*
 * Static front for one shared TutorialSystem, so game code can check and signal tutorial commands
 * without holding an instance.
 */
using System.Collections;

namespace CydeRio
{
	public static class TutorialManager
	{
		public static bool IsTutorialRunning
		{
			get
			{
				return TutorialSystem.IsTutorialRunning;
			}
			set
			{
				TutorialSystem.IsTutorialRunning = value;
			}
		}

		public static IEnumerator WaitOnlyForCommand(TutorialCommand command)
		{
			return TutorialSystem.WaitOnlyForCommand(command, null);
		}

		public static IEnumerator WaitOnlyForCommand(TutorialCommand command, string parameter)
		{
			return TutorialSystem.WaitOnlyForCommand(command, parameter);
		}

		public static bool IsWaitingForCommand(TutorialCommand command)
		{
			// Reports waiting only while a tutorial runs, unlike the TutorialSystem check, which
			// looks at the trigger mask alone.
			return IsTutorialRunning && TutorialSystem.IsWaitingForCommand(command);
		}

		public static void SignalPerformedCommand(TutorialCommand command)
		{
			TutorialSystem.SignalPerformedCommand(command);
		}

		public static void SignalPerformedCommand(TutorialCommand command, string parameter)
		{
			TutorialSystem.SignalPerformedCommand(command, parameter);
		}

		/// <summary>
		/// Ignores IsTutorialRunning, so the system's allowed mask applies even outside a tutorial.
		/// </summary>
		public static bool IsCommandForbidden(TutorialCommand command)
		{
			return TutorialSystem.IsCommandForbidden(command);
		}

		private static readonly TutorialSystem TutorialSystem = new TutorialSystem();
	}
}
