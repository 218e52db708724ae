/*
 * Forwards errors to AnalyticsManager at most once per distinct text. Initialize hooks
 * HandleLogMessages to Application.logMessageReceived only once. Log entries and
 * LogUnexpectedBehaviour reports both pass through WasAlreadyReported, whose dictionary keeps
 * every text seen for as long as the process runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CydeRio
{
  public static class ErrorReportingManager
  {
    private static bool _isInitialized = false;
    private static List<string> _ignoredMessages = new List<string>();
    private static Dictionary<string, int> _alreadyReportedErrors = new Dictionary<string, int>();

    public static void Initialize()
    {
      if (!_isInitialized)
      {
        _isInitialized = true;
        CreateIgnoreList();
        Application.logMessageReceived += HandleLogMessages;
      }
    }

    private static void CreateIgnoreList()
    {
      _ignoredMessages.Add("[EGL] Unable to acquire context:");
      _ignoredMessages.Add("Stale touch detected!");
    }

    public static void HandleLogMessages(string error, string stack, LogType type)
    {
      string completeMessage = error + " - " + stack;
      // Only Error and Exception entries are reported; warnings and plain logs are dropped.
      if (type == LogType.Error || type == LogType.Exception)
      {
        // The duplicate check runs before the ignore list, so ignored texts are also recorded as
        // seen.
        if (WasAlreadyReported(completeMessage))
        {
          return;
        }

        foreach (string ignoredMessage in _ignoredMessages)
        {
          if (completeMessage.Contains(ignoredMessage))
          {
            return;
          }
        }

        AnalyticsManager.LogError(completeMessage);
      }
    }

    public static void LogUnexpectedBehaviour(string description, string error)
    {
      // The key is description and error joined without a separator.
      if (WasAlreadyReported(description + error))
        return;

      AnalyticsManager.LogIssue(description, error);
    }

    /// <summary>
    /// Returns true only for texts seen before. The first time a text is seen it is recorded with
    /// the value 1 and false is returned.
    /// </summary>
    private static bool WasAlreadyReported(string error)
    {
      if (_alreadyReportedErrors.ContainsKey(error))
      {
        return true;
      }
      else
      {
        _alreadyReportedErrors.Add(error, 1);
        return false;
      }
    }
  }

}
