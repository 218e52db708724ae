/*
 * Sends analytics events and crash reports through Countly, adding segmentation from loose
 * key/value strings. The static fields hold context from the most recent game start and tutorial
 * call, and later game and tutorial events reuse it. Because of this, LogGameStarted or a tutorial
 * method that takes a name should run before the events that depend on that context. Tool use
 * during a puzzle is counted into GameConfig.Interactions by LogGameEventPuzzleTool. LogGameEvent
 * reads those counts back only when asked to log interactions. Crash reports are queued on
 * CrashReporter and sent at once.
 */
using System;
using System.Collections.Generic;
using Countly;
using ProtoDataModel;
using UnityEngine;

namespace CydeRio
{
	public static class AnalyticsManager
	{
		public const string TUTORIAL_BASIC = "v1 Basic Tutorial";

		public const string TUTORIAL_ADVANCED = "v1 Advanced Tutorial";

		public const string TUTORIAL_MAINMENU = "v1 MainMenu Tutorial";

		/// <summary>
		/// Until the first LogGameStarted call, these defaults are attached to every game event.
		/// </summary>
		private static string LastGameType = "New";

		private static string LastGamePunch = "300";

		private static string LastGamePuzzle = "wool (0)";

		/// <summary>
		/// Used as the event name for every tutorial event, so it must be set by
		/// LogTutorialStep(string, int) or LogTutorialRestart first.
		/// </summary>
		public static string LastTutorialName;

		private static CountlyManager _instance;

		public static void Initialize()
		{
			// Creates a manager only when none exists, so repeated calls add no second GameObject;
			// DontDestroyOnLoad keeps it across scene loads.
			if (CountlyManager.Instance == null)
			{
				_instance = new GameObject("CountlyManager").AddComponent<CountlyManager>();
				UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
				_instance.appHost = ConfigurationManager.CountlyServer;
				_instance.appKey = ConfigurationManager.CountlyKey;
				_instance.appVersion = ConfigurationManager.ApplicationVersion;
			}
		}

		public static void LogEvent(string eventName, params string[] parameters)
		{
			LogEventWithCount(eventName, 1L, parameters);
		}

		public static void LogEventWithCount(string eventName, long count, params string[] parameters)
		{
			Dictionary<string, string> segmentation = CreateSegmentation(parameters);
			CountlyManager.Emit(eventName, count, segmentation);
		}

		public static void LogEventWithSum(string eventName, float sum, params string[] parameters)
		{
			Dictionary<string, string> segmentation = CreateSegmentation(parameters);
			CountlyManager.Emit(eventName, 1L, sum, segmentation);
		}

		/// <summary>
		/// Reads parameters as alternating key and value and ignores an unpaired last item. For
		/// example, ["A","1","B","2","C"] gives {A:1, B:2}. A repeated key keeps its later value.
		/// </summary>
		private static Dictionary<string, string> CreateSegmentation(string[] parameters)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			for (int i = 1; i < parameters.Length; i += 2)
			{
				dictionary[parameters[i - 1]] = parameters[i];
			}
			return dictionary;
		}

		public static void LogInAppPurchase(StoreProductMessage iap)
		{
			string name = PuzzleContainer.GetStringFromLocalizedStringMessages(iap.names, string.Empty, true);
			string coins = BackendMessageHelper.GetCoins(iap);
			DateTime? firstAppStartDate = PersistenceManager.Instance.FirstAppStartDate;
			// Nothing is logged when the first start date is unknown.
			if (firstAppStartDate.HasValue)
			{
				TimeSpan timeSpan = DateTime.Now.Subtract(firstAppStartDate.Value);
				long hours = (long)timeSpan.TotalHours;
				long days = (long)timeSpan.TotalDays;
				// Months are approximated as 30-day blocks, so 65 days gives 2, and hours and days
				// are truncated whole totals.
				long months = days / 30;
				string[] parameters = new string[12] { "ID", iap.appleProductId, "Coins", coins, "Name", name, "Months", months.ToString(), "Days", days.ToString(), "Hours", hours.ToString() };
				float coinsAsInteger = BackendMessageHelper.GetCoinsAsInteger(iap, 0);
				LogEventWithSum("Bought IAP", coinsAsInteger, parameters);
				// The flag is cleared before the second event is sent, so a later purchase cannot
				// log "Bought first IAP" again.
				if (PersistenceManager.Instance.IsFirstInAppPurchase)
				{
					PersistenceManager.Instance.IsFirstInAppPurchase = false;
					LogEventWithSum("Bought first IAP", coinsAsInteger, parameters);
				}
			}
		}

		public static void LogGameStarted(string type, string punch, string puzzleID, string puzzleName)
		{
			LastGamePunch = punch;
			// Combines the name and ID into one segment value, for example "wool (0)", which is
			// the default form.
			LastGamePuzzle = puzzleName + " (" + puzzleID + ")";
			LogGameStarted(type);
		}

		public static void LogGameStarted(string type)
		{
			LastGameType = type;
			LogGameEvent("Game started", false);
		}

		/// <summary>
		/// Always attaches the last game context. The detailed tool counts from
		/// GameConfig.Interactions are added only when logInteractions is true.
		/// </summary>
		public static void LogGameEvent(string eventName, bool logInteractions)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["Type"] = LastGameType;
			dictionary["Punch"] = LastGamePunch;
			dictionary["Puzzle"] = LastGamePuzzle;
			if (logInteractions)
			{
				PuzzleSessionInteractions interactions = GameConfig.Interactions;
				// The preview value climbs one level for each counter above zero, and each level
				// is checked only if the one before passed. For example, placed 2, snap 0, used 3
				// gives "Placed on Table".
				string value = "Ignored";
				if (interactions.ToolPlacePreviewOnTable > 0)
				{
					value = "Placed on Table";
					if (interactions.ToolSnapToPreview > 0)
					{
						value = "Enabled Snap";
						if (interactions.ToolSnapToPreviewUsed > 0)
						{
							value = "Used Snap";
						}
					}
				}
				dictionary["Tool: Used Preview"] = value;
				dictionary["Tool: Moved inner pieces to dropbar"] = interactions.ToolMoveInnerPiecesToDropBar.ToString();
				dictionary["Tool: Solved border pieces"] = interactions.ToolSolveBorderPieces.ToString();
				dictionary["Tool: Solved pieces rotation"] = interactions.ToolSolvePiecesRotation.ToString();
				dictionary["Tool: Dropbar piece"] = interactions.DropBarPiece.ToString();
				dictionary["Tool: Dropbar chunk"] = interactions.DropBarChunk.ToString();
				dictionary["Tool: Dropbar piece group"] = interactions.DropBarPieceGroup.ToString();
				dictionary["Tool: Dropbar max width"] = interactions.DropBarMaxWidth.ToString();
			}
			CountlyManager.Emit(eventName, 1L, dictionary);
		}

		/// <summary>
		/// Only increments counters. Tools not listed leave the counts unchanged, and
		/// DropBarMaxWidth is never changed here.
		/// </summary>
		public static void LogGameEventPuzzleTool(PuzzleTool tool)
		{
			if (tool == PuzzleTool.place_preview_on_table)
			{
				GameConfig.Interactions.ToolPlacePreviewOnTable++;
			}
			else if (tool == PuzzleTool.snap_to_preview)
			{
				GameConfig.Interactions.ToolSnapToPreview++;
			}
			else if (tool == PuzzleTool.used_snap_to_preview)
			{
				GameConfig.Interactions.ToolSnapToPreviewUsed++;
			}
			else if (tool == PuzzleTool.move_inner_pieces_to_dropbar)
			{
				GameConfig.Interactions.ToolMoveInnerPiecesToDropBar++;
			}
			else if (tool == PuzzleTool.solve_border_pieces)
			{
				GameConfig.Interactions.ToolSolveBorderPieces++;
			}
			else if (tool == PuzzleTool.solve_pieces_rotation)
			{
				GameConfig.Interactions.ToolSolvePiecesRotation++;
			}
			else if (tool == PuzzleTool.dropbar_piece)
			{
				GameConfig.Interactions.DropBarPiece++;
			}
			else if (tool == PuzzleTool.dropbar_chunk)
			{
				GameConfig.Interactions.DropBarChunk++;
			}
			else if (tool == PuzzleTool.dropbar_piece_group)
			{
				GameConfig.Interactions.DropBarPieceGroup++;
			}
		}

		public static void LogTutorialStep(string tutorial, int step)
		{
			LastTutorialName = tutorial;
			LogTutorialStep(step);
		}

		public static void LogTutorialStep(int step)
		{
			// The step is formatted to at least two digits, so 3 becomes "Step 03" and 123 stays
			// "Step 123".
			LogTutorialEvent("Step " + step.ToString("00"));
		}

		public static void LogTutorialRestart(string tutorial)
		{
			LastTutorialName = tutorial;
			LogTutorialEvent("Restart");
		}

		public static void LogTutorialCanceled()
		{
			LogTutorialEvent("Canceled");
		}

		public static void LogTutorialEvent(string action)
		{
			// The event name is the tutorial name, and the action goes in the "Action" segment.
			LogEvent(LastTutorialName, "Action", action);
		}

		public static void LogIssue(string description, string error)
		{
			// A non-fatal issue keeps the description as the report text and the escaped error in
			// "_logs".
			CrashReporter.CountlyCrashReport report = new CrashReporter.CountlyCrashReport(FilterText(description));
			report.parameters["_logs"] = FilterText(error);
			report.parameters["_nonfatal"] = "true";
			LogCountlyCrashReport(report);
		}

		public static void LogError(string error)
		{
			CrashReporter.CountlyCrashReport report = new CrashReporter.CountlyCrashReport(FilterText(error));
			report.parameters["_nonfatal"] = "false";
			LogCountlyCrashReport(report);
		}

		private static void LogCountlyCrashReport(CrashReporter.CountlyCrashReport report)
		{
			CrashReporter.reports.Add(report);
			CountlyManager.SendReports();
		}

		/// <summary>
		/// Turns real line breaks into the literal characters \n and \r, so each value stays on one
		/// line.
		/// </summary>
		private static string FilterText(string text)
		{
			return text.Replace("\n", "\\n").Replace("\r", "\\r");
		}
	}
}
