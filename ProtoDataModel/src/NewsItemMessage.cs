/*
 * Protobuf message for one news entry at tags 1 to 10: a start date, optional language and country
 * restrictions, localized titles and subtitles as KeyValueMessage lists, an image, header and body
 * paragraphs, and optional colors. The paragraph lists hold NewsItemParagraph messages, whose text
 * comes from RestrictedItemMessage pools. ToString walks the fields in declaration order and
 * delegates to each element's own ToString.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace ProtoDataModel
{
	[ProtoContract]
	public class NewsItemMessage
	{
		private string _startDate;
		private List<string> _restrictedToLanguages;
		private List<string> _restrictedToCountries;
        private List<KeyValueMessage> _titles;
        private List<KeyValueMessage> _subtitles;
		private string _newsImage;
		private List<NewsItemParagraph> _headerParagraphs;
		private List<NewsItemParagraph> _bodyParagraphs;
		private string _backgroundColor;
		private string _textColor;

		[ProtoMember(1, IsRequired = true)]
		public string startDate
		{
			get { return _startDate; }
			set { _startDate = value; }
		}

        /// <summary>
        /// Marked IsRequired false, like the countries list and both colors; ToString checks both
        /// restriction lists for null before iterating them.
        /// </summary>
        [ProtoMember(2, IsRequired = false)]
		public List<string> restrictedToLanguages
		{
			get { return _restrictedToLanguages; }
			set { _restrictedToLanguages = value; }
		}

		[ProtoMember(3, IsRequired = false)]
		public List<string> restrictedToCountries
		{
			get { return _restrictedToCountries; }
			set { _restrictedToCountries = value; }
		}

		[ProtoMember(4, IsRequired = true)]
        public List<KeyValueMessage> titles
		{
			get { return _titles; }
			set { _titles = value; }
		}

		[ProtoMember(5, IsRequired = true)]
		public List<KeyValueMessage> subtitles
		{
			get { return _subtitles; }
			set { _subtitles = value; }
		}

		[ProtoMember(6, IsRequired = true)]
		public string newsImage
		{
			get { return _newsImage; }
			set { _newsImage = value; }
		}

		[ProtoMember(7, IsRequired = true)]
		public List<NewsItemParagraph> headerParagraphs
		{
			get { return _headerParagraphs; }
			set { _headerParagraphs = value; }
		}

		[ProtoMember(8, IsRequired = true)]
		public List<NewsItemParagraph> bodyParagraphs
		{
			get { return _bodyParagraphs; }
			set { _bodyParagraphs = value; }
		}

        [ProtoMember(9, IsRequired = false)]
        public string backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

		[ProtoMember(10, IsRequired = false)]
		public string textColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}

		/// <summary>
		/// titles, subtitles, headerParagraphs and bodyParagraphs must each be non-null with at
		/// least one element, since element 0 is appended before each join loop. For example,
		/// titles [A, B] prints titles: 'A, B', and an empty titles list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("startDate: '");
			builder.Append(startDate);

            // Languages and then countries follow the start date inside the same quoted value,
            // each with a trailing space.
            if (restrictedToLanguages != null)
            {
                foreach (string language in restrictedToLanguages)
                {
                    builder.Append(language).Append(" ");
                }
            }
			if (restrictedToCountries != null)
			{
				foreach (string country in restrictedToCountries)
				{
					builder.Append(country).Append(" ");
				}
			}
			
			builder.Append("', titles: '").Append(titles[0]);
			for (int i = 1; i < titles.Count; ++i)
			{
				builder.Append(", ").Append(titles[i]);
			}
			builder.Append("', subtitles: '").Append(subtitles[0]);
			for (int i = 1; i < subtitles.Count; ++i)
			{
				builder.Append(", ").Append(subtitles[i]);
			}

			builder.Append("', newsImage: '").Append(newsImage);
			builder.Append("', headerParagraphs: '").Append(headerParagraphs[0]);
			for(int i = 1; i < headerParagraphs.Count; ++i)
			{
				builder.Append(", ").Append(headerParagraphs[i]);
			}
			builder.Append("', bodyParagraphs: '").Append(bodyParagraphs[0]);
			for (int i = 1; i < bodyParagraphs.Count; ++i)
			{
				builder.Append(", ").Append(bodyParagraphs[i]);
			}
			
			// A null color appends nothing, which leaves empty quotes.
			builder.Append("', backgroundColor: '").Append(backgroundColor);
			builder.Append("', textColor: '").Append(textColor);
			builder.Append("'");
			return builder.ToString();
		}
	}
}
