/*
 * Saves downloaded image bytes as files in one folder per cache type under Unity's temporary cache
 * path, and turns those files or bundled resources into Texture2D objects. GetFilePath builds each
 * file's name from its URL, and GetFolder creates the folders the first time they are needed.
 * SaveImageToCache and CheckFreeSpace each work out how many bytes are missing and pass that to
 * DeleteFiles. DeleteFiles collects the files of all five folders and deletes the least recently
 * accessed ones first. Reading a cached file refreshes its access time, so images in use are
 * deleted last.
 */
using System.IO;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text.RegularExpressions;
namespace CydeRio
{
	public class ImageCache
  {
    /// <summary>
    /// A simple counter of texture bytes, updated through IncreaseTextureByteCounter
    /// Measured in bytes. To become Kb divide by 1024, Mb by 1048576 (1024 * 1024)
    /// </summary>
    private long textureByteCounter = 0;
    private long textureCountCounter = 0;
    /// <summary>
    /// Only the Count of this dictionary is read, in TextureCounterDescription.
    /// </summary>
    private Dictionary<int, string> loadedTextures = new Dictionary<int, string>();
    private static ImageCache instance = null;
    private ImageCache() { }
    /// <summary>
    /// The instance is created on first access; the constructor is private, so this getter is the
    /// only way to obtain it.
    /// </summary>
    public static ImageCache Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ImageCache();
            }
            return instance;
        }
    }

    /// <summary>
    /// If there is not enough space, this method deletes the oldest files.
    /// </summary>
		public void SaveImageToCache(ImageCacheType cacheType, byte[] imageData, string url)
		{
      long freeDiskspace = PuzzleNativeBindings.GetFreeDiskspace();
      // The space to reserve is at least 10 MB, or twice the image size when that is larger: a 3
      // MB image reserves 10 MB and an 8 MB image reserves 16 MB. With 4 MB free and 10 MB needed,
      // 6 MB of the oldest files are deleted.
      long imageSize = System.Math.Max(10 * 1024 * 1024, imageData.Length * 2);

      if (freeDiskspace < imageSize)
      {
        long lackingSpace = imageSize - freeDiskspace;
        DeleteFiles(lackingSpace);
      }

      // The file for this URL may itself be among the files DeleteFiles removes.
      string filePath = GetFilePath(cacheType, url);

      if (File.Exists(filePath))
      {
        File.Delete(filePath);
      }

      try
      {
        using (Stream fs = File.Open(filePath, FileMode.Create))
        {
          fs.Write(imageData, 0, imageData.Length);
          fs.Flush();
        }
      }
      catch (IOException e)
      {
        Debug.LogException(e);
      }
		}

    public void LoadedTexture(Texture texture, string info)
    {
		}

    public void DestroyingTexture(Texture texture, string info)
    {
    }
    
    public void LogLoadedTexture()
    {
    }

    public void IncreaseTextureByteCounter(long bytes)
    {
      textureByteCounter += bytes;
    }

    public string TextureCounterDescription
    {
      get
      {                   
        // Bytes are turned into KB by integer division, so anything under 1024 bytes shows as 0
        // KB.
        return
              " TOTAL SIZE=" + textureByteCounter/1024 + " KB"
          + " TOTAL #=" + textureCountCounter
          + " loadedTextures=" + loadedTextures.Count   
          + " ActivePoolSize=" + TexturePoolManager.Instance.ActivePoolSize
          + " InactivePoolSize=" + TexturePoolManager.Instance.InactivePoolSize;
      }
    }
    /// <summary>
    /// A texture with a name is reported through ErrorReportingManager but is still destroyed; a
    /// null texture is ignored.
    /// </summary>
    public static void DestroyTexture(Texture texture, bool updateCounter = true)
    {
      if (texture != null)
      {
				if (updateCounter)
				{
					Instance.DestroyingTexture(texture, "MainMenu DestroyTexture");
				}
        
				if (!string.IsNullOrEmpty(texture.name))
        {
					ErrorReportingManager.LogUnexpectedBehaviour("ImageCache.DestroyTexture() received a texture with a name", texture.name);			
        }
        UnityEngine.Object.Destroy(texture);
      }
    }

    public bool IsTextureInResources(string url)
    {
      string prefix = "file://localhost/";
      return (url.StartsWith(prefix));
    }

    public Texture2D GetTextureFromResources(string url)
		{
			Texture2D texture2D = null;
			string prefix = "file://localhost/";
			if (url.StartsWith(prefix))
			{
				// Replace removes every occurrence of the prefix, not only the one at the start.
				string path = url.Replace(prefix, string.Empty);

        if (path.Contains("Puzzle/puzzle_") && !ConfigurationManager.IsRetina)
        {
          path = path.Replace("Puzzle/puzzle_", "PuzzleNonRetina/puzzle_");
        }

        path = "OfflineData/Images/"+path;
        
				TextAsset textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;

        if (textAsset != null)
				{
          texture2D = CreateTextureFromByteArray(textAsset.bytes, false);
        
          // The asset is unloaded only after its bytes have been decoded into the new texture.
          Resources.UnloadAsset(textAsset);
          Instance.LoadedTexture(texture2D, "ImageCache GetTextureFromResources");
        }
        else
        {
          Debug.LogWarning("GetTextureFromResources textAsset is null at " + path);
        }
      }
      return texture2D;
    }

    public bool IsTextureInCache(ImageCacheType cacheType, string url)
    {
      string filePath = GetFilePath(cacheType, url);
			return File.Exists(filePath);
    }
    
    public Texture2D GetTextureFromCache(ImageCacheType cacheType, string url)
    {
      byte[] imageData = null;

			string filePath = GetFilePath(cacheType, url);
			if (File.Exists(filePath))
			{
				// The whole file is read into one array, and Convert.ToInt32 limits it to int
				// range.
				Stream fs = File.OpenRead(filePath);
				imageData = new byte[fs.Length];

				fs.Read(imageData, 0, Convert.ToInt32(fs.Length));

				fs.Close();
			}
    
      // A missing file and an empty file both return null, and neither touches the access time.
      if(imageData != null && imageData.Length > 0)
      {
        UpdateLastAccessTimeOfFile(filePath);        
        
        // Only Puzzle images get mipmaps.
        bool useMipMapping = (cacheType == ImageCacheType.Puzzle);
        Texture2D cachedTexture2D = CreateTextureFromByteArray(imageData, useMipMapping);
        
        LoadedTexture(cachedTexture2D, "ImageCache GetTextureFromCache");
        return cachedTexture2D;
      }    
      return null;
    }

    public Texture2D CreateTextureFromByteArray(byte[] imageData, bool mipMapping)
    {
			// The 8x8 size is a placeholder that LoadImage replaces with the decoded size. If the
			// result is still 8 pixels or fewer on either side, it is destroyed and null is
			// returned.
			Texture2D texture2D = new Texture2D(8, 8, TextureFormat.RGB24, mipMapping);
      
      texture2D.LoadImage(imageData);
      texture2D.wrapMode = TextureWrapMode.Clamp;
      texture2D.filterMode = FilterMode.Bilinear;
      
			if (texture2D.height > 8 && texture2D.width > 8)
			{
				
				return texture2D;
			}
			else
			{
				UnityEngine.Object.Destroy(texture2D);
        return null;
      }    
    }

    public void UpdateLastAccessTimeOfFile(string filePath)
    {
      File.SetLastAccessTime(filePath, DateTime.Now);
    }

    /// <summary>
    /// Returns false only when the cache files plus the free disk space add up to less than 100 MB.
    /// Otherwise it trims the cache to 1 GB and returns true.
    /// </summary>
    public bool CheckFreeSpace()
    {
      long bytesTakenUp = 0;

      // the app should not take more than 1GB in total

      bytesTakenUp += CheckSizeOfFolder(ImageCacheType.MarketingBox);
      bytesTakenUp += CheckSizeOfFolder(ImageCacheType.Thumbnail);
      bytesTakenUp += CheckSizeOfFolder(ImageCacheType.Spotlight);
      bytesTakenUp += CheckSizeOfFolder(ImageCacheType.Preview);
      bytesTakenUp += CheckSizeOfFolder(ImageCacheType.Puzzle);

      // check if there is not enough space on the whole device

      long freeSpace = PuzzleNativeBindings.GetFreeDiskspace();
      long combined = bytesTakenUp + freeSpace;

      // see if the minimmum needed for the app can be met
      long minFreeSpace = 100 * 1024 * 1024;
      if (combined < minFreeSpace)
      {
        return false;
      }

      int maxSize = 1024;
      // see if the max size of the app is breached
      long maxSizeOfApp = maxSize * 1024 * 1024;
      string logString =
        string.Empty + bytesTakenUp / 1024 + "KB of maximum " + maxSizeOfApp / 1024 + "KB";

      if (bytesTakenUp > maxSizeOfApp)
      {
        Debug.Log("ImageCache.CheckFreeSpace Cleaning up, because app take too much space " + logString);

        // For example, 1100 MB taken up against the 1024 MB limit deletes at least 76 MB of the
        // oldest files.
        long lackingSpace = bytesTakenUp - maxSizeOfApp;
        DeleteFiles(lackingSpace);
      }
      return true;
    }

    private void DeleteFiles(long bytesToRemove)
    {
      List<FileInfo> completeFileList = new List<FileInfo>();
      completeFileList.AddRange(GetFileInfoListOfFolder(ImageCacheType.Thumbnail));
      completeFileList.AddRange(GetFileInfoListOfFolder(ImageCacheType.Preview));
      completeFileList.AddRange(GetFileInfoListOfFolder(ImageCacheType.Puzzle));
      completeFileList.AddRange(GetFileInfoListOfFolder(ImageCacheType.Spotlight));
      completeFileList.AddRange(GetFileInfoListOfFolder(ImageCacheType.MarketingBox));

      // The sort is ascending by last access time, so index 0 is the file that has gone unused the
      // longest.
      completeFileList.Sort(CompareFileInfoByLastAccessTime);
      DeleteFiles(completeFileList, bytesToRemove);
    }

    public long DeleteFiles(List<FileInfo> fileList, long bytesToRemove)
    {      
      // Files are deleted from the front until the list is empty or the remaining count goes
      // negative. Needing 5 MB with files of 3 MB and 4 MB deletes both and returns -2 MB. The
      // list passed in is emptied as files are deleted.
      while (fileList.Count >= 1 && bytesToRemove >= 0)
      {
        FileInfo info = fileList[0];
        Debug.Log("delete =" + info.FullName); 
        bytesToRemove -= info.Length;
        File.Delete(info.FullName);
        fileList.Remove(info);
      }
      return bytesToRemove;
    }

    public int CompareFileInfoByLastAccessTime(FileInfo info1, FileInfo info2)
    {
      return info1.LastAccessTime.CompareTo(info2.LastAccessTime);
    }

    private List<FileInfo> GetFileInfoListOfFolder(ImageCacheType type)
    {
      // The folder name is the enum member's name, which is the same name GetFilePath uses.
      string folder = GetFolder(type.ToString());

      String fileSpec = "*.*";
      string[] files = Directory.GetFiles(folder, fileSpec);

      List<FileInfo> fileList = new List<FileInfo>();

      // create FileInfo objects for each file and add to list. Could cache it locally for future use
      foreach (string file in files)
      {
        FileInfo info = new FileInfo(file);
        fileList.Add(info);
      }
      return fileList;
    }

    private long CheckSizeOfFolder(ImageCacheType type)
    {
      List<FileInfo> completeFileList = GetFileInfoListOfFolder(type);

      long bytesTakenUp = 0;

      foreach (FileInfo info in completeFileList)
      {
        bytesTakenUp += info.Length;
      }

      return bytesTakenUp;
    }

    public static string GetFilePath(ImageCacheType imageCacheType, string url)
    {
      string folder = GetFolder(imageCacheType.ToString());

      string fileName = Regex.Replace(url, @"[^a-zA-Z0-9.]", string.Empty);
      return folder + fileName;
    }

    private static string GetFolder(string folderName)
    {
      // Every call checks for the folder and creates it if it is missing, so callers never need to
      // create it first.
      string folder = Application.temporaryCachePath + "/" + folderName + "/";

      if (!Directory.Exists(folder))
      {
        Directory.CreateDirectory(folder);
      }

      return folder;
    }

  }
}
