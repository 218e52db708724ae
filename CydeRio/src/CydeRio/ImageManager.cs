/*
 * Resolves which image URL a puzzle container stands for and turns it into a texture. Every lookup
 * tries the bundled resources first. LoadTextureFromCache then falls back to the type-specific
 * disk cache, while DownloadImage goes straight to the network. A download runs on a worker thread
 * through the nested Download object, and the coroutine polls it each frame on the main thread.
 * The coroutine decodes the bytes and writes them to the cache only once decoding worked.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace CydeRio
{
	/// <summary>
	/// Finds the image URL of a container and loads it from the bundled resources, the disk cache
	/// (ImageCache) or the network.
	/// </summary>
	public class ImageManager
	{
		private static ImageManager _instance;
		/// <summary>
		/// One client is shared by every download, so connections are reused instead of being
		/// opened per image.
		/// </summary>
		private static readonly HttpClient _httpClient = new HttpClient();

		public static ImageManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ImageManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Message fields take precedence in a fixed order: puzzle, then promo, then news, then the
		/// container's plain URL. Only a puzzle message looks at the type: Preview gives
		/// previewImage, Puzzle gives fullImage and any other type gives thumbnailImage.
		/// </summary>
		public string GetURL(PuzzleContainer container, ImageCacheType type)
		{
			if (container.PuzzleMessage != null)
			{
				if (type == ImageCacheType.Preview)
				{
					return container.PuzzleMessage.previewImage;
				}
				return type == ImageCacheType.Puzzle ? container.PuzzleMessage.fullImage : container.PuzzleMessage.thumbnailImage;
			}
			if (container.PromoItemMessage != null)
			{
				return container.PromoItemMessage.promoImage;
			}
			return container.NewsItemMessage != null ? container.NewsItemMessage.newsImage : container.URL;
		}

		public bool IsTextureInCache(PuzzleContainer container, ImageCacheType type)
		{
			string url = GetURL(container, type);
			if (string.IsNullOrEmpty(url))
			{
				return false;
			}
			return ImageCache.Instance.IsTextureInResources(url) || ImageCache.Instance.IsTextureInCache(type, url);
		}

		/// <summary>
		/// Null when the image is neither bundled nor cached.
		/// </summary>
		public Texture2D LoadTextureFromCache(PuzzleContainer container, ImageCacheType type)
		{
			string url = GetURL(container, type);
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}
			if (ImageCache.Instance.IsTextureInResources(url))
			{
				return ImageCache.Instance.GetTextureFromResources(url);
			}
			return ImageCache.Instance.GetTextureFromCache(type, url);
		}

		/// <summary>
		/// Coroutine: downloads the image, reporting percent each frame, stores it in the cache and
		/// hands the texture (or an error) to onImageLoaded.
		/// </summary>
		public IEnumerator DownloadImage(PuzzleContainer container, ImageCacheType type, OnDownloadProgress onDownloadProgress, OnImageLoaded onImageLoaded)
		{
			string url = GetURL(container, type);
			if (string.IsNullOrEmpty(url))
			{
				onImageLoaded("no image url", container, null);
				yield break;
			}
			if (ImageCache.Instance.IsTextureInResources(url))
			{
				onImageLoaded(null, container, ImageCache.Instance.GetTextureFromResources(url));
				yield break;
			}

			Download download = new Download();
			// Run catches its own exceptions, so the task never faults and a failure shows only in
			// download.Error.
			Task task = Task.Run(() => download.Run(url));
			while (!task.IsCompleted)
			{
				// Percent is written by the worker thread; because it is volatile, each poll here
				// sees its latest value.
				onDownloadProgress(download.Percent);
				yield return null;
			}
			if (download.Error != null)
			{
				onImageLoaded(download.Error, container, null);
				yield break;
			}
			onDownloadProgress(100);

			// Decoded before caching, so bytes that are not a valid image are never written to the
			// cache.
			Texture2D texture = ImageCache.Instance.CreateTextureFromByteArray(download.Bytes, type == ImageCacheType.Puzzle);
			if (texture == null)
			{
				onImageLoaded("could not decode image " + url, container, null);
				yield break;
			}
			ImageCache.Instance.SaveImageToCache(type, download.Bytes, url);
			onImageLoaded(null, container, texture);
		}

		/// <summary>
		/// One HTTP download on a worker thread; Percent stays 0 when the size is unknown.
		/// </summary>
		private class Download
		{
			public volatile int Percent;
			public byte[] Bytes;
			public string Error;

			public async Task Run(string url)
			{
				try
				{
					// ResponseHeadersRead returns as soon as the headers arrive, so the body is
					// streamed and progress can be measured; a non-success status throws and ends
					// up in Error.
					using (HttpResponseMessage response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
					{
						response.EnsureSuccessStatusCode();
						long length = response.Content.Headers.ContentLength ?? 0;
						MemoryStream memory = new MemoryStream();
						using (Stream stream = await response.Content.ReadAsStreamAsync())
						{
							byte[] buffer = new byte[16384];
							int read;
							while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
							{
								memory.Write(buffer, 0, read);
								if (length > 0)
								{
									// Computed in long before the cast: with a length of 50000,
									// the first 16384-byte chunk gives 16384 * 100 / 50000 = 32.
									Percent = (int)(memory.Length * 100 / length);
								}
							}
						}
						Bytes = memory.ToArray();
					}
				}
				catch (Exception e)
				{
					Error = e.Message;
				}
			}
		}
	}
}
