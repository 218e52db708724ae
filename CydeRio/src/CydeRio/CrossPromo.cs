using UnityEngine;
using System.Security.Cryptography;
using RenmeRia;

// This script notifies the web service about application starts
// and animates the news button of the main menu when news
// are updated.

namespace CydeRio
{
  /// <summary>
  /// Only one instance survives scene loads; later copies destroy themselves in Awake.
  /// </summary>
  public class CrossPromo : MonoBehaviour
  {
    private static bool _initialized = false;

    void Awake()
    {   
      if (_initialized)
      {
        Destroy(gameObject);
        return;
      }
      _initialized = true;

      DontDestroyOnLoad(this);

      // On Android we don't always get an application pause with false,
      // so the service is notified about the app start here on Android only.
      if (Application.platform == RuntimePlatform.Android)
        OnApplicationPause(false);

      // This handler is added once, because of the _initialized guard.
      RDWebManager.OnNewsUpdated += () =>
      {
        MainMenu.Instance.AnimateNewsButton(true);
      };
    }

    void OnApplicationPause(bool pause)
    {
      RenmeRia.RDWebManager.AppID = "CydeRio";
      RenmeRia.RDWebManager.NotifyAboutAppStart(pause);
    }
  }
}
