// Stand-in for the Google Play OBB downloader plug-in: expansion files in a local folder (PUZZLE_OBB_DIR), fetched from PUZZLE_OBB_SOURCE.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	// The expansion folder, or null while it cannot be had (as when storage is not mounted).
	public static string GetExpansionFilePath()
	{
		string dir = Environment.GetEnvironmentVariable("PUZZLE_OBB_DIR");
		if (string.IsNullOrEmpty(dir))
		{
			dir = Path.Combine(Application.persistentDataPath, "obb");
		}
		try
		{
			Directory.CreateDirectory(dir);
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			return null;
		}
		return dir;
	}

	// The main expansion file (main.<version>.<package>.obb) in the folder, or null if none is there.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null || !Directory.Exists(expansionFilePath))
		{
			return null;
		}
		string[] files = Directory.GetFiles(expansionFilePath, "main.*.obb");
		return files.Length > 0 ? files[0] : null;
	}

	// The store's download: a copy of the file PUZZLE_OBB_SOURCE names; without one nothing arrives.
	public static void FetchOBB()
	{
		string source = Environment.GetEnvironmentVariable("PUZZLE_OBB_SOURCE");
		string dir = GetExpansionFilePath();
		if (string.IsNullOrEmpty(source) || !File.Exists(source) || dir == null)
		{
			Debug.LogWarning("GooglePlayDownloader: no expansion file to download");
			return;
		}
		File.Copy(source, Path.Combine(dir, Path.GetFileName(source)), true);
	}
}
