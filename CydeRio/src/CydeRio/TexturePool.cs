/*
 * Keeps a reference-counted pool of puzzle textures keyed by their image URL, so views showing the
 * same image share one Texture2D. Textures come in through LoadTexture, which reads the disk cache
 * or downloads, or through GetTexture, which reuses a pooled entry; both leave the entry in
 * ActivePool. Views give a use back with DeactivateTexture; at zero uses the entry moves to
 * InactivePool for reuse, or is destroyed for Spotlight images. CleanUpTexturePool trims
 * InactivePool, oldest access first, when an entry is added, and Purge destroys everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CydeRio
{
    /// <summary>
    /// One pooled texture with its URL key, the container it was loaded for and the time it was
    /// last looked up, which drives eviction.
    /// </summary>
    public class TextureInfo
    {
        /// <summary>
        /// Starts at 1 because an entry is created for the use that asked for it; GetTexture adds
        /// one per later use and DeactivateTexture takes one away.
        /// </summary>
        public int ReferenceCount = 1;
        public Texture2D Texture;
        public string Url;
        public DateTime LastAccess;
        /// <summary>
        /// Purge goes through this container to reach its UITexture before destroying the texture.
        /// </summary>
        public PuzzleContainer PuzzleContainer;
        public AbstractImageView Cell;
    }

    public class TexturePoolManager
    {
        /// <summary>
        /// Single shared instance; the pools live on it, so callers must go through Instance to
        /// share textures.
        /// </summary>
        public static TexturePoolManager Instance = new TexturePoolManager();

        /// <summary>
        /// When set, GetTexture also loads textures from the disk cache at once.
        /// </summary>
        public static bool LoadResourcesInstantaneously;

        public long textureByteCounter;
        /// <summary>
        /// URL to entry for textures with at least one use; CleanUpTexturePool never evicts these.
        /// </summary>
        public Dictionary<string, TextureInfo> ActivePool = new Dictionary<string, TextureInfo>();
        /// <summary>
        /// URL to entry for textures no view uses, kept so a later GetTexture hit avoids reloading;
        /// the methods here move an entry between the pools rather than keeping it in both.
        /// </summary>
        public Dictionary<string, TextureInfo> InactivePool = new Dictionary<string, TextureInfo>();

        /// <summary>
        /// Target for the combined count of both pools; only inactive entries are removed to meet
        /// it, so the total can stay above it when most textures are in use.
        /// </summary>
        public int limit = 100;

        public TexturePoolManager()
        {

        }

        public int ActivePoolSize
        {
            get { return ActivePool.Count; }
        }

        public int InactivePoolSize
        {
            get { return InactivePool.Count; }
        }

        /// <summary>
        /// Loads the texture from the disk cache or the network, registers it and hands it to the
        /// view; a view that has moved on to another image gives its use back.
        /// </summary>
        public void LoadTexture(AbstractImageView view, PuzzleContainer puzzleContainer)
        {
            ImageCacheType imageCacheType = puzzleContainer.GuessImageCacheType();
            // A disk-cache hit finishes within this call; otherwise the view gets its texture
            // later, from the download coroutine.
            Texture2D cached = ImageManager.Instance.LoadTextureFromCache(puzzleContainer, imageCacheType);
            if (cached != null)
            {
                OnTextureLoaded(view, puzzleContainer, cached);
                return;
            }
            // The error argument is dropped; only the texture decides what OnTextureLoaded does,
            // and a null one is passed to the view without being registered.
            App.Instance.StartCoroutine(ImageManager.Instance.DownloadImage(puzzleContainer, imageCacheType, percent => { },
                (error, container, texture) => OnTextureLoaded(view, container, texture)));
        }

        private void OnTextureLoaded(AbstractImageView view, PuzzleContainer puzzleContainer, Texture2D texture)
        {
            // Registering first gives the view one counted use before ShowTexture runs.
            if (texture != null)
            {
                RegisterTexture(puzzleContainer, texture, view);
            }
            // ShowTexture returning false means the view does not keep this image, so the use just
            // registered is handed back; a null texture was never counted and so is not
            // deactivated.
            if (!view.ShowTexture(puzzleContainer, texture) && texture != null)
            {
                DeactivateTexture(puzzleContainer);
            }
        }

        public void Purge()
        {
            PurgePool(ActivePool);
            PurgePool(InactivePool);
        }

        private void PurgePool(Dictionary<string, TextureInfo> pool)
        {
            foreach (var kvp in pool)
            {
                TextureInfo info = kvp.Value;
                // Clear our reference to texture so it can be destroyed.
                if (info.PuzzleContainer != null && info.PuzzleContainer.UITexture != null)
                {
                    info.PuzzleContainer.UITexture.texture = null;
                }

                ImageCache.DestroyTexture(kvp.Value.Texture, true);
            }
            // The dictionary is emptied after the loop, not inside it, because removing entries
            // during a foreach over a Dictionary throws.
            pool.Clear();
        }

        public Texture2D GetTexture(PuzzleContainer puzzleContainer)
        {
            ImageCacheType imageCacheType = puzzleContainer.GuessImageCacheType();
            // The URL from the guessed cache type is the pool key, so two containers resolving to
            // the same URL share one entry.
            string imageUrl = ImageManager.Instance.GetURL(puzzleContainer, imageCacheType);

            // first off check to see if its currently cached, dont bother downloading it again if so
            TextureInfo info = null;
            // Each hit counts as a new use, so a caller that gets a texture here should later call
            // DeactivateTexture once.
            if (ActivePool.TryGetValue(imageUrl, out info))
            {
                info.LastAccess = System.DateTime.Now;
                info.ReferenceCount += 1;
                return info.Texture;
            }
            else if (InactivePool.TryGetValue(imageUrl, out info))
            {
                // Moving the entry back to ActivePool protects it from eviction; its count,
                // typically 0 after deactivation, becomes 1.
                InactivePool.Remove(imageUrl);
                ActivePool[imageUrl] = info;

                info.LastAccess = System.DateTime.Now;
                info.ReferenceCount += 1;
                return info.Texture;
            }

            // Load it from our Local Image Cache.  Dont go run off to the network to get it now.
            if (TexturePoolManager.LoadResourcesInstantaneously)
            {
                // The new entry starts with ReferenceCount 1 for this caller.
                info = new TextureInfo();
                info.Texture = ImageCache.Instance.GetTextureFromCache(imageCacheType, imageUrl);
                if (info.Texture != null)
                {
                    info.Url = imageUrl;
                    info.LastAccess = System.DateTime.Now;
                    info.PuzzleContainer = puzzleContainer;
                    ActivePool[imageUrl] = info;
                    // Adding an entry can push the total over limit, so inactive entries are
                    // trimmed now.
                    CleanUpTexturePool();
                    return info.Texture;
                }
            }

            // Null means the texture is not in memory yet and the caller has to load it, for
            // example with LoadTexture.
            return null;
        }


        public void RegisterTexture(PuzzleContainer puzzleContainer, Texture2D texture, AbstractImageView cell)
        {
            ImageCacheType imageCacheType = puzzleContainer.GuessImageCacheType();
            string imageUrl = ImageManager.Instance.GetURL(puzzleContainer, imageCacheType);
            // Only logs; registration goes on either way, and IsTextureInPool also refreshes
            // LastAccess of the entry it finds.
            if (IsTextureInPool(puzzleContainer, cell))
            {
                Debug.LogWarning("TexturePool Register Texture that was already in Pool " + puzzleContainer.PuzzleMessage);
            }

            TextureInfo info = new TextureInfo();
            info.Texture = texture;
            info.Url = imageUrl;
            info.LastAccess = System.DateTime.Now;
            info.PuzzleContainer = puzzleContainer;
            // An entry already held for the url is replaced: its uses are counted on, and an
            // inactive one, which no view shows, leaves its pool with its texture destroyed.
            TextureInfo held;
            if (ActivePool.TryGetValue(imageUrl, out held))
            {
                // Example: an active entry with 2 uses is replaced by one with 1 + 2 = 3, keeping
                // the uses of views already holding it.
                info.ReferenceCount += held.ReferenceCount;
            }
            else if (InactivePool.TryGetValue(imageUrl, out held))
            {
                InactivePool.Remove(imageUrl);
                ImageCache.DestroyTexture(held.Texture, true);
            }
            ActivePool[imageUrl] = info;
            CleanUpTexturePool();
        }

        /// <summary>
        /// Evicts inactive entries until the total drops to limit. With limit 100, 103 entries and
        /// 5 inactive give diff 3, removing the 3 least recently accessed; with only 2 inactive,
        /// diff is capped at 2 and 101 entries stay; at exactly 100, diff is 0 and nothing goes.
        /// </summary>
        private void CleanUpTexturePool()
        {
            int totalCount = InactivePool.Count + ActivePool.Count;
            if (totalCount >= limit)
            {
                int diff = totalCount - limit;
                diff = Math.Min(diff, InactivePool.Count);

                for (int i = 0; i < diff; i++)
                {
                    TextureInfo lruInfo = null;
                    // Each round scans the whole inactive pool for the entry with the earliest
                    // LastAccess.
                    foreach (var kvp in InactivePool)
                    {
                        TextureInfo info = kvp.Value;
                        if (lruInfo == null)
                        {
                            lruInfo = info; // no previous guess, so this is our guess atm
                        }
                        else if (lruInfo.LastAccess.Subtract(kvp.Value.LastAccess).TotalMilliseconds > 0)
                        {
                            // Reached when the current pick was accessed after this entry, making
                            // this one older.
                            lruInfo = info;
                        }
                    }

                    if (lruInfo != null)
                    {
                        InactivePool.Remove(lruInfo.Url);
                        ImageCache.DestroyTexture(lruInfo.Texture, true);
                    }
                    else
                    {
                        Debug.Log("TexturePool DestroyedTexture could not find old texture");
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Reports whether the URL is in either pool without changing counts; a hit still refreshes
        /// LastAccess, which delays eviction of an inactive entry.
        /// </summary>
        public bool IsTextureInPool(PuzzleContainer puzzleContainer, AbstractImageView cell)
        {
            ImageCacheType imageCacheType = puzzleContainer.GuessImageCacheType();
            string imageUrl = ImageManager.Instance.GetURL(puzzleContainer, imageCacheType);

            TextureInfo info = null;
            if (ActivePool.TryGetValue(imageUrl, out info))
            {
                info.LastAccess = System.DateTime.Now;
                return true;
            }
            else if (InactivePool.TryGetValue(imageUrl, out info))
            {
                info.LastAccess = System.DateTime.Now;
                return true;
            }

            return false;
        }

        public void DeactivateTexture(PuzzleContainer puzzleContainer)
        {
            ImageCacheType imageCacheType = puzzleContainer.GuessImageCacheType();
            string imageUrl = ImageManager.Instance.GetURL(puzzleContainer, imageCacheType);

            TextureInfo info;
            // A URL not in ActivePool, including one already inactive, is ignored, so extra calls
            // cannot push a count further down.
            if (ActivePool.TryGetValue(imageUrl, out info))
            {
                info.ReferenceCount -= 1;
                if (info.ReferenceCount <= 0)
                {
                    // Spotlight textures are destroyed and forgotten as soon as unused instead of
                    // being kept for reuse.
                    if (imageCacheType == ImageCacheType.Spotlight)
                    {
                        if (info.Texture != null)
                        {
                            ImageCache.DestroyTexture(info.Texture, true);
                        }
                        ActivePool.Remove(imageUrl);
                    }
                    else
                    {
                        // No trimming happens here; InactivePool is only trimmed the next time an
                        // entry is added to ActivePool.
                        InactivePool[imageUrl] = info;
                        ActivePool.Remove(imageUrl);
                    }
                }
            }
        }

    }
}
