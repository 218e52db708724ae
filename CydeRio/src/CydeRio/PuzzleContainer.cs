using System.Collections.Generic;
using ProtoDataModel;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
	/// <summary>
	/// View model of one shop item: a puzzle, a spotlight offer, a news item or a plain image URL,
	/// together with the local save game and rating of a puzzle (filled by LoadLocalData).
	/// </summary>
	public class PuzzleContainer
	{
		private string _imageURL;

		public PuzzleContainer(PuzzleMessage puzzle)
		{
			PuzzleMessage = puzzle;
		}

		public PuzzleContainer(PromoItemMessage promoItem)
		{
			PromoItemMessage = promoItem;
		}

		public PuzzleContainer(NewsItemMessage newsItem)
		{
			NewsItemMessage = newsItem;
		}

		public PuzzleContainer(string imageURL)
		{
			_imageURL = imageURL;
		}

		public PuzzleMessage PuzzleMessage { get; set; }

		public PromoItemMessage PromoItemMessage { get; private set; }

		public NewsItemMessage NewsItemMessage { get; private set; }

		public PuzzleSession Session { get; private set; }

		public PuzzleRating Rating { get; private set; }

		public List<PuzzleContainer> PuzzleContainerList { get; set; }

		public RawImage UITexture { get; set; }

		/// <summary>
		/// Reads the save game and rating of the puzzle.
		/// </summary>
		public void LoadLocalData()
		{
			Session = PuzzleSessionService.GetSession(PuzzleMessage.id);
			Rating = PuzzleRatingManager.Instance.GetRatingForPuzzle(PuzzleMessage.id);
		}

		public bool HasSaveGame
		{
			get { return Session != null; }
		}

		public string SaveGamePunch
		{
			get { return Session.puzzle.punchId; }
		}

		public void DeleteSaveGame()
		{
			PuzzleSessionService.Delete(PuzzleMessage.id);
			Session = null;
		}

		/// <summary>
		/// The server sends the full image only for puzzles the user owns.
		/// </summary>
		public bool DoesUserOwnPuzzle()
		{
			return PuzzleMessage != null && !string.IsNullOrEmpty(PuzzleMessage.fullImage);
		}

		public ImageCacheType GuessImageCacheType()
		{
			if (PuzzleMessage != null)
			{
				return ImageCacheType.Thumbnail;
			}
			if (PromoItemMessage != null || NewsItemMessage != null)
			{
				return ImageCacheType.Spotlight;
			}
			return ImageCacheType.MarketingBox;
		}

		public string ImageURL
		{
			get { return ImageManager.Instance.GetURL(this, GuessImageCacheType()); }
		}

		/// <summary>
		/// The plain image URL this container was made from, if any.
		/// </summary>
		public string URL
		{
			get { return _imageURL; }
		}

		public string StartDate
		{
			get
			{
				if (PromoItemMessage != null)
				{
					return PromoItemMessage.startDate;
				}
				return NewsItemMessage != null ? NewsItemMessage.startDate : null;
			}
		}

		public string LocalizedName
		{
			get { return GetStringFromLocalizedStringMessages(Names, string.Empty); }
		}

		public string LocalizedSubtitle
		{
			get
			{
				if (PromoItemMessage != null)
				{
					return GetStringFromLocalizedStringMessages(PromoItemMessage.subdescriptions, string.Empty);
				}
				return NewsItemMessage != null ? GetStringFromLocalizedStringMessages(NewsItemMessage.subtitles, string.Empty) : string.Empty;
			}
		}

		/// <summary>
		/// Analytics name: the English name with the id, e.g. "Wool (0)".
		/// </summary>
		public string TrackingID
		{
			get
			{
				string name = GetStringFromLocalizedStringMessages(Names, string.Empty, true);
				if (PuzzleMessage != null)
				{
					return name + " (" + PuzzleMessage.id + ")";
				}
				if (PromoItemMessage != null)
				{
					return name + " (" + PromoItemMessage.id + ")";
				}
				return NewsItemMessage != null ? name : _imageURL;
			}
		}

		private List<KeyValueMessage> Names
		{
			get
			{
				if (PuzzleMessage != null)
				{
					return PuzzleMessage.names;
				}
				if (PromoItemMessage != null)
				{
					return PromoItemMessage.descriptions;
				}
				return NewsItemMessage != null ? NewsItemMessage.titles : null;
			}
		}

		public Color TextColor
		{
			get { return BackendHelper.ParseColor(NewsItemMessage != null ? NewsItemMessage.textColor : null, Color.white); }
		}

		public Color BackgroundColor
		{
			get { return BackendHelper.ParseColor(NewsItemMessage != null ? NewsItemMessage.backgroundColor : null, Color.black); }
		}

		public int Price
		{
			get
			{
				if (PuzzleMessage != null)
				{
					return PuzzleMessage.price;
				}
				return PromoItemMessage != null ? PromoItemMessage.price : 0;
			}
		}

		private int DiscountPercent
		{
			get
			{
				if (PuzzleMessage != null)
				{
					return PuzzleMessage.discount;
				}
				return PromoItemMessage != null ? PromoItemMessage.discount : 0;
			}
		}

		public bool IsDiscounted
		{
			get { return DiscountPercent > 0; }
		}

		/// <summary>
		/// For example "30% OFF".
		/// </summary>
		public string Discount
		{
			get { return DiscountPercent + "% OFF"; }
		}

		/// <summary>
		/// The shop's ribbon: the server tagged the puzzle as new.
		/// </summary>
		public bool HasNewTag
		{
			get { return PuzzleMessage != null && PuzzleMessage.tags != null && PuzzleMessage.tags.Contains(Tag.NEW); }
		}

		/// <summary>
		/// An owned puzzle the user has never played.
		/// </summary>
		public bool IsNew
		{
			get { return PuzzleMessage != null && !PersistenceManager.Instance.DidUserPlayedPuzzle(PuzzleMessage); }
		}

		/// <summary>
		/// The text for the current language, else the English one, else the first; the fallback
		/// when there is none. englishOnly asks for the English text (analytics).
		/// </summary>
		public static string GetStringFromLocalizedStringMessages(List<KeyValueMessage> messages, string fallback = "", bool englishOnly = false)
		{
			if (messages == null || messages.Count == 0)
			{
				return fallback;
			}
			string language = englishOnly ? "en" : InternationalizationManager.Language;
			string english = null;
			foreach (KeyValueMessage message in messages)
			{
				if (language.Equals(message.key, System.StringComparison.OrdinalIgnoreCase))
				{
					return message.value;
				}
				if ("en".Equals(message.key, System.StringComparison.OrdinalIgnoreCase))
				{
					english = message.value;
				}
			}
			return english ?? messages[0].value ?? fallback;
		}
	}
}
