/*
 * Routes the integer-keyed serialize and deserialize calls of protobuf-net's TypeModel to
 * statically typed Write and Read overloads, one for each model type. Each switch casts the boxed
 * value to the type that its key stands for. It then hands the value, with the writer or reader,
 * to the matching overload. Both switches map every key to the same type, so a value written under
 * key 15 as a StoreProductMessage is read back under key 15 as a StoreProductMessage. Keys 34 to
 * 39 are enums, and their reads go through small helpers that accept a null value.
 */
using ProtoBuf;
using ProtoBuf.Meta;

using ProtoDataModel;

public sealed partial class ProtoSerializer : TypeModel
{
    /// <summary>
    /// Writes value through the overload for its key's type. A value whose runtime type does not
    /// match the cast throws InvalidCastException. A key outside 0 to 39 matches no case and writes
    /// nothing.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest)
    { 
    switch(key){
    // Key 0 passes value as object without a cast, unlike every other key.
    case 0: Write(value, dest); break;
    case 1: Write((ReceiptMessage) value, dest); break;
    case 2: Write((RedemptionResponseMessage) value, dest); break;
    case 3: Write((PuzzleMessage) value, dest); break;
    case 4: Write((ErrorMessage) value, dest); break;
    case 5: Write((ShopInfoMessage) value, dest); break;
    case 6: Write((UserInfoMessage) value, dest); break;
    case 7: Write((RegistrationResponseMessage) value, dest); break;
    case 8: Write((StoreProductIdsMessage) value, dest); break;
    case 9: Write((PurchasedPuzzlesMessage) value, dest); break;
    case 10: Write((PromoItemMessage) value, dest); break;
    case 11: Write((CategoryMessage) value, dest); break;
    case 12: Write((KeyValueMessage) value, dest); break;
    case 13: Write((WrappedKeyValueMessage) value, dest); break;
    case 14: Write((StoreProductContentMessage) value, dest); break;
    case 15: Write((StoreProductMessage) value, dest); break;
    case 16: Write((StoreProductsMessage) value, dest); break;
    case 17: Write((StoreProductDescriptionMessage) value, dest); break;
    case 18: Write((CombinedInfoMessage) value, dest); break;
    case 19: Write((BugReportMessage) value, dest); break;
    case 20: Write((PuzzleSession) value, dest); break;
    case 21: Write((PuzzleSessionInteractions) value, dest); break;
    case 22: Write((PuzzleSave) value, dest); break;
    case 23: Write((PuzzlePieceSave) value, dest); break;
    case 24: Write((ReferenceCardSave) value, dest); break;
    case 25: Write((PuzzlePunchRating) value, dest); break;
    case 26: Write((PuzzlePunchRatings) value, dest); break;
    case 27: Write((DeveloperPayloadMessage) value, dest); break;
    case 28: Write((MarketingBoxMessage) value, dest); break;
    case 29: Write((LinkBlockMessage) value, dest); break;
    case 30: Write((LinkViewMessage) value, dest); break;
    case 31: Write((RestrictedItemMessage) value, dest); break;
    case 32: Write((NewsItemMessage) value, dest); break;
    case 33: Write((NewsItemParagraph) value, dest); break;
    // For enum keys the cast unboxes value, so it must be a boxed value of that exact enum type. A
    // null value throws here instead of falling back to the enum default, which differs from the
    // read helpers below.
    case 34: Write((StoreType) value, dest); break;
    case 35: Write((Tag) value, dest); break;
    case 36: Write((ErrorType) value, dest); break;
    case 37: Write((AuthIdType) value, dest); break;
    case 38: Write((StoreProductContentType) value, dest); break;
    case 39: Write((StoreProductDescriptionType) value, dest); break;
    }
    }

    /// <summary>
    /// Returns the object produced by the Read overload for the key's type. The value argument is
    /// the existing instance, which may be null, and it is passed through to that overload.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader source)
    { 
    switch(key){
    case 0: return Read(value, source);
    case 1: return Read((ReceiptMessage) value, source);
    case 2: return Read((RedemptionResponseMessage) value, source);
    case 3: return Read((PuzzleMessage) value, source);
    case 4: return Read((ErrorMessage) value, source);
    case 5: return Read((ShopInfoMessage) value, source);
    case 6: return Read((UserInfoMessage) value, source);
    case 7: return Read((RegistrationResponseMessage) value, source);
    case 8: return Read((StoreProductIdsMessage) value, source);
    case 9: return Read((PurchasedPuzzlesMessage) value, source);
    case 10: return Read((PromoItemMessage) value, source);
    case 11: return Read((CategoryMessage) value, source);
    case 12: return Read((KeyValueMessage) value, source);
    case 13: return Read((WrappedKeyValueMessage) value, source);
    case 14: return Read((StoreProductContentMessage) value, source);
    case 15: return Read((StoreProductMessage) value, source);
    case 16: return Read((StoreProductsMessage) value, source);
    case 17: return Read((StoreProductDescriptionMessage) value, source);
    case 18: return Read((CombinedInfoMessage) value, source);
    case 19: return Read((BugReportMessage) value, source);
    case 20: return Read((PuzzleSession) value, source);
    case 21: return Read((PuzzleSessionInteractions) value, source);
    case 22: return Read((PuzzleSave) value, source);
    case 23: return Read((PuzzlePieceSave) value, source);
    case 24: return Read((ReferenceCardSave) value, source);
    case 25: return Read((PuzzlePunchRating) value, source);
    case 26: return Read((PuzzlePunchRatings) value, source);
    case 27: return Read((DeveloperPayloadMessage) value, source);
    case 28: return Read((MarketingBoxMessage) value, source);
    case 29: return Read((LinkBlockMessage) value, source);
    case 30: return Read((LinkViewMessage) value, source);
    case 31: return Read((RestrictedItemMessage) value, source);
    case 32: return Read((NewsItemMessage) value, source);
    case 33: return Read((NewsItemParagraph) value, source);
    // The enum keys go through helpers because casting a null value straight to an enum type would
    // throw while unboxing.
    case 34: return ReadStoreType(value, source);
    case 35: return ReadTag(value, source);
    case 36: return ReadErrorType(value, source);
    case 37: return ReadAuthIdType(value, source);
    case 38: return ReadStoreProductContentType(value, source);
    case 39: return ReadStoreProductDescriptionType(value, source);
    // Any key outside 0 to 39 returns null instead of throwing.
    default: return null; }
    }

    /// <summary>
    /// Reads a StoreType. When value is null, default(StoreType), the enum's zero value, is passed
    /// instead, and the result is boxed back to object. For example, a null value becomes
    /// Read(default(StoreType), source), and a boxed StoreType is unboxed and passed as is. The
    /// five helpers that follow repeat this pattern for their own enum.
    /// </summary>
    internal static object ReadStoreType(object value, ProtoReader source)
    {
    return value == null ? Read(default(StoreType), source) : Read((StoreType) value, source);
    }

    internal static object ReadTag(object value, ProtoReader source)
    {
    return value == null ? Read(default(Tag), source) : Read((Tag) value, source);
    }

    internal static object ReadErrorType(object value, ProtoReader source)
    {
    return value == null ? Read(default(ErrorType), source) : Read((ErrorType) value, source);
    }

    internal static object ReadAuthIdType(object value, ProtoReader source)
    {
    return value == null ? Read(default(AuthIdType), source) : Read((AuthIdType) value, source);
    }

    internal static object ReadStoreProductContentType(object value, ProtoReader source)
    {
    return value == null ? Read(default(StoreProductContentType), source) : Read((StoreProductContentType) value, source);
    }

    internal static object ReadStoreProductDescriptionType(object value, ProtoReader source)
    {
    // As in the other helpers, a non-null value of a different type throws InvalidCastException
    // here rather than being treated as absent.
    return value == null ? Read(default(StoreProductDescriptionType), source) : Read((StoreProductDescriptionType) value, source);
    }
}
