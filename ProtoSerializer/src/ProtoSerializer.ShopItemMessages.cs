/*
 * Reads and writes the shop-related ProtoDataModel messages in protocol buffers wire format
 * through protobuf-net's ProtoReader and ProtoWriter. Each Write emits fields in ascending
 * field-number order and leaves out null strings and lists. Int and enum fields are always
 * emitted, and nested messages are wrapped in sub-items by calling the matching Write overload.
 * Each Read loops over field headers until the current message or sub-item ends. It creates the
 * target object on the first field, appends repeated elements to any list it already has, skips
 * unknown fields, and returns an empty instance when no field was present. Enum fields are mapped
 * by explicit number in both directions, and unknown numbers throw.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public sealed partial class ProtoSerializer : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads a StoreProductIdsMessage, where field 1 repeats product id strings and field 2 is the
    /// store type. When value is passed in non-null, the fields are merged into it instead of into
    /// a new object.
    /// </summary>
    private static global::ProtoDataModel.StoreProductIdsMessage Read(global::ProtoDataModel.StoreProductIdsMessage value, global::ProtoBuf.ProtoReader source)
    {
        // Holds the decoded store type, which is written to the message only once field 2 is read.
        global::ProtoDataModel.StoreType storeType = default(global::ProtoDataModel.StoreType);
        int field;
        // ReadFieldHeader returns 0 at the end of the message or of the current sub-item, which
        // ends the loop.
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    // Unknown field numbers are skipped, so data with fields this reader doesn't
                    // know still parses. The object is still created, so the result is never null.
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductIdsMessage(), source);
                    source.SkipField();
                    break;
                case 1: {
                    // The object is created on the first field of any kind and registered with the
                    // reader through NoteObject; every case repeats this check.
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductIdsMessage(), source);
                    var list = value.productIds;
                    // Remembers whether a list already existed: an existing list gets the new ids
                    // appended in place, and only a newly made list is assigned back.
                    var original = list;
                    if (list == null)
                    {
                        list = new global::System.Collections.Generic.List<global::System.String>();
                    }
                    // Consecutive repeated elements are read in one pass. TryReadFieldHeader
                    // consumes the next header only when it carries the same field number and
                    // leaves any other header for the outer loop. Elements separated by other
                    // fields re-enter this case and append to the same list.
                    var fieldNumber = source.FieldNumber;
                    do
                    {
                        list.Add(source.ReadString());
                    } while (source.TryReadFieldHeader(fieldNumber));
                    if (original != list) value.productIds = list;
                    break;
                }
                case 2: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductIdsMessage(), source);
                    int enumVal = source.ReadInt32();
                    // Wire numbers map explicitly: 0 is APPSTORE, 1 is PLAYSTORE and 2 is
                    // AMAZONSTORE; any other number throws instead of storing an undefined enum
                    // value.
                    switch (enumVal)
                    {
                        case 0:
                            storeType = global::ProtoDataModel.StoreType.APPSTORE;
                            break;
                        case 1:
                            storeType = global::ProtoDataModel.StoreType.PLAYSTORE;
                            break;
                        case 2:
                            storeType = global::ProtoDataModel.StoreType.AMAZONSTORE;
                            break;
                        default:
                            source.ThrowEnumException(typeof(global::ProtoDataModel.StoreType), enumVal);
                            break;
                    }
                    value.storeType = storeType;
                    break;
                }
            }
        }
        // An empty message still yields an instance whose fields keep their defaults.
        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductIdsMessage(), source);
        return value;
    }
    /// <summary>
    /// Writes a PurchasedPuzzlesMessage: each puzzle as a length-delimited field 1 sub-message,
    /// then the coin balance as field 2.
    /// </summary>
    private static void Write(global::ProtoDataModel.PurchasedPuzzlesMessage value, global::ProtoBuf.ProtoWriter dest)
    {
        // Only the exact type is accepted; a subclass instance throws instead of being written as
        // its base.
        if (value.GetType()!=typeof(global::ProtoDataModel.PurchasedPuzzlesMessage)) TypeModel.ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.PurchasedPuzzlesMessage), value.GetType());
        var puzzles = value.puzzles;
        // A null or empty list writes no field 1 at all, and reading that data back leaves puzzles
        // null on a fresh object.
        if (puzzles != null)
            foreach (var puzzle in puzzles)
            {
                // The header for field 1 with the length-delimited wire type is the byte 10, that
                // is (1 << 3) | 2.
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
                // StartSubItem and EndSubItem frame the nested puzzle with its length, and each
                // token must be ended in the order it was started.
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(puzzle, dest);
                Write(puzzle, dest);
                ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
        int newCoinsBalance = value.newCoinsBalance;
        // Written even when 0: a balance of 300 goes out as header 16, that is (2 << 3) | 0,
        // followed by the varint bytes 0xAC 0x02.
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(newCoinsBalance, dest);
    }
    /// <summary>
    /// Reads a PurchasedPuzzlesMessage; the field 1 elements are nested PuzzleMessages, each read
    /// into a fresh object inside its own sub-item.
    /// </summary>
    private static global::ProtoDataModel.PurchasedPuzzlesMessage Read(global::ProtoDataModel.PurchasedPuzzlesMessage value, global::ProtoBuf.ProtoReader source)
    {
        int field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PurchasedPuzzlesMessage(), source);
                    source.SkipField();
                    break;
                case 1: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PurchasedPuzzlesMessage(), source);
                    var list = value.puzzles;
                    var original = list;
                    if (list == null)
                    {
                        list = new global::System.Collections.Generic.List<global::ProtoDataModel.PuzzleMessage>();
                    }
                    var fieldNumber = source.FieldNumber;
                    do
                    {
                        // StartSubItem limits the reader to this element's length so the nested
                        // Read stops at its end, and EndSubItem returns to the outer message.
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
                        var item = Read(default(global::ProtoDataModel.PuzzleMessage), source);
                        ProtoBuf.ProtoReader.EndSubItem(token, source);
                        list.Add(item);
                    } while (source.TryReadFieldHeader(fieldNumber));
                    if (original != list) value.puzzles = list;
                    break;
                }
                case 2: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PurchasedPuzzlesMessage(), source);
                    // A later field 2 overwrites an earlier one, so the last value on the wire
                    // wins.
                    value.newCoinsBalance = source.ReadInt32();
                    break;
                }
            }
        }
        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PurchasedPuzzlesMessage(), source);
        return value;
    }
    /// <summary>
    /// Writes a PromoItemMessage with fields 1 to 10: id, price, descriptions, promoImage, puzzle
    /// ids, accumulatedPrice, savings, discount, startDate and subdescriptions.
    /// </summary>
    private static void Write(global::ProtoDataModel.PromoItemMessage value, global::ProtoBuf.ProtoWriter dest)
    {
        if (value.GetType()!=typeof(global::ProtoDataModel.PromoItemMessage)) TypeModel.ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.PromoItemMessage), value.GetType());
        var id = value.id;
        // A null id writes nothing, while an empty string is still written as header 10 followed
        // by length 0.
        if (id != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(id, dest);
        }
        // The int fields 2, 6, 7 and 8 are always written; a negative int32 takes ten varint bytes
        // because protocol buffers sign-extend it to 64 bits.
        int price = value.price;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(price, dest);
        var descriptions = value.descriptions;
        if (descriptions != null)
            foreach (var description in descriptions)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
                // Each description is framed separately, so every one gets its own header and
                // length prefix.
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(description, dest);
                Write(description, dest);
                ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
        var promoImage = value.promoImage;
        if (promoImage != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(promoImage, dest);
        }
        var puzzles = value.puzzles;
        // Puzzle ids are plain repeated strings, one field 5 header per id with no nesting; two
        // ids give two headers of byte 42.
        if (puzzles != null)
            foreach (var puzzle in puzzles)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
                ProtoBuf.ProtoWriter.WriteString(puzzle, dest);
            }
        int accumulatedPrice = value.accumulatedPrice;
        ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(accumulatedPrice, dest);
        int savings = value.savings;
        ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(savings, dest);
        int discount = value.discount;
        ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, dest);
        ProtoBuf.ProtoWriter.WriteInt32(discount, dest);
        // startDate is carried as a string and written only when set.
        var startDate = value.startDate;
        if (startDate != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(startDate, dest);
        }
        var subdescriptions = value.subdescriptions;
        if (subdescriptions != null)
            foreach (var subdescription in subdescriptions)
            {
                // Field 10 takes a header of byte 82, that is (10 << 3) | 2; it still fits in one
                // byte because every field number up to 15 does.
                ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(subdescription, dest);
                Write(subdescription, dest);
                ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
    }
    /// <summary>
    /// Reads a PromoItemMessage; fields may arrive in any order, and descriptions and
    /// subdescriptions are both KeyValueMessage lists read element by element.
    /// </summary>
    private static global::ProtoDataModel.PromoItemMessage Read(global::ProtoDataModel.PromoItemMessage value, global::ProtoBuf.ProtoReader source)
    {
        int field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    source.SkipField();
                    break;
                case 1: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    var text = source.ReadString();
                    // Only a non-null string replaces the current id, so an existing value is
                    // never cleared to null here.
                    if (text != null)
                        value.id = text;
                    break;
                }
                case 2: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    value.price = source.ReadInt32();
                    break;
                }
                case 3: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    var list = value.descriptions;
                    var original = list;
                    // A list is created only when the message has none yet. Reading into a message
                    // that already holds descriptions therefore adds to them instead of replacing
                    // them.
                    if (list == null)
                    {
                        list = new global::System.Collections.Generic.List<global::ProtoDataModel.KeyValueMessage>();
                    }
                    var fieldNumber = source.FieldNumber;
                    do
                    {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
                        var item = Read(default(global::ProtoDataModel.KeyValueMessage), source);
                        ProtoBuf.ProtoReader.EndSubItem(token, source);
                        list.Add(item);
                    } while (source.TryReadFieldHeader(fieldNumber));
                    if (original != list) value.descriptions = list;
                    break;
                }
                case 4: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    var text = source.ReadString();
                    if (text != null)
                        value.promoImage = text;
                    break;
                }
                case 5: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    var list = value.puzzles;
                    var original = list;
                    if (list == null)
                    {
                        list = new global::System.Collections.Generic.List<global::System.String>();
                    }
                    var fieldNumber = source.FieldNumber;
                    do
                    {
                        // Field 5 holds plain strings, so they are read directly without
                        // sub-items.
                        list.Add(source.ReadString());
                    } while (source.TryReadFieldHeader(fieldNumber));
                    if (original != list) value.puzzles = list;
                    break;
                }
                case 6: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    value.accumulatedPrice = source.ReadInt32();
                    break;
                }
                case 7: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    value.savings = source.ReadInt32();
                    break;
                }
                case 8: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    value.discount = source.ReadInt32();
                    break;
                }
                case 9: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    var text = source.ReadString();
                    if (text != null)
                        value.startDate = text;
                    break;
                }
                case 10: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
                    var list = value.subdescriptions;
                    var original = list;
                    if (list == null)
                    {
                        list = new global::System.Collections.Generic.List<global::ProtoDataModel.KeyValueMessage>();
                    }
                    var fieldNumber = source.FieldNumber;
                    do
                    {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
                        // default passes null, so every nested KeyValueMessage is a new object
                        // instead of being merged into an earlier one.
                        var item = Read(default(global::ProtoDataModel.KeyValueMessage), source);
                        ProtoBuf.ProtoReader.EndSubItem(token, source);
                        list.Add(item);
                    } while (source.TryReadFieldHeader(fieldNumber));
                    if (original != list) value.subdescriptions = list;
                    break;
                }
            }
        }
        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.PromoItemMessage(), source);
        return value;
    }
    /// <summary>
    /// Writes a CategoryMessage: the id as field 1 when set, then each name entry as a
    /// KeyValueMessage sub-item in field 2.
    /// </summary>
    private static void Write(global::ProtoDataModel.CategoryMessage value, global::ProtoBuf.ProtoWriter dest)
    {
        if (value.GetType()!=typeof(global::ProtoDataModel.CategoryMessage)) TypeModel.ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.CategoryMessage), value.GetType());
        var id = value.id;
        if (id != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(id, dest);
        }
        var names = value.names;
        if (names != null)
            foreach (var name in names)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(name, dest);
                Write(name, dest);
                ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
    }
    /// <summary>
    /// Reads a CategoryMessage; repeated name entries end up in one names list even when other
    /// fields split them.
    /// </summary>
    private static global::ProtoDataModel.CategoryMessage Read(global::ProtoDataModel.CategoryMessage value, global::ProtoBuf.ProtoReader source)
    {
        int field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.CategoryMessage(), source);
                    source.SkipField();
                    break;
                case 1: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.CategoryMessage(), source);
                    var text = source.ReadString();
                    if (text != null)
                        value.id = text;
                    break;
                }
                case 2: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.CategoryMessage(), source);
                    var list = value.names;
                    var original = list;
                    if (list == null)
                    {
                        list = new global::System.Collections.Generic.List<global::ProtoDataModel.KeyValueMessage>();
                    }
                    var fieldNumber = source.FieldNumber;
                    do
                    {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
                        var item = Read(default(global::ProtoDataModel.KeyValueMessage), source);
                        ProtoBuf.ProtoReader.EndSubItem(token, source);
                        list.Add(item);
                    } while (source.TryReadFieldHeader(fieldNumber));
                    if (original != list) value.names = list;
                    break;
                }
            }
        }
        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.CategoryMessage(), source);
        return value;
    }
    /// <summary>
    /// Writes a KeyValueMessage as two optional strings, key as field 1 and value as field 2; a
    /// null one leaves its field out.
    /// </summary>
    private static void Write(global::ProtoDataModel.KeyValueMessage value, global::ProtoBuf.ProtoWriter dest)
    {
        if (value.GetType()!=typeof(global::ProtoDataModel.KeyValueMessage)) TypeModel.ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.KeyValueMessage), value.GetType());
        var key = value.key;
        if (key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(key, dest);
        }
        var text = value.value;
        if (text != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Reads a KeyValueMessage; when a field repeats, the last string read is kept.
    /// </summary>
    private static global::ProtoDataModel.KeyValueMessage Read(global::ProtoDataModel.KeyValueMessage value, global::ProtoBuf.ProtoReader source)
    {
        int field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.KeyValueMessage(), source);
                    source.SkipField();
                    break;
                case 1: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.KeyValueMessage(), source);
                    var text = source.ReadString();
                    if (text != null)
                        value.key = text;
                    break;
                }
                case 2: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.KeyValueMessage(), source);
                    var text = source.ReadString();
                    if (text != null)
                        value.value = text;
                    break;
                }
            }
        }
        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.KeyValueMessage(), source);
        return value;
    }
    /// <summary>
    /// Writes a WrappedKeyValueMessage: its key as field 1, then its value list as repeated
    /// KeyValueMessage sub-items in field 2.
    /// </summary>
    private static void Write(global::ProtoDataModel.WrappedKeyValueMessage value, global::ProtoBuf.ProtoWriter dest)
    {
        if (value.GetType()!=typeof(global::ProtoDataModel.WrappedKeyValueMessage)) TypeModel.ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.WrappedKeyValueMessage), value.GetType());
        var key = value.key;
        if (key != null)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString(key, dest);
        }
        var values = value.value;
        // Each item goes through the KeyValueMessage overload of Write inside its own
        // length-prefixed sub-item.
        if (values != null)
            foreach (var item in values)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, dest);
                Write(item, dest);
                ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
    }
    /// <summary>
    /// Reads a WrappedKeyValueMessage; if field 2 never appears, value stays null on a new object.
    /// </summary>
    private static global::ProtoDataModel.WrappedKeyValueMessage Read(global::ProtoDataModel.WrappedKeyValueMessage value, global::ProtoBuf.ProtoReader source)
    {
        int field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.WrappedKeyValueMessage(), source);
                    source.SkipField();
                    break;
                case 1: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.WrappedKeyValueMessage(), source);
                    var text = source.ReadString();
                    if (text != null)
                        value.key = text;
                    break;
                }
                case 2: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.WrappedKeyValueMessage(), source);
                    var list = value.value;
                    var original = list;
                    if (list == null)
                    {
                        list = new global::System.Collections.Generic.List<global::ProtoDataModel.KeyValueMessage>();
                    }
                    var fieldNumber = source.FieldNumber;
                    do
                    {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
                        var item = Read(default(global::ProtoDataModel.KeyValueMessage), source);
                        ProtoBuf.ProtoReader.EndSubItem(token, source);
                        list.Add(item);
                    } while (source.TryReadFieldHeader(fieldNumber));
                    if (original != list) value.value = list;
                    break;
                }
            }
        }
        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.WrappedKeyValueMessage(), source);
        return value;
    }
    /// <summary>
    /// Writes a StoreProductContentMessage: the content type as an enum in field 1, then the
    /// quantity in field 2.
    /// </summary>
    private static void Write(global::ProtoDataModel.StoreProductContentMessage value, global::ProtoBuf.ProtoWriter dest)
    {
        if (value.GetType()!=typeof(global::ProtoDataModel.StoreProductContentMessage)) TypeModel.ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.StoreProductContentMessage), value.GetType());
        var type = value.type;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        // Types map explicitly, COINS to 0 and SILVER_COINS to 1; any other value goes to
        // ThrowEnumException.
        switch (type)
        {
            case global::ProtoDataModel.StoreProductContentType.COINS:
                ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                break;
            case global::ProtoDataModel.StoreProductContentType.SILVER_COINS:
                ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                break;
            default:
                ProtoBuf.ProtoWriter.ThrowEnumException(dest, type);
                break;
        }
        int quantity = value.quantity;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
        // Quantity is always written, even when it is 0.
        ProtoBuf.ProtoWriter.WriteInt32(quantity, dest);
    }
    /// <summary>
    /// Reads a StoreProductContentMessage; without field 1, the type keeps whatever the object
    /// already holds.
    /// </summary>
    private static global::ProtoDataModel.StoreProductContentMessage Read(global::ProtoDataModel.StoreProductContentMessage value, global::ProtoBuf.ProtoReader source)
    {
        global::ProtoDataModel.StoreProductContentType type = default(global::ProtoDataModel.StoreProductContentType);
        int field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductContentMessage(), source);
                    source.SkipField();
                    break;
                case 1: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductContentMessage(), source);
                    int enumVal = source.ReadInt32();
                    // Accepts only 0 for COINS and 1 for SILVER_COINS; any other number throws.
                    switch (enumVal)
                    {
                        case 0:
                            type = global::ProtoDataModel.StoreProductContentType.COINS;
                            break;
                        case 1:
                            type = global::ProtoDataModel.StoreProductContentType.SILVER_COINS;
                            break;
                        default:
                            source.ThrowEnumException(typeof(global::ProtoDataModel.StoreProductContentType), enumVal);
                            break;
                    }
                    // Assigned only after a valid number was mapped, so the message never holds an
                    // unmapped type.
                    value.type = type;
                    break;
                }
                case 2: {
                    if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductContentMessage(), source);
                    value.quantity = source.ReadInt32();
                    break;
                }
            }
        }
        if (value == null) ProtoBuf.ProtoReader.NoteObject(value = new global::ProtoDataModel.StoreProductContentMessage(), source);
        return value;
    }
}
