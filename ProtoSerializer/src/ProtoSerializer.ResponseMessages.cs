/*
 * Converts five response messages (error, shop catalogue, user info, registration result and store
 * product-id list) to and from the protobuf wire format as static Write/Read overloads on a
 * partial TypeModel. Each Write first checks the exact runtime type, then emits fields in
 * ascending field-number order. Enums are mapped through explicit switches, and child messages are
 * nested as length-delimited sub-items written by the Write overload for their type. Each Read
 * loops over field headers until the current sub-item or stream ends, creates its target lazily
 * and registers it with NoteObject, appends repeated children to the existing list and skips
 * unknown fields. Nested reads and writes stay bracketed by StartSubItem/EndSubItem so the length
 * bookkeeping of both sides lines up.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoDataModel;
using System.Collections.Generic;

public sealed partial class ProtoSerializer : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes an ErrorMessage as field 1 (varint error code), field 2 (message text, only when
    /// non-null) and one field-3 sub-message per entry in data; the method writes no length of its
    /// own, so the caller supplies any surrounding sub-item framing.
    /// </summary>
    private static void Write(ErrorMessage obj, ProtoWriter dest)
    {
        // An exact type comparison, not an is-check: a subclass of ErrorMessage is rejected
        // through ThrowUnexpectedSubtype rather than written as its base type, because this writer
        // only knows the base type's fields.
        if (obj.GetType() != typeof(ErrorMessage))
            ThrowUnexpectedSubtype(typeof(ErrorMessage), obj.GetType());

        // The type field is written even for RECEIPT_INVALID (0), so the reader always sees it; omitting
        // it would still read back as RECEIPT_INVALID because the reader starts from the enum's default.
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
        ErrorType type = obj.type;
        // Each enum member maps to a literal wire number, so the encoding does not depend on the
        // order or underlying values in the ErrorType declaration; for example USER_MOVED goes out
        // as header byte 0x08 (field 1, varint) followed by 0x09.
        switch (type)
        {
            case ErrorType.RECEIPT_INVALID:
                ProtoWriter.WriteInt32(0, dest);
                break;
            case ErrorType.INSUFFICIENT_FUNDS:
                ProtoWriter.WriteInt32(1, dest);
                break;
            case ErrorType.NOT_AUTHORIZED:
                ProtoWriter.WriteInt32(2, dest);
                break;
            case ErrorType.INTERNAL_SERVER_ERROR:
                ProtoWriter.WriteInt32(3, dest);
                break;
            case ErrorType.RECEIPT_ALREADY_REDEEMED:
                ProtoWriter.WriteInt32(4, dest);
                break;
            case ErrorType.OFFER_EXPIRED:
                ProtoWriter.WriteInt32(5, dest);
                break;
            case ErrorType.ENTITY_ALREADY_OWNED:
                ProtoWriter.WriteInt32(6, dest);
                break;
            case ErrorType.ENTITY_NOT_FOUND:
                ProtoWriter.WriteInt32(7, dest);
                break;
            case ErrorType.UPDATE_REQUIRED:
                ProtoWriter.WriteInt32(8, dest);
                break;
            case ErrorType.USER_MOVED:
                ProtoWriter.WriteInt32(9, dest);
                break;
            case ErrorType.USER_DEACTIVATED:
                ProtoWriter.WriteInt32(10, dest);
                break;
            case ErrorType.EXTERNAL_SERVICE_UNAVAILABLE:
                ProtoWriter.WriteInt32(11, dest);
                break;
            default:
                // A value outside the twelve named members, such as an arbitrary int cast to
                // ErrorType, makes the writer throw instead of emitting an undefined code; the
                // header for field 1 has already been written by then, so the output is left
                // incomplete.
                ProtoWriter.ThrowEnumException(dest, type);
                break;
        }
        // A null message is left off the wire entirely, so on read the property keeps whatever the
        // new object starts with.
        if (obj.message != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            ProtoWriter.WriteString(obj.message, dest);
        }
        if (obj.data != null)
        {
            // Each entry gets its own field-3 header (tag byte 0x1A: field 3 with the
            // length-delimited wire type) rather than one combined block, which matches how Read
            // consumes them one sub-item at a time; an empty list writes nothing, the same as
            // null.
            foreach (KeyValueMessage current in obj.data)
            {
                ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
                // The token from StartSubItem makes the nested message length-delimited, and it
                // must go back to the matching EndSubItem before the next element starts, or the
                // framing of every later field is off.
                SubItemToken token = ProtoWriter.StartSubItem(current, dest);
                Write(current, dest);
                ProtoWriter.EndSubItem(token, dest);
            }
        }
    }

    /// <summary>
    /// Reads an ErrorMessage until ReadFieldHeader returns 0, meaning the end of the enclosing
    /// sub-item or stream. A non-null obj has the fields merged into it; with null, a new instance
    /// is created on the first field, or at the end if there were none, so the result is never
    /// null.
    /// </summary>
    private static ErrorMessage Read(
      ErrorMessage obj,
      ProtoReader source)
    {
        // Scratch value for decoding field 1: every valid code overwrites it and an invalid one
        // throws, so only a mapped member ever reaches obj.type.
        ErrorType errorType = new ErrorType();
        int fieldNumber;
        // Fields may arrive in any order and may repeat; for fields 1 and 2 the last occurrence
        // wins, while field-3 entries accumulate.
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            if (fieldNumber != 1)
            {
                if (fieldNumber != 2)
                {
                    if (fieldNumber != 3)
                    {
                        // Every branch creates and notes the instance before consuming its field,
                        // so the reader knows the object before any nested item is read.
                        if (obj == null)
                        {
                            ErrorMessage errorMessage = new ErrorMessage();
                            ProtoReader.NoteObject(errorMessage, source);
                            obj = errorMessage;
                        }
                        // Field numbers other than 1, 2 and 3 are skipped with SkipField, so a
                        // payload carrying extra fields still reads.
                        source.SkipField();
                    }
                    else
                    {
                        // Field 3 holds the key/value entries; this branch reads a whole run of
                        // consecutive field-3 items in one go.
                        if (obj == null)
                        {
                            ErrorMessage errorMessage = new ErrorMessage();
                            ProtoReader.NoteObject(errorMessage, source);
                            obj = errorMessage;
                        }
                        // An existing list is kept and appended to, so merging into a prefilled
                        // object adds entries rather than replacing them.
                        List<KeyValueMessage> keyValueMessageList = obj.data;
                        List<KeyValueMessage> original = keyValueMessageList;
                        if (keyValueMessageList == null)
                            keyValueMessageList = new List<KeyValueMessage>();
                        // Keeps the number of the header just read so that TryReadFieldHeader
                        // below only consumes a following header with the same number; any other
                        // header is left for the outer loop.
                        fieldNumber = source.FieldNumber;
                        do
                        {
                            // Each element is read inside its own sub-item: the token limits the
                            // nested Read to that element's length, and EndSubItem closes that
                            // limit before the next element.
                            SubItemToken token = ProtoReader.StartSubItem(source);
                            // Passing null makes the child Read build a fresh KeyValueMessage for
                            // each element instead of merging consecutive elements into one
                            // object.
                            KeyValueMessage keyValueMessage = ProtoSerializer.Read((KeyValueMessage)null, source);
                            ProtoReader.EndSubItem(token, source);
                            keyValueMessageList.Add(keyValueMessage);
                        }
                        while (source.TryReadFieldHeader(fieldNumber));
                        // If the object already had a list it was filled in place and nothing
                        // needs assigning; only a list created here is stored. Example: data is
                        // null and two consecutive field-3 items arrive, so a new two-element list
                        // is built and assigned; a third field-3 item after a field 2 re-enters
                        // this branch and appends to that same list.
                        List<KeyValueMessage> result = original == keyValueMessageList ? null : keyValueMessageList;
                        if (result != null)
                            obj.data = result;
                    }
                }
                else
                {
                    if (obj == null)
                    {
                        ErrorMessage errorMessage = new ErrorMessage();
                        ProtoReader.NoteObject(errorMessage, source);
                        obj = errorMessage;
                    }
                    // The null check only lets a returned string replace the current message.
                    string str = source.ReadString();
                    if (str != null)
                        obj.message = str;
                }
            }
            else
            {
                if (obj == null)
                {
                    ErrorMessage errorMessage = new ErrorMessage();
                    ProtoReader.NoteObject(errorMessage, source);
                    obj = errorMessage;
                }
                // Field 1 is decoded as a 32-bit varint and translated back through the same table
                // Write uses: 9 becomes USER_MOVED, while 12 or a negative number reaches the
                // default branch.
                int value = source.ReadInt32();
                switch (value)
                {
                    case 0:
                        errorType = ErrorType.RECEIPT_INVALID;
                        break;
                    case 1:
                        errorType = ErrorType.INSUFFICIENT_FUNDS;
                        break;
                    case 2:
                        errorType = ErrorType.NOT_AUTHORIZED;
                        break;
                    case 3:
                        errorType = ErrorType.INTERNAL_SERVER_ERROR;
                        break;
                    case 4:
                        errorType = ErrorType.RECEIPT_ALREADY_REDEEMED;
                        break;
                    case 5:
                        errorType = ErrorType.OFFER_EXPIRED;
                        break;
                    case 6:
                        errorType = ErrorType.ENTITY_ALREADY_OWNED;
                        break;
                    case 7:
                        errorType = ErrorType.ENTITY_NOT_FOUND;
                        break;
                    case 8:
                        errorType = ErrorType.UPDATE_REQUIRED;
                        break;
                    case 9:
                        errorType = ErrorType.USER_MOVED;
                        break;
                    case 10:
                        errorType = ErrorType.USER_DEACTIVATED;
                        break;
                    case 11:
                        errorType = ErrorType.EXTERNAL_SERVICE_UNAVAILABLE;
                        break;
                    default:
                        // An unknown code throws through the reader instead of being stored as an
                        // undefined enum value, so any new error code needs its own case both here
                        // and in Write.
                        source.ThrowEnumException(typeof (ErrorType), value);
                        break;
                }
                obj.type = errorType;
            }
        }
        // Reached when the payload held no fields at all, for example a zero-length sub-item; an
        // empty instance is still created and noted, so callers never receive null.
        if (obj == null)
        {
            ErrorMessage errorMessage = new ErrorMessage();
            ProtoReader.NoteObject(errorMessage, source);
            obj = errorMessage;
        }
        return obj;
    }

    /// <summary>
    /// Writes a ShopInfoMessage as six repeated sub-message fields: puzzles (1), promos (2),
    /// categories (3), marketingBoxes (4), reusableViews (5) and news (6). Each list is skipped
    /// when null and each element is framed as its own length-delimited sub-item.
    /// </summary>
    private static void Write(ShopInfoMessage obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(ShopInfoMessage))
            ThrowUnexpectedSubtype(typeof(ShopInfoMessage), obj.GetType());

        // Fields go out in field-number order; Read below accepts them in any order, so this order
        // is kept for consistency rather than for the reader.
        if (obj.puzzles != null)
        {
            foreach (PuzzleMessage current in obj.puzzles)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
                SubItemToken token = ProtoWriter.StartSubItem(current, dest);
                Write(current, dest);
                ProtoWriter.EndSubItem(token, dest);
            }
        }
        if (obj.promos != null)
        {
            foreach (PromoItemMessage current in obj.promos)
            {
                ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
                SubItemToken token = ProtoWriter.StartSubItem(current, dest);
                Write(current, dest);
                ProtoWriter.EndSubItem(token, dest);
            }
        }
        if (obj.categories != null)
        {
            foreach (CategoryMessage current in obj.categories)
            {
                ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
                SubItemToken token = ProtoWriter.StartSubItem(current, dest);
                Write(current, dest);
                ProtoWriter.EndSubItem(token, dest);
            }
        }
        if (obj.marketingBoxes != null)
        {
            foreach (MarketingBoxMessage current in obj.marketingBoxes)
            {
                ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
                SubItemToken token = ProtoWriter.StartSubItem(current, dest);
                Write(current, dest);
                ProtoWriter.EndSubItem(token, dest);
            }
        }
        if (obj.reusableViews != null)
        {
            foreach (LinkViewMessage current in obj.reusableViews)
            {
                ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
                SubItemToken token = ProtoWriter.StartSubItem(current, dest);
                Write(current, dest);
                ProtoWriter.EndSubItem(token, dest);
            }
        }
        // The early return only skips field 6 because news is the last field written; a field
        // added after it would need this turned back into an if-block.
        if (obj.news == null)
            return;
        foreach (NewsItemMessage current in obj.news)
        {
            ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
            SubItemToken token = ProtoWriter.StartSubItem(current, dest);
            Write(current, dest);
            ProtoWriter.EndSubItem(token, dest);
        }
    }

    /// <summary>
    /// Reads a ShopInfoMessage by dispatching on field numbers 1 to 6 through the nested if-chain.
    /// Each list field follows the same steps: reuse or create the list, read consecutive elements
    /// with TryReadFieldHeader, and assign only a list created in that branch.
    /// </summary>
    private static ShopInfoMessage Read(
      ShopInfoMessage obj,
      ProtoReader source)
    {
        int fieldNumber;
        // An empty sub-item ends the loop at once, and the instance is then created by the
        // fallback after it.
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            if (fieldNumber != 1)
            {
                if (fieldNumber != 2)
                {
                    if (fieldNumber != 3)
                    {
                        if (fieldNumber != 4)
                        {
                            if (fieldNumber != 5)
                            {
                                if (fieldNumber != 6)
                                {
                                    // Any field number outside 1 to 6 lands here and is skipped,
                                    // after the object has been created and noted.
                                    if (obj == null)
                                    {
                                        ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
                                        ProtoReader.NoteObject(shopInfoMessage, source);
                                        obj = shopInfoMessage;
                                    }
                                    source.SkipField();
                                }
                                else
                                {
                                    // Field 6, news entries.
                                    if (obj == null)
                                    {
                                        ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
                                        ProtoReader.NoteObject(shopInfoMessage, source);
                                        obj = shopInfoMessage;
                                    }
                                    // If a run of news elements is interrupted by another field,
                                    // the branch runs again when field 6 reappears and appends to
                                    // the list already stored on obj.
                                    List<NewsItemMessage> newsItemMessageList = obj.news;
                                    List<NewsItemMessage> original = newsItemMessageList;
                                    if (newsItemMessageList == null)
                                        newsItemMessageList = new List<NewsItemMessage>();
                                    fieldNumber = source.FieldNumber;
                                    do
                                    {
                                        SubItemToken token = ProtoReader.StartSubItem(source);
                                        // The null argument gives each element its own fresh
                                        // object; the child Read returns the instance it built.
                                        NewsItemMessage newsItemMessage = ProtoSerializer.Read((NewsItemMessage)null, source);
                                        ProtoReader.EndSubItem(token, source);
                                        newsItemMessageList.Add(newsItemMessage);
                                    }
                                    while (source.TryReadFieldHeader(fieldNumber));
                                    // Assignment happens only when the list was created in this
                                    // branch; an existing list has already been changed in place.
                                    List<NewsItemMessage> result = original == newsItemMessageList ? null : newsItemMessageList;
                                    if (result != null)
                                        obj.news = result;
                                }
                            }
                            else
                            {
                                // Field 5, reusable link views, read with the same consecutive-run
                                // loop.
                                if (obj == null)
                                {
                                    ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
                                    ProtoReader.NoteObject(shopInfoMessage, source);
                                    obj = shopInfoMessage;
                                }
                                List<LinkViewMessage> linkViewMessageList = obj.reusableViews;
                                List<LinkViewMessage> original = linkViewMessageList;
                                if (linkViewMessageList == null)
                                    linkViewMessageList = new List<LinkViewMessage>();
                                fieldNumber = source.FieldNumber;
                                do
                                {
                                    SubItemToken token = ProtoReader.StartSubItem(source);
                                    LinkViewMessage linkViewMessage = ProtoSerializer.Read((LinkViewMessage)null, source);
                                    ProtoReader.EndSubItem(token, source);
                                    linkViewMessageList.Add(linkViewMessage);
                                }
                                while (source.TryReadFieldHeader(fieldNumber));
                                List<LinkViewMessage> result = original == linkViewMessageList ? null : linkViewMessageList;
                                if (result != null)
                                    obj.reusableViews = result;
                            }
                        }
                        else
                        {
                            // Field 4, marketing boxes.
                            if (obj == null)
                            {
                                ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
                                ProtoReader.NoteObject(shopInfoMessage, source);
                                obj = shopInfoMessage;
                            }
                            List<MarketingBoxMessage> marketingBoxMessageList = obj.marketingBoxes;
                            List<MarketingBoxMessage> original = marketingBoxMessageList;
                            if (marketingBoxMessageList == null)
                                marketingBoxMessageList = new List<MarketingBoxMessage>();
                            fieldNumber = source.FieldNumber;
                            do
                            {
                                SubItemToken token = ProtoReader.StartSubItem(source);
                                MarketingBoxMessage marketingBoxMessage = ProtoSerializer.Read((MarketingBoxMessage)null, source);
                                ProtoReader.EndSubItem(token, source);
                                marketingBoxMessageList.Add(marketingBoxMessage);
                            }
                            while (source.TryReadFieldHeader(fieldNumber));
                            List<MarketingBoxMessage> result = original == marketingBoxMessageList ? null : marketingBoxMessageList;
                            if (result != null)
                                obj.marketingBoxes = result;
                        }
                    }
                    else
                    {
                        // Field 3, categories.
                        if (obj == null)
                        {
                            ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
                            ProtoReader.NoteObject(shopInfoMessage, source);
                            obj = shopInfoMessage;
                        }
                        List<CategoryMessage> categoryMessageList = obj.categories;
                        List<CategoryMessage> original = categoryMessageList;
                        if (categoryMessageList == null)
                            categoryMessageList = new List<CategoryMessage>();
                        fieldNumber = source.FieldNumber;
                        do
                        {
                            SubItemToken token = ProtoReader.StartSubItem(source);
                            CategoryMessage categoryMessage = ProtoSerializer.Read((CategoryMessage)null, source);
                            ProtoReader.EndSubItem(token, source);
                            categoryMessageList.Add(categoryMessage);
                        }
                        while (source.TryReadFieldHeader(fieldNumber));
                        List<CategoryMessage> result = original == categoryMessageList ? null : categoryMessageList;
                        if (result != null)
                            obj.categories = result;
                    }
                }
                else
                {
                    // Field 2, promo items.
                    if (obj == null)
                    {
                        ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
                        ProtoReader.NoteObject(shopInfoMessage, source);
                        obj = shopInfoMessage;
                    }
                    List<PromoItemMessage> promoItemMessageList = obj.promos;
                    List<PromoItemMessage> original = promoItemMessageList;
                    if (promoItemMessageList == null)
                        promoItemMessageList = new List<PromoItemMessage>();
                    fieldNumber = source.FieldNumber;
                    do
                    {
                        SubItemToken token = ProtoReader.StartSubItem(source);
                        PromoItemMessage promoItemMessage = ProtoSerializer.Read((PromoItemMessage)null, source);
                        ProtoReader.EndSubItem(token, source);
                        promoItemMessageList.Add(promoItemMessage);
                    }
                    while (source.TryReadFieldHeader(fieldNumber));
                    List<PromoItemMessage> result = original == promoItemMessageList ? null : promoItemMessageList;
                    if (result != null)
                        obj.promos = result;
                }
            }
            else
            {
                // Field 1, puzzles. This is the same element type UserInfoMessage carries in its
                // field 2, so both go through the same PuzzleMessage Read overload.
                if (obj == null)
                {
                    ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
                    ProtoReader.NoteObject(shopInfoMessage, source);
                    obj = shopInfoMessage;
                }
                List<PuzzleMessage> puzzleMessageList = obj.puzzles;
                List<PuzzleMessage> original = puzzleMessageList;
                if (puzzleMessageList == null)
                    puzzleMessageList = new List<PuzzleMessage>();
                fieldNumber = source.FieldNumber;
                do
                {
                    SubItemToken token = ProtoReader.StartSubItem(source);
                    PuzzleMessage puzzleMessage = ProtoSerializer.Read((PuzzleMessage)null, source);
                    ProtoReader.EndSubItem(token, source);
                    puzzleMessageList.Add(puzzleMessage);
                }
                while (source.TryReadFieldHeader(fieldNumber));
                List<PuzzleMessage> result = original == puzzleMessageList ? null : puzzleMessageList;
                if (result != null)
                    obj.puzzles = result;
            }
        }
        // Same fallback as for ErrorMessage: an empty payload yields an empty, noted
        // ShopInfoMessage.
        if (obj == null)
        {
            ShopInfoMessage shopInfoMessage = new ShopInfoMessage();
            ProtoReader.NoteObject(shopInfoMessage, source);
            obj = shopInfoMessage;
        }
        return obj;
    }

    /// <summary>
    /// Writes a UserInfoMessage: coins as field 1, unconditionally, then one field-2 sub-item per
    /// puzzle.
    /// </summary>
    private static void Write(UserInfoMessage obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(UserInfoMessage))
            ThrowUnexpectedSubtype(typeof(UserInfoMessage), obj.GetType());

        // Coins are written even when zero, so field 1 is always on the wire; for example 250
        // coins encodes as 0x08 0xFA 0x01, and any negative value as an Int32 varint takes ten
        // bytes.
        int coins = obj.coins;
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
        ProtoWriter.WriteInt32(coins, dest);
        // As in ShopInfoMessage, the early return is only correct because puzzles is the last
        // field written.
        if (obj.puzzles == null)
            return;
        foreach (PuzzleMessage current in obj.puzzles)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            SubItemToken token = ProtoWriter.StartSubItem(current, dest);
            Write(current, dest);
            ProtoWriter.EndSubItem(token, dest);
        }
    }

    /// <summary>
    /// Reads a UserInfoMessage: field 1 replaces coins each time it appears, field 2 appends
    /// puzzles, and anything else is skipped.
    /// </summary>
    private static UserInfoMessage Read(
      UserInfoMessage obj,
      ProtoReader source)
    {
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            if (fieldNumber != 1)
            {
                if (fieldNumber != 2)
                {
                    if (obj == null)
                    {
                        UserInfoMessage userInfoMessage = new UserInfoMessage();
                        ProtoReader.NoteObject(userInfoMessage, source);
                        obj = userInfoMessage;
                    }
                    source.SkipField();
                }
                else
                {
                    // Field 2 puzzles follow the same list reuse and consecutive-run reading as
                    // the other repeated fields in this class.
                    if (obj == null)
                    {
                        UserInfoMessage userInfoMessage = new UserInfoMessage();
                        ProtoReader.NoteObject(userInfoMessage, source);
                        obj = userInfoMessage;
                    }
                    List<PuzzleMessage> puzzleMessageList = obj.puzzles;
                    List<PuzzleMessage> original = puzzleMessageList;
                    if (puzzleMessageList == null)
                        puzzleMessageList = new List<PuzzleMessage>();
                    fieldNumber = source.FieldNumber;
                    do
                    {
                        SubItemToken token = ProtoReader.StartSubItem(source);
                        PuzzleMessage puzzleMessage = ProtoSerializer.Read((PuzzleMessage)null, source);
                        ProtoReader.EndSubItem(token, source);
                        puzzleMessageList.Add(puzzleMessage);
                    }
                    while (source.TryReadFieldHeader(fieldNumber));
                    List<PuzzleMessage> result = original == puzzleMessageList ? null : puzzleMessageList;
                    if (result != null)
                        obj.puzzles = result;
                }
            }
            else
            {
                if (obj == null)
                {
                    UserInfoMessage userInfoMessage = new UserInfoMessage();
                    ProtoReader.NoteObject(userInfoMessage, source);
                    obj = userInfoMessage;
                }
                // ReadInt32 accepts the varint form Write produces; a repeated field 1 overwrites
                // the earlier value.
                obj.coins = source.ReadInt32();
            }
        }
        if (obj == null)
        {
            UserInfoMessage userInfoMessage = new UserInfoMessage();
            ProtoReader.NoteObject(userInfoMessage, source);
            obj = userInfoMessage;
        }
        return obj;
    }

    /// <summary>
    /// Writes a RegistrationResponseMessage: authId (1) and accessToken (2) only when non-null,
    /// then authIdType (3) unconditionally.
    /// </summary>
    private static void Write(RegistrationResponseMessage obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(RegistrationResponseMessage))
            ThrowUnexpectedSubtype(typeof(RegistrationResponseMessage), obj.GetType());

        // Null strings are left off the wire, so a reader keeps its default for that property.
        if (obj.authId != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
            ProtoWriter.WriteString(obj.authId, dest);
        }
        if (obj.accessToken != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            ProtoWriter.WriteString(obj.accessToken, dest);
        }
        // The auth type is always written, so a reader can tell TEMP (0) from a field
        // that was never sent only by this presence.
        ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
        // Each member has a literal wire number; GOOGLE, for instance, goes out as 0x18 0x02
        // (field 3 varint, value 2).
        AuthIdType authIdType = obj.authIdType;
        switch (authIdType)
        {
            case AuthIdType.TEMP:
                ProtoWriter.WriteInt32(0, dest);
                break;
            case AuthIdType.GAMECENTER:
                ProtoWriter.WriteInt32(1, dest);
                break;
            case AuthIdType.GOOGLE:
                ProtoWriter.WriteInt32(2, dest);
                break;
            case AuthIdType.AMAZON:
                ProtoWriter.WriteInt32(3, dest);
                break;
            default:
                // An undefined AuthIdType value throws after the field-3 header has been emitted,
                // leaving the output incomplete.
                ProtoWriter.ThrowEnumException(dest, authIdType);
                break;
        }
    }

    /// <summary>
    /// Reads a RegistrationResponseMessage: strings in fields 1 and 2 and the enum in field 3, with
    /// the last occurrence winning for each and unknown fields skipped.
    /// </summary>
    private static RegistrationResponseMessage Read(
      RegistrationResponseMessage obj,
      ProtoReader source)
    {
        // Scratch value for decoding field 3; only a mapped member reaches obj.authIdType, because
        // every other number throws first.
        AuthIdType authIdType = new AuthIdType();
        int fieldNumber;
        while ((fieldNumber = source.ReadFieldHeader()) > 0)
        {
            if (fieldNumber != 1)
            {
                if (fieldNumber != 2)
                {
                    if (fieldNumber != 3)
                    {
                        if (obj == null)
                        {
                            RegistrationResponseMessage responseMessage = new RegistrationResponseMessage();
                            ProtoReader.NoteObject(responseMessage, source);
                            obj = responseMessage;
                        }
                        source.SkipField();
                    }
                    else
                    {
                        if (obj == null)
                        {
                            RegistrationResponseMessage responseMessage = new RegistrationResponseMessage();
                            ProtoReader.NoteObject(responseMessage, source);
                            obj = responseMessage;
                        }
                        // Reverses Write's table: 3 becomes AMAZON, while 4 or any other number
                        // throws through ThrowEnumException.
                        int value = source.ReadInt32();
                        switch (value)
                        {
                            case 0:
                                authIdType = AuthIdType.TEMP;
                                break;
                            case 1:
                                authIdType = AuthIdType.GAMECENTER;
                                break;
                            case 2:
                                authIdType = AuthIdType.GOOGLE;
                                break;
                            case 3:
                                authIdType = AuthIdType.AMAZON;
                                break;
                            default:
                                source.ThrowEnumException(typeof (AuthIdType), value);
                                break;
                        }
                        obj.authIdType = authIdType;
                    }
                }
                else
                {
                    if (obj == null)
                    {
                        RegistrationResponseMessage responseMessage = new RegistrationResponseMessage();
                        ProtoReader.NoteObject(responseMessage, source);
                        obj = responseMessage;
                    }
                    // The null check only lets a returned string replace the current accessToken;
                    // authId below is read the same way.
                    string str = source.ReadString();
                    if (str != null)
                        obj.accessToken = str;
                }
            }
            else
            {
                if (obj == null)
                {
                    RegistrationResponseMessage responseMessage = new RegistrationResponseMessage();
                    ProtoReader.NoteObject(responseMessage, source);
                    obj = responseMessage;
                }
                string str = source.ReadString();
                if (str != null)
                    obj.authId = str;
            }
        }
        // Same fallback as the other readers: an empty payload still yields a noted, non-null
        // instance.
        if (obj == null)
        {
            RegistrationResponseMessage responseMessage = new RegistrationResponseMessage();
            ProtoReader.NoteObject(responseMessage, source);
            obj = responseMessage;
        }
        return obj;
    }

    /// <summary>
    /// Writes a StoreProductIdsMessage: each product id as its own field-1 string, then the store
    /// type as field 2.
    /// </summary>
    private static void Write(StoreProductIdsMessage obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(StoreProductIdsMessage))
            ThrowUnexpectedSubtype(typeof(StoreProductIdsMessage), obj.GetType());

        if (obj.productIds != null)
        {
            // Repeated strings get one header and one length-prefixed UTF-8 value per id, in list
            // order; a list of two ids produces two separate field-1 entries.
            foreach (string current in obj.productIds)
            {
                ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
                ProtoWriter.WriteString(current, dest);
            }
        }
        // The store type follows the ids; field order on the wire does not matter to a protobuf
        // reader, but it is always present, even for APPSTORE (0).
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
        // For example PLAYSTORE encodes as 0x10 0x01, where header byte 0x10 is field 2 with the
        // varint wire type.
        StoreType storeType = obj.storeType;
        // APPSTORE, PLAYSTORE and AMAZONSTORE are fixed to 0, 1 and 2 on the wire; a new StoreType
        // member needs its own case here.
        switch (storeType)
        {
            case StoreType.APPSTORE:
                ProtoWriter.WriteInt32(0, dest);
                break;
            case StoreType.PLAYSTORE:
                ProtoWriter.WriteInt32(1, dest);
                break;
            case StoreType.AMAZONSTORE:
                ProtoWriter.WriteInt32(2, dest);
                break;
            default:
                // An undefined StoreType value throws after the field-2 header has already been
                // written.
                ProtoWriter.ThrowEnumException(dest, storeType);
                break;
        }
    }
}
