/*
 * Resets the time scale to normal and caps the frame rate at 60.
 */
using UnityEngine;

namespace CydeRio
{
  public static class GraphicsManager
  {
    public static void Initialize()
    {
      Time.timeScale = 1.0f;
      Application.targetFrameRate = 60;
      if (ConfigurationManager.IsiPad2)
      {
        // A value of 1 makes textures use their next lower mipmap.
        QualitySettings.masterTextureLimit = 1;
      }
    }
  }

}
