using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace CydeRio
{
	/// <summary>
	/// Device services, answered by the machine the game runs on.
	/// </summary>
	public static class PuzzleNativeBindings
	{
		/// <summary>
		/// Two-letter country of the device's region settings, empty when none is set.
		/// </summary>
		public static string GetCountry()
		{
			if (CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture))
			{
				return string.Empty;
			}
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}

		/// <summary>
		/// Free bytes on the drive that holds the image cache.
		/// </summary>
		public static long GetFreeDiskspace()
		{
			string path = Path.GetFullPath(Application.temporaryCachePath);
			DriveInfo best = null;
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				string root = drive.RootDirectory.FullName;
				if (drive.IsReady && path.StartsWith(root) && (best == null || root.Length > best.RootDirectory.FullName.Length))
				{
					best = drive;
				}
			}
			return best != null ? best.AvailableFreeSpace : 0;
		}

		public static bool CanComposeMail()
		{
			return true;
		}

		/// <summary>
		/// Hands a mailto link to the system, which opens its mail program.
		/// </summary>
		public static bool OpenMailCompose(string address, string subject, string body)
		{
			Application.OpenURL("mailto:" + address + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
			return true;
		}
	}
}
