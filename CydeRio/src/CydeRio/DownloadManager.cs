/*
 * Decides which puzzles to offer for download. GetDownloadablePuzzles lists puzzles from the last
 * stored user message whose puzzle or preview image is missing from the image cache.
 * GetPuzzlesThatShouldBeDownloaded wraps that list with a LAN check, a throttle and a disk-space
 * check.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoDataModel;

namespace CydeRio
{
  public static class DownloadManager
  {
    public static List<PuzzleMessage> GetPuzzlesThatShouldBeDownloaded()
    {
      // The throttle interval is 60*60*24*7 = 604800.
      if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork &&
        PersistenceManager.Instance.ShouldDoAction("MainMenuAskForPuzzleDownload", 60 * 60 * 24 * 7))
      {
        // Integer division turns bytes into whole megabytes. For example, 5,000,000,000 bytes
        // gives 4768.
        long freeDiskSpaceInMB = PuzzleNativeBindings.GetFreeDiskspace() / 1024 / 1024;
        List<PuzzleMessage> puzzlesToDownload = GetDownloadablePuzzles();

        int numberOfPuzzle = puzzlesToDownload.Count;
        int requiredDiskSpace = numberOfPuzzle * 2; // we expect 1MB for the piece image and 1 MB for the preview per puzzle
        // For example, 30 puzzles need 60 MB and are offered only with more than 60 MB free. The
        // action date is updated only when a list is returned.
        if (numberOfPuzzle > 0 && requiredDiskSpace < freeDiskSpaceInMB)
        {
          PersistenceManager.Instance.UpdateLastDateOfAction("MainMenuAskForPuzzleDownload");
          return puzzlesToDownload;
        }
      }

      // Returns null, not an empty list, when nothing should be offered.
      return null;
    }

    public static List<PuzzleMessage> GetDownloadablePuzzles()
    {
      // A null puzzle list counts as empty, but LastUserMessage itself must be non-null.
      List<PuzzleMessage> allAvailablePuzzles = PersistenceManager.Instance.LastUserMessage.puzzles ?? new List<PuzzleMessage>();
      List<PuzzleMessage> puzzlesToDownload = new List<PuzzleMessage>();
      foreach (PuzzleMessage puzzle in allAvailablePuzzles)
      {
        PuzzleContainer puzzleContainer = new PuzzleContainer(puzzle);
        if (!ImageManager.Instance.IsTextureInCache(puzzleContainer, ImageCacheType.Puzzle) ||
          !ImageManager.Instance.IsTextureInCache(puzzleContainer, ImageCacheType.Preview))
        {
          puzzlesToDownload.Add(puzzle);
        }
      }
      return puzzlesToDownload;
    }
  }

}
