/*
 * Converts news items, their paragraphs and several enums to and from the protobuf-net wire
 * format, as one part of a TypeModel subclass that has a Write and Read overload per type. Each
 * message Write emits a numbered field header and then the value. Lists go out as repeated fields
 * with one header per element. Nested messages are framed by StartSubItem/EndSubItem around a
 * recursive Write, chosen by overload on the element type. Each message Read loops over field
 * headers, creates its target lazily on the first field, registers it with NoteObject, and appends
 * repeated values to any list already present. Enum overloads map each named member to a fixed
 * integer, and GetKeyImpl resolves a Type to its number through knownTypes.
 */
using System;
using System.Collections.Generic;
public sealed partial class ProtoSerializer : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes the ten NewsItemMessage fields in ascending field order, 1 to 10. A null string or
    /// null list produces no bytes at all. An empty list also produces no bytes, so the reader sees
    /// the same thing for an empty list as for a null one and leaves that field untouched.
    /// </summary>
    private static void Write(global::ProtoDataModel.NewsItemMessage obj, global::ProtoBuf.ProtoWriter writer)
    {
        // Only the exact NewsItemMessage type passes. A subclass instance could carry members this
        // method never writes, so it goes to ThrowUnexpectedSubtype instead of being written.
        if (!ReferenceEquals(obj.GetType(), typeof(global::ProtoDataModel.NewsItemMessage))) ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.NewsItemMessage), obj.GetType());
        { // startDate
            string text = obj.startDate;
            // Only null is skipped. An empty string still writes a field-1 header followed by a
            // zero-length payload, so "" and null stay distinguishable on the wire.
            if (text != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(text, writer);
            }
        }
        if(obj.restrictedToLanguages != null) { // restrictedToLanguages
            List<string> list = obj.restrictedToLanguages;
            { // restrictedToLanguages
                // Strings cannot be packed, so each element gets its own field-2 header. For
                // example, ["en","de"] becomes two consecutive field-2 entries, which the reader
                // collects back into one list.
                foreach(string item in list) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.ProtoWriter.WriteString(item, writer);
                }
            }
        }
        if(obj.restrictedToCountries != null) { // restrictedToCountries
            List<string> list = obj.restrictedToCountries;
            { // restrictedToCountries
                // Same per-element layout as the languages list, under field 3. Keeping the two
                // lists on different numbers is what lets the reader send each entry to the right
                // list.
                foreach(string item in list) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.ProtoWriter.WriteString(item, writer);
                }
            }
        }
        if(obj.titles != null) { // titles
            List<global::ProtoDataModel.KeyValueMessage> list = obj.titles;
            { // titles
                foreach(global::ProtoDataModel.KeyValueMessage item in list) {
                    // Nested messages use WireType.String, which is length-delimited. The token
                    // from StartSubItem lets EndSubItem fill in the length once the nested Write
                    // has produced the body. So StartSubItem, Write and EndSubItem must stay
                    // paired and in this order.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                    // Overload resolution on the element type picks the KeyValueMessage writer.
                    // The nested body is written with its own field numbers, starting again from
                    // its own numbering.
                    Write(item, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        if(obj.subtitles != null) { // subtitles
            List<global::ProtoDataModel.KeyValueMessage> list = obj.subtitles;
            { // subtitles
                foreach(global::ProtoDataModel.KeyValueMessage item in list) {
                    // Subtitles use the same element type and framing as titles and differ only in
                    // field number 5. Swapping the two numbers would swap titles and subtitles on
                    // read.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                    Write(item, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        if(obj.newsImage != null) { // newsImage
            string text = obj.newsImage;
            if (text != null) {
                // Written only when newsImage is non-null. It is a single string like startDate,
                // so a reader keeps just the last value it sees.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(text, writer);
            }
        }
        if(obj.headerParagraphs != null) { // headerParagraphs
            List<global::ProtoDataModel.NewsItemParagraph> list = obj.headerParagraphs;
            { // headerParagraphs
                foreach(global::ProtoDataModel.NewsItemParagraph item in list) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                    // Each paragraph goes through the NewsItemParagraph overload defined below.
                    // That overload nests RestrictedItemMessage entries of its own, so a news item
                    // reaches three levels of length-delimited framing.
                    Write(item, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        if(obj.bodyParagraphs != null) { // bodyParagraphs
            List<global::ProtoDataModel.NewsItemParagraph> list = obj.bodyParagraphs;
            { // bodyParagraphs
                foreach(global::ProtoDataModel.NewsItemParagraph item in list) {
                    // Body paragraphs share the element type of the header paragraphs. Only field
                    // number 8, versus 7, keeps the two lists apart when read back.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                    Write(item, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        { // backgroundColor
            string text = obj.backgroundColor;
            if (text != null) {
                // Fields 9 and 10 follow the same null-skip rule as field 1: an empty string is
                // still written, and null writes nothing.
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(text, writer);
            }
        }
        { // textColor
            string text = obj.textColor;
            if (text != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(text, writer);
            }
        }
    }
    /// <summary>
    /// Rebuilds a NewsItemMessage from the current message or sub-item. A non-null obj is merged
    /// into: its lists grow and its strings are overwritten. A null obj is created on demand.
    /// Fields may arrive in any order and may repeat. The method never returns null.
    /// </summary>
    private static global::ProtoDataModel.NewsItemMessage Read(global::ProtoDataModel.NewsItemMessage obj, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        // ReadFieldHeader yields 0 at the end of the input, or at the end of the sub-item the
        // caller opened with StartSubItem. That lets this one loop serve both top-level and nested
        // reads.
        while ((field = reader.ReadFieldHeader()) > 0) switch(field) {
            case 1: // startDate
            {
                // The object is created only once a field shows up. NoteObject registers the new
                // instance with the reader before any of its fields are filled in. Every case
                // repeats this step because any field may be the first one seen.
                if (obj == null) { // startDate
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // startDate
                    obj = created;
                }
                string text = reader.ReadString();
                // A repeated field 1 overwrites the earlier value. If two startDate entries
                // arrive, the one read last is kept.
                if (text != null) obj.startDate = text;
                break;
            }
            case 2: // restrictedToLanguages
            {
                if (obj == null) { // restrictedToLanguages
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // restrictedToLanguages
                    obj = created;
                }
                // When the object already holds a list, whether from a merge target or an earlier
                // run of field 2 split by other fields, items are appended to it in place. Only a
                // newly made list is assigned back. For example, an existing ["en"] plus wire
                // entries "fr" and "de" gives ["en","fr","de"].
                List<string> original = obj.restrictedToLanguages, list = original;
                if(list == null) list = new List<string>();
                // The outer loop has already consumed the first header. TryReadFieldHeader
                // consumes the next header only if it carries the same field number, so a run of
                // consecutive entries is drained here. For headers 2, 2, 3, this loop adds two
                // items, and field 3 is left for the outer ReadFieldHeader.
                do {
                    list.Add(reader.ReadString());
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.restrictedToLanguages = list;
                break;
            }
            case 3: // restrictedToCountries
            {
                if (obj == null) { // restrictedToCountries
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // restrictedToCountries
                    obj = created;
                }
                List<string> original = obj.restrictedToCountries, list = original;
                if(list == null) list = new List<string>();
                do {
                    list.Add(reader.ReadString());
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.restrictedToCountries = list;
                break;
            }
            case 4: // titles
            {
                if (obj == null) { // titles
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // titles
                    obj = created;
                }
                List<global::ProtoDataModel.KeyValueMessage> original = obj.titles, list = original;
                if(list == null) list = new List<global::ProtoDataModel.KeyValueMessage>();
                do {
                    // StartSubItem reads the length prefix and limits the reader to that many
                    // bytes. Passing default means no existing instance is merged, so each entry
                    // becomes its own KeyValueMessage. EndSubItem then restores the outer limit
                    // and checks that the nested read ended where the length said.
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var item = Read(default(global::ProtoDataModel.KeyValueMessage), reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    list.Add(item);
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.titles = list;
                break;
            }
            case 5: // subtitles
            {
                if (obj == null) { // subtitles
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // subtitles
                    obj = created;
                }
                List<global::ProtoDataModel.KeyValueMessage> original = obj.subtitles, list = original;
                if(list == null) list = new List<global::ProtoDataModel.KeyValueMessage>();
                do {
                    // Same framing as titles, for field 5. Entries keep the order they had on the
                    // wire.
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var item = Read(default(global::ProtoDataModel.KeyValueMessage), reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    list.Add(item);
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.subtitles = list;
                break;
            }
            case 6: // newsImage
            {
                if (obj == null) { // newsImage
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // newsImage
                    obj = created;
                }
                string text = reader.ReadString();
                if (text != null) obj.newsImage = text;
                break;
            }
            case 7: // headerParagraphs
            {
                if (obj == null) { // headerParagraphs
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // headerParagraphs
                    obj = created;
                }
                // Header paragraphs are told apart from body paragraphs only by field number 7
                // versus 8. Both are read through the NewsItemParagraph overload below.
                List<global::ProtoDataModel.NewsItemParagraph> original = obj.headerParagraphs, list = original;
                if(list == null) list = new List<global::ProtoDataModel.NewsItemParagraph>();
                do {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var item = Read(default(global::ProtoDataModel.NewsItemParagraph), reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    list.Add(item);
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.headerParagraphs = list;
                break;
            }
            case 8: // bodyParagraphs
            {
                if (obj == null) { // bodyParagraphs
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // bodyParagraphs
                    obj = created;
                }
                List<global::ProtoDataModel.NewsItemParagraph> original = obj.bodyParagraphs, list = original;
                if(list == null) list = new List<global::ProtoDataModel.NewsItemParagraph>();
                do {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    // Each body paragraph is read into a fresh instance inside its own length
                    // limit. It is added to the list only after EndSubItem succeeds.
                    var item = Read(default(global::ProtoDataModel.NewsItemParagraph), reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    list.Add(item);
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.bodyParagraphs = list;
                break;
            }
            case 9: // backgroundColor
            {
                if (obj == null) { // backgroundColor
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // backgroundColor
                    obj = created;
                }
                string text = reader.ReadString();
                if (text != null) obj.backgroundColor = text;
                break;
            }
            case 10: // textColor
            {
                if (obj == null) { // textColor
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // textColor
                    obj = created;
                }
                string text = reader.ReadString();
                if (text != null) obj.textColor = text;
                break;
            }
            // Field numbers outside 1–10 are passed over with SkipField, which uses the header's
            // wire type to know how many bytes to skip. The object is still created, so input
            // holding only unknown fields yields an empty instance rather than null.
            default:
                if(obj == null) { // (nil)
                    var created = new global::ProtoDataModel.NewsItemMessage();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // (nil)
                    obj = created;
                }
                reader.SkipField();
                break;
        }
        // Reached with obj still null only when no field was read at all. One example is a
        // zero-length sub-item for a nested news item. Creating it here keeps the non-null return
        // promise.
        if(obj == null) { // (nil)
            var created = new global::ProtoDataModel.NewsItemMessage();
            global::ProtoBuf.ProtoReader.NoteObject(created, reader); // (nil)
            obj = created;
        }
        return obj;
    }
    /// <summary>
    /// Writes a paragraph as field 1 (text pool entries), field 2 (type), field 3 (styles) and
    /// field 4 (link pool entries). The two pools hold the same element type and are framed as
    /// nested sub-items. Null members and empty lists write nothing.
    /// </summary>
    private static void Write(global::ProtoDataModel.NewsItemParagraph obj, global::ProtoBuf.ProtoWriter writer)
    {
        // Rejects subclasses in the same way as the news item writer, by comparing the runtime
        // type with NewsItemParagraph exactly.
        if (!ReferenceEquals(obj.GetType(), typeof(global::ProtoDataModel.NewsItemParagraph))) ThrowUnexpectedSubtype(typeof(global::ProtoDataModel.NewsItemParagraph), obj.GetType());
        if(obj.textPool != null) { // textPool
            List<global::ProtoDataModel.RestrictedItemMessage> list = obj.textPool;
            { // textPool
                foreach(global::ProtoDataModel.RestrictedItemMessage item in list) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                    // Resolves to the RestrictedItemMessage overload of Write. That body is
                    // length-prefixed through the token obtained just above.
                    Write(item, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
        { // type
            string text = obj.type;
            if (text != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
                global::ProtoBuf.ProtoWriter.WriteString(text, writer);
            }
        }
        if(obj.styles != null) { // styles
            List<string> list = obj.styles;
            { // styles
                foreach(string item in list) {
                    // Each style is a separate field-3 entry. On read, consecutive ones are
                    // drained into the styles list by the TryReadFieldHeader loop.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.ProtoWriter.WriteString(item, writer);
                }
            }
        }
        if(obj.linkPool != null) { // linkPool
            List<global::ProtoDataModel.RestrictedItemMessage> list = obj.linkPool;
            { // linkPool
                foreach(global::ProtoDataModel.RestrictedItemMessage item in list) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                    // Link pool entries are framed exactly like text pool entries. Field number 4,
                    // rather than 1, is what routes them to linkPool on read.
                    Write(item, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
            }
        }
    }
    /// <summary>
    /// Mirrors the news item reader for paragraphs. It creates lazily with NoteObject, appends to
    /// existing lists, overwrites the single type string with the last value, skips unknown fields,
    /// and always returns an instance.
    /// </summary>
    private static global::ProtoDataModel.NewsItemParagraph Read(global::ProtoDataModel.NewsItemParagraph obj, global::ProtoBuf.ProtoReader reader)
    {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) switch(field) {
            case 1: // textPool
            {
                if (obj == null) { // textPool
                    var created = new global::ProtoDataModel.NewsItemParagraph();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // textPool
                    obj = created;
                }
                // A text pool already present on a merged object is extended, not replaced. A
                // newly made list is attached only when the object had none.
                List<global::ProtoDataModel.RestrictedItemMessage> original = obj.textPool, list = original;
                if(list == null) list = new List<global::ProtoDataModel.RestrictedItemMessage>();
                do {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    // Each text pool entry is read into a fresh RestrictedItemMessage within the
                    // length limit set by StartSubItem.
                    var item = Read(default(global::ProtoDataModel.RestrictedItemMessage), reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    list.Add(item);
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.textPool = list;
                break;
            }
            case 2: // type
            {
                if (obj == null) { // type
                    var created = new global::ProtoDataModel.NewsItemParagraph();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // type
                    obj = created;
                }
                string text = reader.ReadString();
                // If field 2 repeats, the last type string read wins.
                if (text != null) obj.type = text;
                break;
            }
            case 3: // styles
            {
                if (obj == null) { // styles
                    var created = new global::ProtoDataModel.NewsItemParagraph();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // styles
                    obj = created;
                }
                List<string> original = obj.styles, list = original;
                if(list == null) list = new List<string>();
                do {
                    // Styles are plain strings and need no sub-item framing. Each ReadString
                    // consumes one length-prefixed value for the header already read.
                    list.Add(reader.ReadString());
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.styles = list;
                break;
            }
            case 4: // linkPool
            {
                if (obj == null) { // linkPool
                    var created = new global::ProtoDataModel.NewsItemParagraph();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // linkPool
                    obj = created;
                }
                List<global::ProtoDataModel.RestrictedItemMessage> original = obj.linkPool, list = original;
                if(list == null) list = new List<global::ProtoDataModel.RestrictedItemMessage>();
                do {
                    global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    // Link pool entries use the same nested read as text pool entries. Only the
                    // case label decides which list they join.
                    var item = Read(default(global::ProtoDataModel.RestrictedItemMessage), reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    list.Add(item);
                } while (reader.TryReadFieldHeader(reader.FieldNumber));
                if(!ReferenceEquals(original, list)) obj.linkPool = list;
                break;
            }
            default:
                if(obj == null) { // (nil)
                    var created = new global::ProtoDataModel.NewsItemParagraph();
                    global::ProtoBuf.ProtoReader.NoteObject(created, reader); // (nil)
                    obj = created;
                }
                // Unknown paragraph fields are skipped by wire type. Known fields that come later
                // in the same paragraph are still read.
                reader.SkipField();
                break;
        }
        if(obj == null) { // (nil)
            var created = new global::ProtoDataModel.NewsItemParagraph();
            // An empty paragraph sub-item ends the loop at once. This creation keeps the return
            // value non-null.
            global::ProtoBuf.ProtoReader.NoteObject(created, reader); // (nil)
            obj = created;
        }
        return obj;
    }
    private static void Write(global::ProtoDataModel.StoreType obj, global::ProtoBuf.ProtoWriter writer)
    {
        // Enum writers emit their own field header, numbered 1, followed by a varint. The numbers
        // come from the case mapping, not from the C# numeric value of the member. Here APPSTORE
        // is 0, PLAYSTORE is 1 and AMAZONSTORE is 2.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(obj) {
            case global::ProtoDataModel.StoreType.APPSTORE:
                global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                break;
            case global::ProtoDataModel.StoreType.PLAYSTORE:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                break;
            case global::ProtoDataModel.StoreType.AMAZONSTORE:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                break;
            default:
                // Any value outside the three named members, such as a cast from an unlisted
                // integer, goes to ThrowEnumException instead of being written.
                global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                break;
        }
    }
    /// <summary>
    /// Reads only the varint. Unlike Write, it consumes no field header, so the caller must already
    /// be positioned on the value. For a known number, the incoming obj is replaced. For example,
    /// wire value 2 yields AMAZONSTORE.
    /// </summary>
    private static global::ProtoDataModel.StoreType Read(global::ProtoDataModel.StoreType obj, global::ProtoBuf.ProtoReader reader)
    {
        int value = reader.ReadInt32();
        switch(value) {
            case 0: obj = global::ProtoDataModel.StoreType.APPSTORE; break;
            case 1: obj = global::ProtoDataModel.StoreType.PLAYSTORE; break;
            case 2: obj = global::ProtoDataModel.StoreType.AMAZONSTORE; break;
            default:
                // Numbers other than 0–2, including negative ones read as Int32, go to
                // ThrowEnumException with the enum type and the raw value.
                reader.ThrowEnumException(typeof(global::ProtoDataModel.StoreType), value);
                break;
        }
        return obj;
    }
    /// <summary>
    /// Tag has two wire values: 0 for NEW and 1 for SALE. Any other value throws when
    /// writing.
    /// </summary>
    private static void Write(global::ProtoDataModel.Tag obj, global::ProtoBuf.ProtoWriter writer)
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(obj) {
            case global::ProtoDataModel.Tag.NEW:
                global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                break;
            case global::ProtoDataModel.Tag.SALE:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                break;
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                break;
        }
    }
    private static global::ProtoDataModel.Tag Read(global::ProtoDataModel.Tag obj, global::ProtoBuf.ProtoReader reader)
    {
        // The value is mapped by case, so wire 1 always reads as SALE whatever numeric value SALE
        // has in C#. Wire 2 or above goes to ThrowEnumException.
        int value = reader.ReadInt32();
        switch(value) {
            case 0: obj = global::ProtoDataModel.Tag.NEW; break;
            case 1: obj = global::ProtoDataModel.Tag.SALE; break;
            default:
                reader.ThrowEnumException(typeof(global::ProtoDataModel.Tag), value);
                break;
        }
        return obj;
    }
    private static void Write(global::ProtoDataModel.ErrorType obj, global::ProtoBuf.ProtoWriter writer)
    {
        // The twelve ErrorType members map to 0 through 11 in the order listed. For example,
        // ENTITY_NOT_FOUND is written as 7 and USER_DEACTIVATED as 10.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        // Because 0 is the default varint value, RECEIPT_INVALID is what a zero on the
        // wire means.
        switch(obj) {
            case global::ProtoDataModel.ErrorType.RECEIPT_INVALID:
                global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                break;
            case global::ProtoDataModel.ErrorType.INSUFFICIENT_FUNDS:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                break;
            case global::ProtoDataModel.ErrorType.NOT_AUTHORIZED:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                break;
            case global::ProtoDataModel.ErrorType.INTERNAL_SERVER_ERROR:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                break;
            case global::ProtoDataModel.ErrorType.RECEIPT_ALREADY_REDEEMED:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, writer);
                break;
            case global::ProtoDataModel.ErrorType.OFFER_EXPIRED:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, writer);
                break;
            case global::ProtoDataModel.ErrorType.ENTITY_ALREADY_OWNED:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, writer);
                break;
            case global::ProtoDataModel.ErrorType.ENTITY_NOT_FOUND:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, writer);
                break;
            case global::ProtoDataModel.ErrorType.UPDATE_REQUIRED:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, writer);
                break;
            case global::ProtoDataModel.ErrorType.USER_MOVED:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, writer);
                break;
            case global::ProtoDataModel.ErrorType.USER_DEACTIVATED:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, writer);
                break;
            case global::ProtoDataModel.ErrorType.EXTERNAL_SERVICE_UNAVAILABLE:
                global::ProtoBuf.ProtoWriter.WriteInt32(11, writer);
                break;
            default:
                // A value outside the twelve mapped members reaches ThrowEnumException, so no
                // unmapped error code is ever written.
                global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                break;
        }
    }
    /// <summary>
    /// A code above 11 from a newer server throws here; it does not fall back to
    /// RECEIPT_INVALID.
    /// </summary>
    private static global::ProtoDataModel.ErrorType Read(global::ProtoDataModel.ErrorType obj, global::ProtoBuf.ProtoReader reader)
    {
        // Each accepted number maps back to the member its writer uses for that number. For
        // example, wire 4 reads as RECEIPT_ALREADY_REDEEMED and wire 11 as
        // EXTERNAL_SERVICE_UNAVAILABLE. Negative values also fall to the default branch.
        int value = reader.ReadInt32();
        switch(value) {
            case 0: obj = global::ProtoDataModel.ErrorType.RECEIPT_INVALID; break;
            case 1: obj = global::ProtoDataModel.ErrorType.INSUFFICIENT_FUNDS; break;
            case 2: obj = global::ProtoDataModel.ErrorType.NOT_AUTHORIZED; break;
            case 3: obj = global::ProtoDataModel.ErrorType.INTERNAL_SERVER_ERROR; break;
            case 4: obj = global::ProtoDataModel.ErrorType.RECEIPT_ALREADY_REDEEMED; break;
            case 5: obj = global::ProtoDataModel.ErrorType.OFFER_EXPIRED; break;
            case 6: obj = global::ProtoDataModel.ErrorType.ENTITY_ALREADY_OWNED; break;
            case 7: obj = global::ProtoDataModel.ErrorType.ENTITY_NOT_FOUND; break;
            case 8: obj = global::ProtoDataModel.ErrorType.UPDATE_REQUIRED; break;
            case 9: obj = global::ProtoDataModel.ErrorType.USER_MOVED; break;
            case 10: obj = global::ProtoDataModel.ErrorType.USER_DEACTIVATED; break;
            case 11: obj = global::ProtoDataModel.ErrorType.EXTERNAL_SERVICE_UNAVAILABLE; break;
            default:
                reader.ThrowEnumException(typeof(global::ProtoDataModel.ErrorType), value);
                break;
        }
        return obj;
    }
    private static void Write(global::ProtoDataModel.AuthIdType obj, global::ProtoBuf.ProtoWriter writer)
    {
        // AuthIdType maps TEMP to 0, GAMECENTER to 1, GOOGLE to 2 and AMAZON to 3. Reordering
        // these cases changes what existing data decodes to.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(obj) {
            case global::ProtoDataModel.AuthIdType.TEMP:
                global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                break;
            case global::ProtoDataModel.AuthIdType.GAMECENTER:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                break;
            case global::ProtoDataModel.AuthIdType.GOOGLE:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                break;
            case global::ProtoDataModel.AuthIdType.AMAZON:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                break;
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                break;
        }
    }
    private static global::ProtoDataModel.AuthIdType Read(global::ProtoDataModel.AuthIdType obj, global::ProtoBuf.ProtoReader reader)
    {
        // Inverse of the writer above. For example, wire 1 reads as GAMECENTER, and anything
        // outside 0–3 goes to ThrowEnumException.
        int value = reader.ReadInt32();
        switch(value) {
            case 0: obj = global::ProtoDataModel.AuthIdType.TEMP; break;
            case 1: obj = global::ProtoDataModel.AuthIdType.GAMECENTER; break;
            case 2: obj = global::ProtoDataModel.AuthIdType.GOOGLE; break;
            case 3: obj = global::ProtoDataModel.AuthIdType.AMAZON; break;
            default:
                reader.ThrowEnumException(typeof(global::ProtoDataModel.AuthIdType), value);
                break;
        }
        return obj;
    }
    /// <summary>
    /// StoreProductContentType has two wire values: 0 for COINS and 1 for
    /// SILVER_COINS.
    /// </summary>
    private static void Write(global::ProtoDataModel.StoreProductContentType obj, global::ProtoBuf.ProtoWriter writer)
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(obj) {
            case global::ProtoDataModel.StoreProductContentType.COINS:
                global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                break;
            case global::ProtoDataModel.StoreProductContentType.SILVER_COINS:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                break;
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                break;
        }
    }
    private static global::ProtoDataModel.StoreProductContentType Read(global::ProtoDataModel.StoreProductContentType obj, global::ProtoBuf.ProtoReader reader)
    {
        // Wire 0 reads as COINS and wire 1 as SILVER_COINS. Any other number goes to
        // ThrowEnumException with the raw value.
        int value = reader.ReadInt32();
        switch(value) {
            case 0: obj = global::ProtoDataModel.StoreProductContentType.COINS; break;
            case 1: obj = global::ProtoDataModel.StoreProductContentType.SILVER_COINS; break;
            default:
                reader.ThrowEnumException(typeof(global::ProtoDataModel.StoreProductContentType), value);
                break;
        }
        return obj;
    }
    /// <summary>
    /// StoreProductDescriptionType wire numbers follow the member order listed, from TOP_MESSAGE as 0 to
    /// REWARD_TOTAL as 3. Inserting a member in the middle would change the meaning of numbers already
    /// stored.
    /// </summary>
    private static void Write(global::ProtoDataModel.StoreProductDescriptionType obj, global::ProtoBuf.ProtoWriter writer)
    {
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
        switch(obj) {
            case global::ProtoDataModel.StoreProductDescriptionType.TOP_MESSAGE:
                global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                break;
            case global::ProtoDataModel.StoreProductDescriptionType.REWARD_BASE:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                break;
            case global::ProtoDataModel.StoreProductDescriptionType.REWARD_BONUS:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                break;
            case global::ProtoDataModel.StoreProductDescriptionType.REWARD_TOTAL:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                break;
            default:
                // A StoreProductDescriptionType value outside the four mapped members reaches
                // ThrowEnumException before any varint is written, though its field header is
                // already out.
                global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                break;
        }
    }
    private static global::ProtoDataModel.StoreProductDescriptionType Read(global::ProtoDataModel.StoreProductDescriptionType obj, global::ProtoBuf.ProtoReader reader)
    {
        // Wire 2, for example, reads as REWARD_BONUS. Values above 3 or below 0 go to
        // ThrowEnumException.
        int value = reader.ReadInt32();
        switch(value) {
            case 0: obj = global::ProtoDataModel.StoreProductDescriptionType.TOP_MESSAGE; break;
            case 1: obj = global::ProtoDataModel.StoreProductDescriptionType.REWARD_BASE; break;
            case 2: obj = global::ProtoDataModel.StoreProductDescriptionType.REWARD_BONUS; break;
            case 3: obj = global::ProtoDataModel.StoreProductDescriptionType.REWARD_TOTAL; break;
            default:
                reader.ThrowEnumException(typeof(global::ProtoDataModel.StoreProductDescriptionType), value);
                break;
        }
        return obj;
    }
    /// <summary>
    /// Overrides the TypeModel lookup that gives a type its number in this model. It returns the
    /// int stored for the type in knownTypes, or -1 when the type has no entry there.
    /// </summary>
    protected override int GetKeyImpl(System.Type type)
    {
		int key;
		if(knownTypes.TryGetValue(type, out key)) return key;
        return -1;
    }
}
