/*
 * Checks how BaseService turns an error reply into an exception. ErrorReader serializes an
 * ErrorMessage with SerializerImpl and hands the stream to the inherited handleError, as a reply
 * from the server would arrive, and the static Read builds that message from an error type and
 * optional key and value strings. Each error type must give its own exception type carrying the
 * message text. User-blocked errors must carry their details only when all of them came, and a
 * type without a mapping must return without throwing.
 */
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using PeldeRen;
using ProtoDataModel;
using Xunit;

public class BaseServiceTests
{
    class ErrorReader : BaseService
    {
        /// <summary>
        /// handleError reads through this serializer, so it has to be set before Read is called.
        /// </summary>
        public ErrorReader() { serializer = new SerializerImpl(); }

        public void Read(ErrorMessage error) { handleError(serializer.serializeToStream(error)); }
    }

    static void Read(ErrorType type, params string[] data)
    {
        // The list stays null when no strings are given, so errors without data reach handleError
        // with no list at all. The strings go in pairs of key then value, so their count must be
        // even.
        List<KeyValueMessage> pairs = null;
        for (int i = 0; i < data.Length; i += 2)
        {
            if (pairs == null) pairs = new List<KeyValueMessage>();
            pairs.Add(new KeyValueMessage { key = data[i], value = data[i + 1] });
        }
        new ErrorReader().Read(new ErrorMessage { type = type, message = "text", data = pairs });
    }

    [Theory]
    [InlineData(ErrorType.NOT_AUTHORIZED, typeof(AuthenticationException))]
    [InlineData(ErrorType.INSUFFICIENT_FUNDS, typeof(InsufficientFundsException))]
    [InlineData(ErrorType.RECEIPT_INVALID, typeof(ReceiptNotValidException))]
    [InlineData(ErrorType.INTERNAL_SERVER_ERROR, typeof(ServerException))]
    [InlineData(ErrorType.RECEIPT_ALREADY_REDEEMED, typeof(ReceiptAlreadyRedeemedException))]
    [InlineData(ErrorType.OFFER_EXPIRED, typeof(OfferExpiredException))]
    [InlineData(ErrorType.ENTITY_ALREADY_OWNED, typeof(EntityAlreadyOwnedException))]
    [InlineData(ErrorType.ENTITY_NOT_FOUND, typeof(EntityNotFoundException))]
    [InlineData(ErrorType.UPDATE_REQUIRED, typeof(UpdateRequiredException))]
    [InlineData(ErrorType.USER_MOVED, typeof(UserBlockedException))]
    [InlineData(ErrorType.USER_DEACTIVATED, typeof(UserBlockedException))]
    public void ErrorBecomesItsException(ErrorType type, Type expected)
    {
        // The exception's message is the ErrorMessage's message text.
        Exception e = Assert.Throws(expected, () => Read(type));
        Assert.Equal("text", e.Message);
    }

    [Fact]
    public void UserBlockedCarriesItsDetailsOnlyWhenAllKeysCame()
    {
        // All three keys came: the lower-case reason moved still gives MOVED, and the id type and
        // the id are filled in.
        UserBlockedException full = Assert.Throws<UserBlockedException>(() =>
            Read(ErrorType.USER_MOVED, "reason", "moved", "authIdType", "GOOGLE", "authId", "u1"));
        Assert.Equal((UserBlockedReason.MOVED, AuthIdType.GOOGLE, "u1"), (full.Reason, full.AuthIdType, full.AuthId));
        // Without the authIdType key the details are left out, so AuthId stays null although an
        // authId was sent.
        UserBlockedException partial = Assert.Throws<UserBlockedException>(() =>
            Read(ErrorType.USER_DEACTIVATED, "reason", "MOVED", "authId", "u1"));
        Assert.Null(partial.AuthId);
    }

    [Fact]
    public void UnmappedErrorReturns()
    {
        // Passes only if handleError returns without throwing.
        Read(ErrorType.EXTERNAL_SERVICE_UNAVAILABLE);
    }
}
