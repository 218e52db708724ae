/*
 * Holds static settings for the next puzzle session, set elsewhere. PunchID maps the piece count
 * in TargetPunch to a punch pattern name.
 */
using UnityEngine;
using ProtoDataModel;

namespace CydeRio
{
  public static class GameConfig
  {
    public static string PunchID
    {
      get
      {
        // For example, "150" gives Punch_15x10. A null or unknown count falls to the default
        // Punch_5x4.
        switch (TargetPunch)
        {
          case "20": return "Punch_5x4";
          case "100": return "Punch_13x8";
          case "150": return "Punch_15x10";
          case "200": return "Punch_17x12";
          case "300": return "Punch_20x15";
          case "500": return "Punch_25x20";
          default: return "Punch_5x4";
        }
      }
    }

    public static string TargetMotiveId;
    public static Texture2D TargetMotive = null;
    public static string TargetPunch;

    public static PuzzleMode TargetGameMode;
    public static PuzzleSessionInteractions Interactions;
  }
}
