using System;
using System.Collections;
using System.Collections.Generic;
using ProtoDataModel;
using UnityEngine;

namespace CydeRio
{
    /// <summary>
    /// Represents a visual element of a marketing box we want to show to the user.
    /// </summary>
    public class MarketingBoxViewItem
    {
        /// <summary>
        /// The type of this element.
        /// </summary>
        public MarketingBoxViewItemType Type;

        /// <summary>
        /// The data of this element. Depends on the <see cref="Type"/>.
        /// </summary>
        public string Data;

        /// <summary>
        /// The link of this element.
        /// </summary>
        public string Link;

        /// <summary>
        /// Returns true if the <see cref="Type"/> is an image.
        /// </summary>
        public bool IsImage
        {
            // Only icons and images need a cached texture before a box can be shown.
            get { return Type == MarketingBoxViewItemType.AppIcon || Type == MarketingBoxViewItemType.Image; }
        }
    }

    /// <summary>
    /// Manages the construction of marketing boxes.
    /// </summary>
    public static class MarketingBoxManager
    {
        /// <summary>
        /// A text view item type.
        /// </summary>
        public const string TYPE_TEXT = "TEXT";
        /// <summary>
        /// A button view item type.
        /// </summary>
        public const string TYPE_BUTTON = "BUTTON";
        /// <summary>
        /// An icon view item type.
        /// </summary>
        public const string TYPE_ICON = "ICON";
        /// <summary>
        /// An image view item type.
        /// </summary>
        public const string TYPE_IMAGE = "IMAGE";

        /// <summary>
        /// Downloads all the images of the given shops marketing boxes.
        /// </summary>
        /// <param name="shop">The shop to download all the marketing box images from.</param>
        public static void DownloadImages(ShopInfoMessage shop)
        {
            if (shop == null)
            {
                return;
            }

            if (shop.reusableViews == null)
            {
                return;
            }

            List<string> imageURLs = new List<string>();
            foreach (LinkViewMessage view in shop.reusableViews)
            {
                // Only icon and image views have a URL to fetch; the URL is the view item that
                // GetItem picks for the current language and country.
                if (TYPE_ICON.Equals(view.type) || TYPE_IMAGE.Equals(view.type))
                {
                    RestrictedItemMessage item = GetItem(view.viewPool);
                    if (item != null)
                    {
                        string imageURL = item.data;
                        imageURLs.Add(imageURL);
                    }
                }
            }

            // Runs on the App instance because a static class cannot start coroutines.
            App.Instance.StartCoroutine(DownloadImagesCoroutine(imageURLs));
        }

        /// <summary>
        /// Downloads the images from the given URLs.
        /// </summary>
        /// <param name="imageURLs">URLs of the images to download.</param>
        public static IEnumerator DownloadImagesCoroutine(List<string> imageURLs)
        {
            foreach (string imageURL in imageURLs)
            {
                // Images already cached are skipped, so calling this again only fetches what is
                // missing.
                if (ImageCache.Instance.IsTextureInCache(ImageCacheType.MarketingBox, imageURL))
                {
                    continue;
                }

                PuzzleContainer puzzleContainer = new PuzzleContainer(imageURL);

                // Downloads run one at a time, each waiting for the previous to finish.
                yield return ImageManager.Instance.DownloadImage(puzzleContainer, ImageCacheType.MarketingBox,
                    OnDownloadProgress, OnImageLoaded);
            }
        }

        private static void OnDownloadProgress(int percent)
        {
        }

        /// <summary>
        /// The download only serves to fill the image cache; the returned texture is destroyed
        /// right away so it does not stay in memory.
        /// </summary>
        private static void OnImageLoaded(string error, PuzzleContainer puzzle, Texture2D texture)
        {
            if (texture != null)
            {
                UnityEngine.Object.Destroy(texture);
            }
        }

        /// <summary>
        /// Builds a complete marketing box from the given puzzle.
        /// </summary>
        /// <param name="puzzle">The puzzle to use the marketing box defined by.</param>
        /// <returns>The built marketing box view items or null if there is no marketing box or the shop was not in cache.</returns>
        public static List<MarketingBoxViewItem> BuildMarketingBox(PuzzleMessage puzzle)
        {
            // Returns null when the puzzle has no box, the shop is not cached, the box is unknown,
            // any image is not yet cached, or nothing usable remains.
            if (puzzle == null || string.IsNullOrEmpty(puzzle.marketingBoxID))
            {
                return null;
            }

            ShopInfoMessage shop = PersistenceManager.Instance.LastShopInfoMessage;
            if (shop == null || shop.marketingBoxes == null || shop.reusableViews == null)
            {
                return null;
            }

            MarketingBoxMessage marketingBox = GetMarketingBox(shop, puzzle.marketingBoxID);
            if (marketingBox == null || marketingBox.linkBlocks == null)
            {
                return null;
            }

            List<MarketingBoxViewItem> viewItems = new List<MarketingBoxViewItem>();
            foreach (LinkBlockMessage linkBlock in marketingBox.linkBlocks)
            {
                // A link block whose link has no variant for the current language and country is
                // dropped with all its views.
                RestrictedItemMessage link = GetItem(linkBlock.linkPool);
                if (link == null || string.IsNullOrEmpty(link.data))
                {
                    continue;
                }

                // Every view item of one block shares that block's link.
                foreach (string viewID in linkBlock.viewIDs)
                {
                    LinkViewMessage view = GetView(shop, viewID);
                    if (view == null || view.viewPool == null)
                    {
                        continue;
                    }

                    RestrictedItemMessage viewItem = GetItem(view.viewPool);
                    if (viewItem == null)
                    {
                        continue;
                    }

                    MarketingBoxViewItem mbViewItem = new MarketingBoxViewItem();

                    //link
                    mbViewItem.Link = link.data;

                    //data
                    mbViewItem.Data = viewItem.data;

                    //type
                    string viewType = view.type;
                    // For image types the data is the URL, which is also the cache key used by
                    // DownloadImages.
                    string viewData = viewItem.data;

                    if (TYPE_TEXT.Equals(viewType))
                    {
                        mbViewItem.Type = MarketingBoxViewItemType.Text;
                    }
                    else if (TYPE_BUTTON.Equals(viewType))
                    {
                        mbViewItem.Type = MarketingBoxViewItemType.Button;
                    }
                    else if (TYPE_ICON.Equals(viewType))
                    {
                        mbViewItem.Type = MarketingBoxViewItemType.AppIcon;
                    }
                    else if (TYPE_IMAGE.Equals(viewType))
                    {
                        mbViewItem.Type = MarketingBoxViewItemType.Image;
                    }
                    else
                    {
                        // Unknown view types are skipped, not treated as errors.
                        continue;
                    }

                    if (mbViewItem.IsImage)
                    {
                        if (!ImageCache.Instance.IsTextureInCache(ImageCacheType.MarketingBox, viewData))
                        {
                            // One missing image discards the whole box rather than showing it half
                            // built; a later call can succeed once DownloadImages has cached it.
                            return null;
                        }
                    }

                    viewItems.Add(mbViewItem);
                }
            }

            if (viewItems.Count > 0)
            {
                return viewItems;
            }

            return null;
        }

        /// <summary>
        /// Gets an item matching all the requirements.
        /// </summary>
        /// <param name="items">The list of items to search the correct one in.</param>
        /// <returns>The item matching requirements or null if no item has been found.</returns>
        public static RestrictedItemMessage GetItem(List<RestrictedItemMessage> items)
        {
            if (items == null)
            {
                return null;
            }

            string language = InternationalizationManager.Language;
            string country = PuzzleNativeBindings.GetCountry();

            foreach (RestrictedItemMessage item in items)
            {
                if (item.language != null && !item.language.Equals(language, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (item.countries != null && !item.countries.Contains(country))
                {
                    continue;
                }

                return item;
            }

            return null;
        }

        /// <summary>
        /// Linear search; the first view with the ID wins when IDs are duplicated.
        /// </summary>
        private static LinkViewMessage GetView(ShopInfoMessage shop, string id)
        {
            foreach (LinkViewMessage view in shop.reusableViews)
            {
                if (view.id.Equals(id))
                {
                    return view;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search; the first box with the ID wins when IDs are duplicated.
        /// </summary>
        private static MarketingBoxMessage GetMarketingBox(ShopInfoMessage shop, string marketingBoxID)
        {
            foreach (MarketingBoxMessage box in shop.marketingBoxes)
            {
                if (box.id.Equals(marketingBoxID))
                {
                    return box;
                }
            }

            return null;
        }
    }
}
