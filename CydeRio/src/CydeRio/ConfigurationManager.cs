/*
 * Supplies environment-dependent settings. These are the backend host and port, which environment
 * variables can override; per-platform display names; server and key values chosen by the public
 * ServerType field; and screen-based device checks. Every getter recomputes on each read, so later
 * changes to ServerType or the environment show up in later reads. CommunicationManager.Initialize
 * reads the host and port only once.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Helpa.Helpers;

namespace CydeRio
{
  public static class ConfigurationManager
  {
    /// <summary>
    /// Host only; the port is added where the services are created. The environment variable
    /// PUZZLE_BACKEND_HOST, when set, names another host.
    /// </summary>
    public static string BackendServerURL
    {
      get
      {
        // A non-empty environment value overrides ServerType entirely.
        string host = System.Environment.GetEnvironmentVariable("PUZZLE_BACKEND_HOST");
        if (!string.IsNullOrEmpty(host))
          return host;
        return ChooseString("dev.puzzle-backend.example",
                            "int.puzzle-backend.example",
                            "puzzle-backend.example");
      }
    }

    /// <summary>
    /// 443, or the environment variable PUZZLE_BACKEND_PORT when set.
    /// </summary>
    public static int BackendServerPort
    {
      get
      {
        int port;
        // TryParse fails on a missing or non-numeric value. For example, "8080" gives 8080, while
        // "abc" or an unset variable gives 443.
        if (int.TryParse(System.Environment.GetEnvironmentVariable("PUZZLE_BACKEND_PORT"), out port))
          return port;
        return 443;
      }
    }

    public static string PlatformName
    {
      get
      {
        return GetPlatformString("iOS", "Google Play", "Amazon");
      }
    }

    public static string PreferredAuthenticationIdTypeName
    {
      get
      {
        return GetPlatformString("Game Center ID", "Google Play Game Service ID", "Amazon GameCircle ID");
      }
    }

    public static string GameServiceName
    {
      get
      {
        return GetPlatformString("Game Center", "Play Games", "GameCircle");
      }
    }

    /// <summary>
    /// Checks iOS, then Google Play, then Amazon. Other platforms get the otherwise value, which
    /// defaults to an empty string.
    /// </summary>
    public static string GetPlatformString(string iOS, string googlePlay, string amazon, string otherwise = "")
    {
      if (HardwareHelper.IsiOS)
        return iOS;
      else if (HardwareHelper.IsGooglePlay)
        return googlePlay;
      else if (HardwareHelper.IsAmazon)
        return amazon;
      else
        return otherwise;
    }

    /// <summary>
    /// Any ServerType other than Development or Integration yields the production value.
    /// </summary>
    private static string ChooseString(string development, string integration, string production)
    {
      if (ServerType == ServerType.Development)
        return development;
      else if (ServerType == ServerType.Integration)
        return integration;
      else
        return production;
    }

    /// <summary>
    /// Mutable and read on every ChooseString call. To change the backend host it must be set
    /// before CommunicationManager.Initialize runs.
    /// </summary>
    public static ServerType ServerType = ServerType.Production;

    public static string ApplicationVersion
    {
      get
      {
        string application_version = string.Empty;
        application_version = Application.version;
        return application_version;
      }
    }

    // true = phone; false = tablet
    public static bool IsPhone
    {
      get
      {
        // A display height under 3 inches counts as a phone. For example, 2.5 gives true and 7.9
        // gives false.
        return (HardwareHelper.DisplayHeightInInch < 3f);
      }
    }

    public static bool IsRetina
    {
      get
      {
        // Widths of 1400 pixels or more count as retina.
        return (Screen.width >= 1400f);
      }
    }

    public static bool IsiPad2
    {
      get
      {
        // Always false, so the texture-limit branch in GraphicsManager.Initialize is never taken.
        return false;
      }
    }

    public static string CountlyServer
    {
      get
      {
        return ChooseString("https://analytics-dev.puzzle-backend.example",
                            "https://analytics-dev.puzzle-backend.example",
                            "https://analytics.puzzle-backend.example");
      }
    }

    public static string CountlyKey
    {
      get
      {
        return ChooseString("COUNTLY_DEV_APP_KEY",
                            "COUNTLY_INT_APP_KEY",
                            "COUNTLY_PROD_APP_KEY");
      }
    }

    public static string PrivacyPolicyURL
    {
      get
      {
        // A German system language gets the German page. Every other language gets English.
        if (Application.systemLanguage == SystemLanguage.German)
        {
          return "https://assets.puzzle-backend.example/mobile/puzzle/privacy.html?lang=de";
        }
        else
        {
          return "https://assets.puzzle-backend.example/mobile/puzzle/privacy.html?lang=en";
        }
      }
    }
  }

}
