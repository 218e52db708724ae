/*
 * Converts a fixed set of message types to and from the protobuf wire format through hand-written,
 * per-type Write and Read overloads on a TypeModel subclass. Each Write rejects subclasses, then
 * emits field headers and values in field-number order, nesting child messages as length-prefixed
 * sub-items. Each Read loops over field headers until the reader reports none left. It fills the
 * instance it was given, or creates one lazily and registers it with the reader through
 * NoteObject. Nested messages and repeated fields call the matching overload for their element
 * type, so the overloads call one another recursively. Unknown field numbers are skipped rather
 * than rejected.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoDataModel;
using System;
using System.Collections.Generic;

public sealed partial class ProtoSerializer : TypeModel
{
	/// <summary>
	/// Pairs each supported type with a distinct integer key from 0 to 39, one per entry. The 40
	/// entries match the initial capacity, so filling the dictionary needs no resize. StoreType and
	/// Tag, which are used as enums below, sit at keys 34 and 35, after the message classes.
	/// </summary>
	private static readonly Dictionary<System.Type, int> knownTypes = new Dictionary<System.Type, int>(40)
	{
		{
			typeof (object),
			0
		},
		{
			typeof (ReceiptMessage),
			1
		},
		{
			typeof (RedemptionResponseMessage),
			2
		},
		{
			typeof (PuzzleMessage),
			3
		},
		{
			typeof (ErrorMessage),
			4
		},
		{
			typeof (ShopInfoMessage),
			5
		},
		{
			typeof (UserInfoMessage),
			6
		},
		{
			typeof (RegistrationResponseMessage),
			7
		},
		{
			typeof (StoreProductIdsMessage),
			8
		},
		{
			typeof (PurchasedPuzzlesMessage),
			9
		},
		{
			typeof (PromoItemMessage),
			10
		},
		{
			typeof (CategoryMessage),
			11
		},
		{
			typeof (KeyValueMessage),
			12
		},
		{
			typeof (WrappedKeyValueMessage),
			13
		},
		{
			typeof (StoreProductContentMessage),
			14
		},
		{
			typeof (StoreProductMessage),
			15
		},
		{
			typeof (StoreProductsMessage),
			16
		},
		{
			typeof (StoreProductDescriptionMessage),
			17
		},
		{
			typeof (CombinedInfoMessage),
			18
		},
		{
			typeof (BugReportMessage),
			19
		},
		{
			typeof (PuzzleSession),
			20
		},
		{
			typeof (PuzzleSessionInteractions),
			21
		},
		{
			typeof (PuzzleSave),
			22
		},
		{
			typeof (PuzzlePieceSave),
			23
		},
		{
			typeof (ReferenceCardSave),
			24
		},
		{
			typeof (PuzzlePunchRating),
			25
		},
		{
			typeof (PuzzlePunchRatings),
			26
		},
		{
			typeof (DeveloperPayloadMessage),
			27
		},
		{
			typeof (MarketingBoxMessage),
			28
		},
		{
			typeof (LinkBlockMessage),
			29
		},
		{
			typeof (LinkViewMessage),
			30
		},
		{
			typeof (RestrictedItemMessage),
			31
		},
		{
			typeof (NewsItemMessage),
			32
		},
		{
			typeof (NewsItemParagraph),
			33
		},
		{
			typeof (StoreType),
			34
		},
		{
			typeof (Tag),
			35
		},
		{
			typeof (ErrorType),
			36
		},
		{
			typeof (AuthIdType),
			37
		},
		{
			typeof (StoreProductContentType),
			38
		},
		{
			typeof (StoreProductDescriptionType),
			39
		}
	};

	/// <summary>
	/// Writes no fields at all; its only work is to throw when the value's runtime type is anything
	/// other than exactly object.
	/// </summary>
	private static void Write(object value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(object))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(object), value.GetType());
		}
	}

	/// <summary>
	/// Skips every field it meets, because a plain object has nothing to fill, so any input yields
	/// an object and the content is discarded.
	/// </summary>
	private static object Read(object value, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			if (value == null)
			{
				object created = new object();
				ProtoReader.NoteObject(created, reader);
				value = created;
			}
			reader.SkipField();
		}
		// With no fields in the input, the loop body never runs, so this is where an empty stream
		// still produces a non-null, registered instance.
		if (value == null)
		{
			object created = new object();
			ProtoReader.NoteObject(created, reader);
			value = created;
		}
		return value;
	}

	/// <summary>
	/// The exact-type check runs before any bytes are written, so a subclass throws without
	/// emitting a partial message.
	/// </summary>
	private static void Write(ReceiptMessage message, ProtoWriter writer)
	{
		if (message.GetType() != typeof(ReceiptMessage))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(ReceiptMessage), message.GetType());
		}
		// Only null is treated as absent here; an empty string is non-null and is still written
		// with its field header.
		if (message.data != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(message.data, writer);
		}
		if (message.signature != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			ProtoWriter.WriteString(message.signature, writer);
		}
		// The store type is written on every call, even for APPSTORE (0), so the receiver always
		// sees field 3; unlike the strings it has no null or default check.
		ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
		switch (message.type)
		{
		case StoreType.APPSTORE:
			ProtoWriter.WriteInt32(0, writer);
			break;
		case StoreType.PLAYSTORE:
			ProtoWriter.WriteInt32(1, writer);
			break;
		case StoreType.AMAZONSTORE:
			ProtoWriter.WriteInt32(2, writer);
			break;
		default:
			ProtoWriter.ThrowEnumException(writer, message.type);
			break;
		}
		if (message.platformUserId != null)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
			ProtoWriter.WriteString(message.platformUserId, writer);
		}
		if (message.version != null)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
			ProtoWriter.WriteString(message.version, writer);
		}
		if (message.productId != null)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
			ProtoWriter.WriteString(message.productId, writer);
		}
	}

	/// <summary>
	/// When a non-null message is passed in, decoded fields overwrite its values and fields missing
	/// from the stream keep their old values. When null is passed, an instance is created at the
	/// first field header.
	/// </summary>
	private static ReceiptMessage Read(ReceiptMessage message, ProtoReader reader)
	{
		// Holds the decoded enum between fields; it is only assigned to the message after a valid
		// raw value, since any other value throws before message.type is set.
		StoreType type = default(StoreType);
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			// The nested ifs dispatch on field number 1 to 6; any other number falls through to
			// the innermost branch, which skips it.
			if (field != 1)
			{
				if (field != 2)
				{
					if (field != 3)
					{
						if (field != 4)
						{
							if (field != 5)
							{
								if (field != 6)
								{
									// An unknown field still forces the message into existence, so
									// input made only of unknown fields returns a new, empty
									// ReceiptMessage.
									if (message == null)
									{
										ReceiptMessage created = new ReceiptMessage();
										ProtoReader.NoteObject(created, reader);
										message = created;
									}
									reader.SkipField();
									continue;
								}
								if (message == null)
								{
									ReceiptMessage created = new ReceiptMessage();
									ProtoReader.NoteObject(created, reader);
									message = created;
								}
								// A null string from the reader never clears a value; if field 6
								// appears twice, the later non-null string wins.
								string text = reader.ReadString();
								if (text != null)
								{
									message.productId = text;
								}
							}
							else
							{
								if (message == null)
								{
									ReceiptMessage created = new ReceiptMessage();
									ProtoReader.NoteObject(created, reader);
									message = created;
								}
								string text = reader.ReadString();
								if (text != null)
								{
									message.version = text;
								}
							}
						}
						else
						{
							if (message == null)
							{
								ReceiptMessage created = new ReceiptMessage();
								ProtoReader.NoteObject(created, reader);
								message = created;
							}
							string text = reader.ReadString();
							if (text != null)
							{
								message.platformUserId = text;
							}
						}
					}
					else
					{
						if (message == null)
						{
							ReceiptMessage created = new ReceiptMessage();
							ProtoReader.NoteObject(created, reader);
							message = created;
						}
						int raw = reader.ReadInt32();
						// Raw value 0 maps to APPSTORE, 1 to PLAYSTORE and 2 to AMAZONSTORE, mirroring
						// the write mapping; any other value throws rather than storing an
						// undefined enum.
						if (raw != 0)
						{
							if (raw != 1)
							{
								if (raw != 2)
								{
									reader.ThrowEnumException(typeof(StoreType), raw);
								}
								else
								{
									type = StoreType.AMAZONSTORE;
								}
							}
							else
							{
								type = StoreType.PLAYSTORE;
							}
						}
						else
						{
							type = StoreType.APPSTORE;
						}
						message.type = type;
					}
				}
				else
				{
					if (message == null)
					{
						ReceiptMessage created = new ReceiptMessage();
						ProtoReader.NoteObject(created, reader);
						message = created;
					}
					string text = reader.ReadString();
					if (text != null)
					{
						message.signature = text;
					}
				}
			}
			else
			{
				if (message == null)
				{
					ReceiptMessage created = new ReceiptMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.data = text;
				}
			}
		}
		// Reached with message still null only when the input had no fields, so the method never
		// returns null.
		if (message == null)
		{
			ReceiptMessage created = new ReceiptMessage();
			ProtoReader.NoteObject(created, reader);
			message = created;
		}
		return message;
	}

	/// <summary>
	/// Both child messages are nested as length-prefixed sub-items under wire type String, each
	/// written by the matching Write overload.
	/// </summary>
	private static void Write(RedemptionResponseMessage message, ProtoWriter writer)
	{
		if (message.GetType() != typeof(RedemptionResponseMessage))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(RedemptionResponseMessage), message.GetType());
		}
		if (message.redeemedProduct != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			// The token from StartSubItem must be passed to EndSubItem after the child's fields,
			// so that the writer can close that sub-item's length prefix.
			SubItemToken token = ProtoWriter.StartSubItem(message.redeemedProduct, writer);
			Write(message.redeemedProduct, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		// A zero balance is left out of the output, so a reader ends up with the same 0 whether
		// the balance was zero or never set.
		if (message.newCoinsBalance != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(message.newCoinsBalance, writer);
		}
		if (message.newStoreProducts != null)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
			SubItemToken token2 = ProtoWriter.StartSubItem(message.newStoreProducts, writer);
			Write(message.newStoreProducts, writer);
			ProtoWriter.EndSubItem(token2, writer);
		}
	}

	/// <summary>
	/// Dispatches with a switch instead of nested ifs but follows the same rules: lazy creation,
	/// merging into an existing instance, and skipping unknown fields.
	/// </summary>
	private static RedemptionResponseMessage Read(RedemptionResponseMessage message, ProtoReader reader)
	{
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
			{
				if (message == null)
				{
					RedemptionResponseMessage created = new RedemptionResponseMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				// The current child, possibly null, is handed to the nested Read so it can fill
				// that instance. The returned value is assigned only when it is non-null.
				StoreProductMessage existing = message.redeemedProduct;
				SubItemToken token = ProtoReader.StartSubItem(reader);
				StoreProductMessage product = Read(existing, reader);
				ProtoReader.EndSubItem(token, reader);
				if (product != null)
				{
					message.redeemedProduct = product;
				}
				break;
			}
			case 2:
				if (message == null)
				{
					RedemptionResponseMessage created = new RedemptionResponseMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				// A repeated field 2 simply overwrites, so the last balance in the stream is the
				// one kept.
				message.newCoinsBalance = reader.ReadInt32();
				break;
			case 3:
			{
				if (message == null)
				{
					RedemptionResponseMessage created = new RedemptionResponseMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				StoreProductsMessage existing = message.newStoreProducts;
				SubItemToken token = ProtoReader.StartSubItem(reader);
				StoreProductsMessage products = Read(existing, reader);
				ProtoReader.EndSubItem(token, reader);
				if (products != null)
				{
					message.newStoreProducts = products;
				}
				break;
			}
			default:
				if (message == null)
				{
					RedemptionResponseMessage created = new RedemptionResponseMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				reader.SkipField();
				break;
			}
		}
		if (message == null)
		{
			RedemptionResponseMessage created = new RedemptionResponseMessage();
			ProtoReader.NoteObject(created, reader);
			message = created;
		}
		return message;
	}

	/// <summary>
	/// Field order follows field numbers 1 to 14. The repeated fields 6, 11 and 12 emit one header
	/// per element, so none of them is written in packed form.
	/// </summary>
	private static void Write(PuzzleMessage message, ProtoWriter writer)
	{
		if (message.GetType() != typeof(PuzzleMessage))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(PuzzleMessage), message.GetType());
		}
		if (message.id != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(message.id, writer);
		}
		// Price, popularity and isLandscape are written on every call, even when they are 0 or
		// false; only discount gets a zero check.
		int price = message.price;
		ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
		ProtoWriter.WriteInt32(price, writer);
		if (message.thumbnailImage != null)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
			ProtoWriter.WriteString(message.thumbnailImage, writer);
		}
		if (message.previewImage != null)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
			ProtoWriter.WriteString(message.previewImage, writer);
		}
		if (message.fullImage != null)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
			ProtoWriter.WriteString(message.fullImage, writer);
		}
		if (message.categories != null)
		{
			// Each category string gets its own field-6 header, so a list of three names produces
			// three separate fields. An empty list writes nothing, the same as a null list.
			foreach (string item in message.categories)
			{
				ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
				ProtoWriter.WriteString(item, writer);
			}
		}
		if (message.releaseDate != null)
		{
			ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
			ProtoWriter.WriteString(message.releaseDate, writer);
		}
		int popularity = message.popularity;
		ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
		ProtoWriter.WriteInt32(popularity, writer);
		if (message.copyright != null)
		{
			ProtoWriter.WriteFieldHeader(9, WireType.String, writer);
			ProtoWriter.WriteString(message.copyright, writer);
		}
		bool isLandscape = message.isLandscape;
		ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
		ProtoWriter.WriteBoolean(isLandscape, writer);
		if (message.names != null)
		{
			foreach (KeyValueMessage name in message.names)
			{
				ProtoWriter.WriteFieldHeader(11, WireType.String, writer);
				// Each name is written as its own length-prefixed sub-message under field 11,
				// using the KeyValueMessage Write overload.
				SubItemToken token = ProtoWriter.StartSubItem(name, writer);
				Write(name, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
		}
		if (message.tags != null)
		{
			foreach (Tag tag in message.tags)
			{
				ProtoWriter.WriteFieldHeader(12, WireType.Variant, writer);
				// Same explicit mapping as StoreType: NEW is 0 and SALE is 1 on the wire; any other
				// Tag value throws instead of writing an unknown number.
				switch (tag)
				{
				case Tag.NEW:
					ProtoWriter.WriteInt32(0, writer);
					break;
				case Tag.SALE:
					ProtoWriter.WriteInt32(1, writer);
					break;
				default:
					ProtoWriter.ThrowEnumException(writer, tag);
					break;
				}
			}
		}
		// A discount of 0 is left out, so on reading, the message's existing or default discount
		// stays in place.
		int discount = message.discount;
		if (discount != 0)
		{
			ProtoWriter.WriteFieldHeader(13, WireType.Variant, writer);
			ProtoWriter.WriteInt32(discount, writer);
		}
		if (message.marketingBoxID != null)
		{
			ProtoWriter.WriteFieldHeader(14, WireType.String, writer);
			ProtoWriter.WriteString(message.marketingBoxID, writer);
		}
	}

	/// <summary>
	/// Scalars overwrite, strings overwrite only when non-null, and repeated fields append to any
	/// list the message already holds.
	/// </summary>
	private static PuzzleMessage Read(PuzzleMessage message, ProtoReader reader)
	{
		// Keeps the last decoded Tag across both the packed and the unpacked loops; each value is
		// assigned before it is added, because an unknown raw value throws first.
		Tag tag = default(Tag);
		int field;
		while ((field = reader.ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			case 1:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.id = text;
				}
				break;
			}
			case 2:
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				message.price = reader.ReadInt32();
				break;
			case 3:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.thumbnailImage = text;
				}
				break;
			}
			case 4:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.previewImage = text;
				}
				break;
			}
			case 5:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.fullImage = text;
				}
				break;
			}
			case 6:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				// The list is reused when present and created only when absent, so incoming
				// strings are appended rather than replacing earlier ones.
				List<string> categories = message.categories;
				List<string> original = categories;
				if (categories == null)
				{
					categories = new List<string>();
				}
				// The do-while consumes the current field, then keeps reading while the next
				// header has the same number. Consecutive entries are therefore gathered in one
				// pass, and a later, non-adjacent field 6 re-enters this case and appends again.
				int fieldNumber = reader.FieldNumber;
				do
				{
					categories.Add(reader.ReadString());
				}
				while (reader.TryReadFieldHeader(fieldNumber));
				// Assignment is needed only when a new list was created; an existing list was
				// already changed in place. For example, a null list plus entries "a","b" becomes
				// a new list [a,b] that is assigned, while an existing ["x"] simply grows to
				// ["x","a","b"].
				List<string> result = (original == categories) ? null : categories;
				if (result != null)
				{
					message.categories = result;
				}
				break;
			}
			case 7:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.releaseDate = text;
				}
				break;
			}
			case 8:
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				message.popularity = reader.ReadInt32();
				break;
			case 9:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.copyright = text;
				}
				break;
			}
			case 10:
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				message.isLandscape = reader.ReadBoolean();
				break;
			case 11:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				List<KeyValueMessage> names = message.names;
				List<KeyValueMessage> original = names;
				if (names == null)
				{
					names = new List<KeyValueMessage>();
				}
				int fieldNumber = reader.FieldNumber;
				do
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					// Null is passed so that every element is decoded into a fresh KeyValueMessage
					// instead of merging into an earlier one.
					KeyValueMessage keyValueMessage = Read((KeyValueMessage)null, reader);
					ProtoReader.EndSubItem(token, reader);
					names.Add(keyValueMessage);
				}
				while (reader.TryReadFieldHeader(fieldNumber));
				List<KeyValueMessage> result = (original == names) ? null : names;
				if (result != null)
				{
					message.names = result;
				}
				break;
			}
			case 12:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				List<Tag> tags = message.tags;
				List<Tag> original = tags;
				if (tags == null)
				{
					tags = new List<Tag>();
				}
				int packedRaw;
				// Tags accept both encodings. Variant wire type means one value per header, as
				// Write produces, while String wire type means a packed, length-delimited block of
				// values.
				if (reader.WireType != WireType.String)
				{
					int fieldNumber = reader.FieldNumber;
					do
					{
						// Raw 0 becomes NEW and 1 becomes SALE, matching the write mapping; any
						// other number throws, so nothing undefined is added.
						int raw = reader.ReadInt32();
						if (raw != 0)
						{
							if (raw != 1)
							{
								reader.ThrowEnumException(typeof(Tag), raw);
							}
							else
							{
								tag = Tag.SALE;
							}
						}
						else
						{
							tag = Tag.NEW;
						}
						tags.Add(tag);
					}
					while (reader.TryReadFieldHeader(fieldNumber));
				}
				else
				{
					// The packed block is one sub-item. HasSubValue stays true until its length is
					// used up, so a block holding the varints 0 and 1 appends [NEW, SALE].
					SubItemToken token = ProtoReader.StartSubItem(reader);
					while (ProtoReader.HasSubValue(WireType.Variant, reader))
					{
						packedRaw = reader.ReadInt32();
						if (packedRaw != 0)
						{
							if (packedRaw != 1)
							{
								reader.ThrowEnumException(typeof(Tag), packedRaw);
							}
							else
							{
								tag = Tag.SALE;
							}
						}
						else
						{
							tag = Tag.NEW;
						}
						tags.Add(tag);
					}
					ProtoReader.EndSubItem(token, reader);
				}
				// As with categories, only a newly created list needs assigning; an existing one
				// already holds the appended tags.
				List<Tag> result = (original == tags) ? null : tags;
				if (result != null)
				{
					message.tags = result;
				}
				break;
			}
			case 13:
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				message.discount = reader.ReadInt32();
				break;
			case 14:
			{
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				string text = reader.ReadString();
				if (text != null)
				{
					message.marketingBoxID = text;
				}
				break;
			}
			default:
				if (message == null)
				{
					PuzzleMessage created = new PuzzleMessage();
					ProtoReader.NoteObject(created, reader);
					message = created;
				}
				reader.SkipField();
				break;
			}
		}
		// Guarantees a registered, non-null PuzzleMessage even when the input contained no fields.
		if (message == null)
		{
			PuzzleMessage created = new PuzzleMessage();
			ProtoReader.NoteObject(created, reader);
			message = created;
		}
		return message;
	}
}
