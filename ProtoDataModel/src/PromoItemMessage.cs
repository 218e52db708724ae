/*
 * Protobuf message for a promotion, with ten required fields at tags 1 to 10: an id, integer price
 * figures, localized descriptions and subdescriptions, an image, a puzzles string list and a start
 * date. ToString joins each list with comma and space, delegating to KeyValueMessage's own
 * ToString for the description entries.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace ProtoDataModel
{
	[ProtoContract]
	public class PromoItemMessage
	{
		private string _id;
		private int _price;
		private List<KeyValueMessage> _descriptions;
		private string _promoImage;
		private List<string> _puzzles;
		private int _accumulatedPrice;
		private int _savings;
		private int _discount;
		private string _startDate;
		private List<KeyValueMessage> _subdescriptions;


		[ProtoMember(1, IsRequired = true)]
		public string id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// price, accumulatedPrice, savings and discount are stored independently, and nothing in
		/// this class derives one from another.
		/// </summary>
		[ProtoMember(2, IsRequired = true)]
		public int price
		{
			get { return _price; }
			set { _price = value; }
		}

		[ProtoMember(3, IsRequired = true)]
		public List<KeyValueMessage> descriptions
		{
			get { return _descriptions; }
			set { _descriptions = value; }
		}

		[ProtoMember(4, IsRequired = true)]
		public string promoImage
		{
			get { return _promoImage; }
			set { _promoImage = value; }
		}

		[ProtoMember(5, IsRequired = true)]
		public List<string> puzzles
		{
			get { return _puzzles; }
			set { _puzzles = value; }
		}

		[ProtoMember(6, IsRequired = true)]
		public int accumulatedPrice
		{
			get { return _accumulatedPrice; }
			set { _accumulatedPrice = value; }
		}

		[ProtoMember(7, IsRequired = true)]
		public int savings
		{
			get { return _savings; }
			set { _savings = value; }
		}

		[ProtoMember(8, IsRequired = true)]
		public int discount
		{
			get { return _discount; }
			set { _discount = value; }
		}

		[ProtoMember(9, IsRequired = true)]
		public string startDate
		{
			get { return _startDate; }
			set { _startDate = value; }
		}

		[ProtoMember(10, IsRequired = true)]
		public List<KeyValueMessage> subdescriptions
		{
			get { return _subdescriptions; }
			set { _subdescriptions = value; }
		}

		/// <summary>
		/// ToString leaves out accumulatedPrice, savings and discount. descriptions, puzzles and
		/// subdescriptions must each be non-null and non-empty, because index 0 is read before each
		/// loop. For example, id p1, price 300 and puzzles [x, y] print id: 'p1', price: '300' and
		/// puzzles: 'x, y'.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("id: '");
			builder.Append(id).Append("', price: '").Append(price).Append("', descriptions: '").Append(descriptions[0]);
			for (int i = 1; i < descriptions.Count; ++i)
			{
				builder.Append(", ").Append(descriptions[i]);
			}

			builder.Append("', promoImage: '").Append(promoImage).Append("', puzzles: '").Append(puzzles[0]);
			for (int i = 1; i < puzzles.Count; ++i)
			{
				builder.Append(", ").Append(puzzles[i]);
			}

			builder.Append("', startDate: '").Append(startDate);
			builder.Append("', subdescriptions: '").Append(subdescriptions[0]);
			for (int i = 1; i < subdescriptions.Count; ++i)
			{
				builder.Append(", ").Append(subdescriptions[i]);
			}

			builder.Append("'");
			return builder.ToString();
		}
	}
}
