/*
 * Hand-written protobuf-net serialization for a group of data-model messages covering store
 * products, puzzle sessions and saves, ratings, and marketing link blocks. Each message type has a
 * Write that emits its members under fixed field numbers through small helpers, and a Read that
 * hands a per-field switch to ReadFields. Numbers are always written; strings, nested messages,
 * arrays and lists are left out when null. Arrays and lists are written unpacked, with one header
 * per element, and the list readers gather consecutive entries of the same field. Every nested
 * message is bracketed by a StartSubItem and EndSubItem pair, and the reader must consume it in
 * the same order.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoDataModel;
using System;
using System.Collections.Generic;

public sealed partial class ProtoSerializer : TypeModel
{
    /// <summary>
    /// Keys 15 to 31, written field by field from the ProtoMember attributes of each type. Required
    /// scalars are always written, strings and nested messages only when non-null, lists unpacked.
    /// </summary>
    private static void Write(StoreProductMessage value, ProtoWriter dest)
    {
        // Throws through TypeModel.ThrowUnexpectedSubtype when the runtime type is anything other
        // than exactly StoreProductMessage, including a subclass, because this writer knows only
        // these members.
        CheckType(value, typeof(StoreProductMessage));
        // Each element of names becomes its own field-1 entry, and the matching Write overload is
        // picked from the element type.
        WriteSubs(1, value.names, Write, dest);
        WriteText(2, value.appleProductId, dest);
        WriteSubs(3, value.content, Write, dest);
        WriteSubs(4, value.descriptions, Write, dest);
        WriteText(5, value.googleProductId, dest);
        WriteText(6, value.amazonProductId, dest);
    }

    private static StoreProductMessage Read(StoreProductMessage value, ProtoReader source)
    {
        // The numbers in this switch must match those used in Write. Any other number is passed to
        // SkipField, so data carrying extra fields still loads.
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                // The current list is passed in, so a second run of field 1 further on in the data
                // appends to it instead of replacing it.
                case 1: v.names = ReadSubs(v.names, Read, source); break;
                case 2: v.appleProductId = source.ReadString(); break;
                case 3: v.content = ReadSubs(v.content, Read, source); break;
                case 4: v.descriptions = ReadSubs(v.descriptions, Read, source); break;
                case 5: v.googleProductId = source.ReadString(); break;
                case 6: v.amazonProductId = source.ReadString(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(StoreProductsMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(StoreProductsMessage));
        WriteSubs(1, value.products, Write, dest);
    }

    private static StoreProductsMessage Read(StoreProductsMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.products = ReadSubs(v.products, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(StoreProductDescriptionMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(StoreProductDescriptionMessage));
        // The enum's own Write puts it in field 1, the type's field here.
        Write(value.type, dest);
        WriteSubs(2, value.descriptions, Write, dest);
    }

    private static StoreProductDescriptionMessage Read(StoreProductDescriptionMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                // This calls the Read overload for the type member's own type, which receives the
                // current value.
                case 1: v.type = Read(v.type, source); break;
                case 2: v.descriptions = ReadSubs(v.descriptions, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(CombinedInfoMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(CombinedInfoMessage));
        // A null shopInfo writes nothing, so on reading the member keeps whatever value a fresh
        // instance gives it.
        WriteSub(1, value.shopInfo, Write, dest);
        WriteSub(2, value.userInfo, Write, dest);
        WriteSub(3, value.storeProducts, Write, dest);
    }

    private static CombinedInfoMessage Read(CombinedInfoMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                // The existing shopInfo is passed in, so a second field-1 entry fills in the same
                // object instead of replacing it.
                case 1: v.shopInfo = ReadSub(v.shopInfo, Read, source); break;
                case 2: v.userInfo = ReadSub(v.userInfo, Read, source); break;
                case 3: v.storeProducts = ReadSub(v.storeProducts, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(BugReportMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(BugReportMessage));
        WriteText(1, value.message, dest);
    }

    private static BugReportMessage Read(BugReportMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.message = source.ReadString(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(PuzzleSession value, ProtoWriter dest)
    {
        CheckType(value, typeof(PuzzleSession));
        WriteSub(1, value.puzzle, Write, dest);
        WriteSub(2, value.refCard, Write, dest);
        // camPos is written as one Fixed32 entry per element rather than as a packed block. A null
        // array writes no entries at all.
        WriteSingles(3, value.camPos, dest);
        WriteSingles(4, value.camRot, dest);
        WriteSingle(5, value.dropBarPos, dest);
        WriteSingle(6, value.progress, dest);
        WriteSingle(7, value.time, dest);
        // timeStamp, HelpsUsed and HelpJoinEdgeUsed all go through the long overload, so int
        // values are widened before varint encoding.
        WriteVariant(8, value.timeStamp, dest);
        WriteVariant(9, value.HelpsUsed, dest);
        WriteVariant(10, value.HelpJoinEdgeUsed, dest);
        WriteSub(11, value.Interactions, Write, dest);
    }

    private static PuzzleSession Read(PuzzleSession value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.puzzle = ReadSub(v.puzzle, Read, source); break;
                case 2: v.refCard = ReadSub(v.refCard, Read, source); break;
                // Example: with camPos [1, 2, 3] written as three field-3 entries, ReadFields
                // consumes the first header. ReadSingles then reads 1, finds two more field-3
                // headers and reads 2 and 3, and stops at the field-4 header, which the outer loop
                // handles next.
                case 3: v.camPos = ReadSingles(v.camPos, source); break;
                case 4: v.camRot = ReadSingles(v.camRot, source); break;
                case 5: v.dropBarPos = source.ReadSingle(); break;
                case 6: v.progress = source.ReadSingle(); break;
                case 7: v.time = source.ReadSingle(); break;
                case 8: v.timeStamp = source.ReadInt64(); break;
                case 9: v.HelpsUsed = source.ReadInt32(); break;
                case 10: v.HelpJoinEdgeUsed = source.ReadInt32(); break;
                case 11: v.Interactions = ReadSub(v.Interactions, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(PuzzleSessionInteractions value, ProtoWriter dest)
    {
        CheckType(value, typeof(PuzzleSessionInteractions));
        // All ten counters are written even when they are zero, so every field is present in the
        // output.
        WriteVariant(1, value.DropBarPiece, dest);
        WriteVariant(2, value.DropBarChunk, dest);
        WriteVariant(3, value.DropBarPieceGroup, dest);
        WriteVariant(4, value.DropBarMaxWidth, dest);
        WriteVariant(5, value.ToolSolvePiecesRotation, dest);
        WriteVariant(6, value.ToolSolveBorderPieces, dest);
        WriteVariant(7, value.ToolMoveInnerPiecesToDropBar, dest);
        WriteVariant(8, value.ToolPlacePreviewOnTable, dest);
        WriteVariant(9, value.ToolSnapToPreview, dest);
        WriteVariant(10, value.ToolSnapToPreviewUsed, dest);
    }

    private static PuzzleSessionInteractions Read(PuzzleSessionInteractions value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.DropBarPiece = source.ReadInt64(); break;
                case 2: v.DropBarChunk = source.ReadInt64(); break;
                case 3: v.DropBarPieceGroup = source.ReadInt64(); break;
                // Unlike its neighbours, DropBarMaxWidth is read as Int32. Each read call has to
                // match the width of the member it assigns.
                case 4: v.DropBarMaxWidth = source.ReadInt32(); break;
                case 5: v.ToolSolvePiecesRotation = source.ReadInt64(); break;
                case 6: v.ToolSolveBorderPieces = source.ReadInt64(); break;
                case 7: v.ToolMoveInnerPiecesToDropBar = source.ReadInt64(); break;
                case 8: v.ToolPlacePreviewOnTable = source.ReadInt64(); break;
                case 9: v.ToolSnapToPreview = source.ReadInt64(); break;
                case 10: v.ToolSnapToPreviewUsed = source.ReadInt64(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(PuzzleSave value, ProtoWriter dest)
    {
        CheckType(value, typeof(PuzzleSave));
        WriteText(1, value.puzzleId, dest);
        WriteText(2, value.punchId, dest);
        // Null pieces inside the list are skipped by WriteSub, so a list holding a null reads back
        // shorter than it was.
        WriteSubs(3, value.pieces, Write, dest);
    }

    private static PuzzleSave Read(PuzzleSave value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.puzzleId = source.ReadString(); break;
                case 2: v.punchId = source.ReadString(); break;
                // Each piece is read into a new object, because ReadSubs starts every element from
                // default(T).
                case 3: v.pieces = ReadSubs(v.pieces, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(PuzzlePieceSave value, ProtoWriter dest)
    {
        CheckType(value, typeof(PuzzlePieceSave));
        WriteVariant(1, value.id, dest);
        // pos and rot use the same unpacked float layout as the session camera fields.
        WriteSingles(2, value.pos, dest);
        WriteSingles(3, value.rot, dest);
        WriteVariant(4, value.junkId, dest);
        WriteVariant(5, value.dropBarIndex, dest);
        WriteVariant(6, value.state, dest);
    }

    private static PuzzlePieceSave Read(PuzzlePieceSave value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.id = source.ReadInt32(); break;
                case 2: v.pos = ReadSingles(v.pos, source); break;
                case 3: v.rot = ReadSingles(v.rot, source); break;
                case 4: v.junkId = source.ReadInt32(); break;
                case 5: v.dropBarIndex = source.ReadInt32(); break;
                case 6: v.state = source.ReadInt32(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(ReferenceCardSave value, ProtoWriter dest)
    {
        CheckType(value, typeof(ReferenceCardSave));
        WriteVariant(1, value.state, dest);
        WriteSingles(2, value.posTable, dest);
        WriteSingles(3, value.posGui, dest);
        WriteSingles(4, value.rotGui, dest);
        WriteSingle(5, value.zoomGui, dest);
    }

    private static ReferenceCardSave Read(ReferenceCardSave value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.state = source.ReadInt32(); break;
                // posTable, posGui and rotGui each rebuild their array from consecutive entries,
                // appending to any array already present.
                case 2: v.posTable = ReadSingles(v.posTable, source); break;
                case 3: v.posGui = ReadSingles(v.posGui, source); break;
                case 4: v.rotGui = ReadSingles(v.rotGui, source); break;
                case 5: v.zoomGui = source.ReadSingle(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(PuzzlePunchRating value, ProtoWriter dest)
    {
        CheckType(value, typeof(PuzzlePunchRating));
        WriteVariant(1, value.punch, dest);
        WriteText(2, value.puzzleID, dest);
        // The two optional times are written only when they hold a value.
        if (value.timeWithPuzzleTools.HasValue)
        {
            // A Fixed64 header followed by WriteDouble writes eight bytes, which is what
            // ReadDouble reads for fields 3 and 4.
            ProtoWriter.WriteFieldHeader(3, WireType.Fixed64, dest);
            ProtoWriter.WriteDouble(value.timeWithPuzzleTools.Value, dest);
        }
        if (value.timeWithoutPuzzleTools.HasValue)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.Fixed64, dest);
            ProtoWriter.WriteDouble(value.timeWithoutPuzzleTools.Value, dest);
        }
    }

    private static PuzzlePunchRating Read(PuzzlePunchRating value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.punch = source.ReadInt32(); break;
                case 2: v.puzzleID = source.ReadString(); break;
                // The double converts implicitly to the nullable member, so a present field sets
                // HasValue, and an absent field leaves the member as the instance had it.
                case 3: v.timeWithPuzzleTools = source.ReadDouble(); break;
                case 4: v.timeWithoutPuzzleTools = source.ReadDouble(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(PuzzlePunchRatings value, ProtoWriter dest)
    {
        CheckType(value, typeof(PuzzlePunchRatings));
        // Ratings is an unpacked list of nested PuzzlePunchRating messages, each one
        // length-prefixed under field 1.
        WriteSubs(1, value.Ratings, Write, dest);
    }

    private static PuzzlePunchRatings Read(PuzzlePunchRatings value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.Ratings = ReadSubs(v.Ratings, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(DeveloperPayloadMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(DeveloperPayloadMessage));
        WriteText(1, value.payload, dest);
    }

    private static DeveloperPayloadMessage Read(DeveloperPayloadMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.payload = source.ReadString(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(MarketingBoxMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(MarketingBoxMessage));
        WriteText(1, value.id, dest);
        // linkBlocks nests LinkBlockMessage, which in turn nests LinkViewMessage lists, so one
        // marketing box can span three levels of sub-items.
        WriteSubs(2, value.linkBlocks, Write, dest);
    }

    private static MarketingBoxMessage Read(MarketingBoxMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.id = source.ReadString(); break;
                case 2: v.linkBlocks = ReadSubs(v.linkBlocks, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(LinkBlockMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(LinkBlockMessage));
        WriteSubs(1, value.linkPool, Write, dest);
        // viewIDs is a repeated string field with one header per element. Null strings inside the
        // list are left out.
        WriteTexts(2, value.viewIDs, dest);
    }

    private static LinkBlockMessage Read(LinkBlockMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.linkPool = ReadSubs(v.linkPool, Read, source); break;
                // ReadTexts keeps reading while the next header is still field 2 and appends to
                // the current list.
                case 2: v.viewIDs = ReadTexts(v.viewIDs, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(LinkViewMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(LinkViewMessage));
        WriteText(1, value.id, dest);
        WriteText(2, value.type, dest);
        // viewPool holds LinkViewMessage elements, so each element's Write calls this same
        // overload again for its own nested views.
        WriteSubs(3, value.viewPool, Write, dest);
    }

    private static LinkViewMessage Read(LinkViewMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.id = source.ReadString(); break;
                case 2: v.type = source.ReadString(); break;
                case 3: v.viewPool = ReadSubs(v.viewPool, Read, source); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void Write(RestrictedItemMessage value, ProtoWriter dest)
    {
        CheckType(value, typeof(RestrictedItemMessage));
        WriteText(1, value.language, dest);
        // countries is written the same way as viewIDs: one field-2 string entry per non-null
        // element.
        WriteTexts(2, value.countries, dest);
        WriteText(3, value.data, dest);
    }

    private static RestrictedItemMessage Read(RestrictedItemMessage value, ProtoReader source)
    {
        return ReadFields(value, source, (v, field) =>
        {
            switch (field)
            {
                case 1: v.language = source.ReadString(); break;
                case 2: v.countries = ReadTexts(v.countries, source); break;
                case 3: v.data = source.ReadString(); break;
                default: source.SkipField(); break;
            }
        });
    }

    private static void CheckType(object value, Type expected)
    {
        // An exact type comparison is used, so a derived instance is rejected even though it would
        // pass an is-check.
        if (value.GetType() != expected) TypeModel.ThrowUnexpectedSubtype(expected, value.GetType());
    }

    private static void WriteText(int field, string value, ProtoWriter dest)
    {
        // Only null is skipped. A non-null string is always written with its length prefix.
        if (value == null) return;
        ProtoWriter.WriteFieldHeader(field, WireType.String, dest);
        ProtoWriter.WriteString(value, dest);
    }

    private static void WriteTexts(int field, List<string> values, ProtoWriter dest)
    {
        if (values == null) return;
        // Each element gets its own header through WriteText, which also drops null elements. For
        // example, [a, null, b] writes two entries and reads back as [a, b].
        foreach (string item in values) WriteText(field, item, dest);
    }

    private static void WriteVariant(int field, long value, ProtoWriter dest)
    {
        ProtoWriter.WriteFieldHeader(field, WireType.Variant, dest);
        // int arguments widen implicitly to long here, so a single helper serves both widths. The
        // reader chooses the width.
        ProtoWriter.WriteInt64(value, dest);
    }

    private static void WriteSingle(int field, float value, ProtoWriter dest)
    {
        ProtoWriter.WriteFieldHeader(field, WireType.Fixed32, dest);
        // Fixed32 always takes four bytes for the value, whatever it is, and ReadSingle expects
        // exactly that.
        ProtoWriter.WriteSingle(value, dest);
    }

    private static void WriteSingles(int field, float[] values, ProtoWriter dest)
    {
        if (values == null) return;
        // No header is written for an empty or null array, so on reading the member stays as it
        // was and is never set to an empty array.
        foreach (float item in values) WriteSingle(field, item, dest);
    }

    private static void WriteSub<T>(int field, T value, Action<T, ProtoWriter> write, ProtoWriter dest) where T : class
    {
        if (value == null) return;
        ProtoWriter.WriteFieldHeader(field, WireType.String, dest);
        // The String wire type marks a length-prefixed block. The token from StartSubItem must
        // reach EndSubItem only after the nested Write has finished, so that the block is closed
        // around exactly its own fields.
        SubItemToken token = ProtoWriter.StartSubItem(value, dest);
        write(value, dest);
        ProtoWriter.EndSubItem(token, dest);
    }

    private static void WriteSubs<T>(int field, List<T> values, Action<T, ProtoWriter> write, ProtoWriter dest) where T : class
    {
        if (values == null) return;
        // Null items are dropped by WriteSub, so the count read back can be smaller than the
        // list's count.
        foreach (T item in values) WriteSub(field, item, write, dest);
    }

    /// <summary>
    /// Reads the fields of one message, creating it on first use; readField reads the field numbered field.
    /// </summary>
    private static T ReadFields<T>(T value, ProtoReader source, Action<T, int> readField) where T : class, new()
    {
        int field;
        // ReadFieldHeader returns zero at the end of the current sub-item or stream, which ends
        // the loop.
        while ((field = source.ReadFieldHeader()) > 0)
        {
            // NoteObject registers the new instance with the reader as soon as it is created,
            // before any of its fields are read.
            if (value == null) ProtoReader.NoteObject(value = new T(), source);
            readField(value, field);
        }
        // A message with no fields still produces a new instance, so an empty nested block reads
        // back as an object rather than null.
        if (value == null) ProtoReader.NoteObject(value = new T(), source);
        return value;
    }

    /// <summary>
    /// Reads one nested message into the existing value, so a repeated field merges into it.
    /// </summary>
    private static T ReadSub<T>(T value, Func<T, ProtoReader, T> read, ProtoReader source)
    {
        SubItemToken token = ProtoReader.StartSubItem(source);
        // The read delegate may create the value if it was null, and the returned reference
        // replaces the one passed in.
        value = read(value, source);
        ProtoReader.EndSubItem(token, source);
        return value;
    }

    /// <summary>
    /// Reads the run of elements of a list field, appending to the list it already holds.
    /// </summary>
    private static List<T> ReadSubs<T>(List<T> values, Func<T, ProtoReader, T> read, ProtoReader source)
    {
        // The field number is taken from the header that ReadFields has just consumed, so the
        // first element is read without looking for another header.
        if (values == null) values = new List<T>();
        int field = source.FieldNumber;
        // Each element starts from default(T), so list entries never merge with one another.
        // TryReadFieldHeader moves on only when the next header has the same number; otherwise it
        // leaves that header for the outer loop.
        do values.Add(ReadSub(default(T), read, source));
        while (source.TryReadFieldHeader(field));
        return values;
    }

    private static List<string> ReadTexts(List<string> values, ProtoReader source)
    {
        if (values == null) values = new List<string>();
        int field = source.FieldNumber;
        // The same do-while pattern as ReadSubs applies, but it reads plain strings with no
        // sub-item bracketing.
        do values.Add(source.ReadString());
        while (source.TryReadFieldHeader(field));
        return values;
    }

    private static float[] ReadSingles(float[] values, ProtoReader source)
    {
        // Existing values are copied into a list first, so entries found later are added after
        // them. For example, [1] followed by entries 2 and 3 gives [1, 2, 3].
        List<float> list = values == null ? new List<float>() : new List<float>(values);
        int field = source.FieldNumber;
        do list.Add(source.ReadSingle());
        while (source.TryReadFieldHeader(field));
        // A new array is returned on every call, so the caller must assign the result back to the
        // member.
        return list.ToArray();
    }
}
