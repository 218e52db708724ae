using System;
using System.Linq;
using System.Security.Authentication;
using Backend;
using PeldeRen;
using ProtoDataModel;
using Xunit;

// Every PeldeRen service call, over HTTPS against the backend stand-in.
public class BackendServiceTests
{
    /// <summary>
    /// One server instance serves every test in the process, and its accounts, receipts and push
    /// registrations persist between tests.
    /// </summary>
    static readonly BackendServer server = BackendServer.Shared;
    readonly UserService users = new UserService("localhost", server.Port, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_7);
    readonly ShopService shop = new ShopService("localhost", server.Port, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_7);

    /// <summary>
    /// Registers a new temporary account and turns the reply's id type, id and token into
    /// credentials for later calls; the balances checked below show that each such account starts
    /// with 100 coins.
    /// </summary>
    UserCredentials TempUser()
    {
        RegistrationResponseMessage r = users.registerUser(StoreType.PLAYSTORE);
        return new UserCredentials(r.authIdType, r.authId, r.accessToken);
    }

    [Fact]
    public void RegisterUserTemporaryAndWithGameAccount()
    {
        RegistrationResponseMessage temp = users.registerUser(StoreType.PLAYSTORE);
        Assert.Equal(AuthIdType.TEMP, temp.authIdType);
        Assert.NotEmpty(temp.accessToken);
        string id = "player-" + Guid.NewGuid();
        RegistrationResponseMessage game = users.registerUser(id, AuthIdType.GOOGLE, StoreType.PLAYSTORE);
        Assert.Equal((id, AuthIdType.GOOGLE), (game.authId, game.authIdType));
        // Registering the same game-account id a second time gives back the same access token, so
        // the existing account is found rather than a new one made.
        Assert.Equal(game.accessToken, users.registerUser(id, AuthIdType.GOOGLE, StoreType.PLAYSTORE).accessToken);
    }

    [Fact]
    public void LinkingTempUserKeepsCoinsAndPuzzles()
    {
        UserCredentials temp = TempUser();
        // Spends 30 of the temporary account's 100 coins before the link, so the linked account
        // must show 100 - 30 = 70 coins and exactly this one puzzle.
        shop.buyPuzzle("harbour", 30, temp);
        RegistrationResponseMessage linked = users.connectTempUserToAuthenticationProvider(temp, "player-" + Guid.NewGuid(), AuthIdType.GOOGLE);
        UserInfoMessage info = shop.getCombinedInfo(new UserCredentials(linked.authIdType, linked.authId, linked.accessToken), "en", "DE").userInfo;
        Assert.Equal(70, info.coins);
        Assert.Equal("harbour", info.puzzles.Single().id);
        // The right temporary id with a wrong token is refused, and nothing is linked.
        Assert.Throws<AuthenticationException>(() => users.connectTempUserToAuthenticationProvider(new UserCredentials(AuthIdType.TEMP, temp.AuthId, "wrong"), "x", AuthIdType.GOOGLE));
    }

    [Fact]
    public void CombinedInfoForAnonymousAndRegisteredUser()
    {
        CombinedInfoMessage anonymous = shop.getCombinedInfo(UserCredentials.AnonymousUser, "en", "DE");
        Assert.Equal(4, anonymous.shopInfo.puzzles.Count);
        // Without credentials the shop lists its puzzles without full images, and the user part
        // has no puzzle list at all (null, not an empty list).
        Assert.All(anonymous.shopInfo.puzzles, p => Assert.Null(p.fullImage));
        Assert.Equal("spring_bundle", anonymous.shopInfo.promos.Single().id);
        Assert.Equal(6, anonymous.storeProducts.products.Count);
        Assert.Null(anonymous.userInfo.puzzles);
        UserCredentials user = TempUser();
        // Sunset costs 0, so the balance stays at 100; an owned puzzle's full image is a URL on
        // the server's own port.
        shop.buyPuzzle("sunset", 0, user);
        CombinedInfoMessage registered = shop.getCombinedInfo(user, "en", "DE");
        Assert.Equal(100, registered.userInfo.coins);
        Assert.Equal("https://localhost:" + server.Port + "/images/sunset_full.png", registered.userInfo.puzzles.Single().fullImage);
    }

    [Fact]
    public void BuyPuzzle()
    {
        UserCredentials user = TempUser();
        PurchasedPuzzlesMessage bought = shop.buyPuzzle("castle", 80, user);
        // 100 - 80 = 20 coins are left.
        Assert.Equal(20, bought.newCoinsBalance);
        Assert.NotNull(bought.puzzles.Single().fullImage);
        // Harbour costs 30, more than the 20 left; castle is already owned; the id nothing is
        // unknown. Each refusal arrives as its own exception type.
        Assert.Throws<InsufficientFundsException>(() => shop.buyPuzzle("harbour", 30, user));
        Assert.Throws<EntityAlreadyOwnedException>(() => shop.buyPuzzle("castle", 80, user));
        Assert.Throws<EntityNotFoundException>(() => shop.buyPuzzle("nothing", 1, user));
    }

    [Fact]
    public void BuyPromoItem()
    {
        UserCredentials user = TempUser();
        PurchasedPuzzlesMessage bought = shop.buyPromoItem("spring_bundle", 90, user);
        // The bundle costs 90 of the 100 coins, leaving 10, and its puzzles come back in the order
        // harbour, castle.
        Assert.Equal(new[] { "harbour", "castle" }, bought.puzzles.Select(p => p.id));
        Assert.Equal(10, bought.newCoinsBalance);
        // The 60 asked here is more than the 10 left, yet the refusal reports the expiry, not the
        // lack of funds.
        Assert.Throws<OfferExpiredException>(() => shop.buyPromoItem("winter_bundle", 60, user));
    }

    [Fact]
    public void GoogleDeveloperPayload()
    {
        UserCredentials user = TempUser();
        // Each request gives a new payload; credentials of an account that does not exist are
        // refused.
        Assert.NotEqual(shop.getNewGoogleDeveloperPayload(user), shop.getNewGoogleDeveloperPayload(user));
        Assert.Throws<AuthenticationException>(() => shop.getNewGoogleDeveloperPayload(new UserCredentials(AuthIdType.TEMP, "nobody", "x")));
    }

    [Fact]
    public void RedeemReceipt()
    {
        UserCredentials user = TempUser();
        // The data contains +, / and =, and the paid receipt is registered under exactly this
        // text, so redemption succeeds only if the string reaches the server unchanged.
        ReceiptMessage receipt = new ReceiptMessage { data = "receipt+/=" + Guid.NewGuid(), type = StoreType.PLAYSTORE, productId = "puzzle.coinpack.2" };
        // The server refuses a receipt it has not been told is paid.
        Assert.Throws<ReceiptNotValidException>(() => shop.redeemReceipt(receipt, user, "DE"));
        server.RegisterPaidReceipt(receipt.data, "puzzle.coinpack.2");
        RedemptionResponseMessage redeemed = shop.redeemReceipt(receipt, user, "DE");
        // A fresh account holds 100 coins, so pack 2 adds 250 to reach 350.
        Assert.Equal(350, redeemed.newCoinsBalance);
        Assert.Equal("puzzle.coinpack.2", redeemed.redeemedProduct.googleProductId);
        // The same receipt cannot be redeemed twice.
        Assert.Throws<ReceiptAlreadyRedeemedException>(() => shop.redeemReceipt(receipt, user, "DE"));
    }

    [Fact]
    public void RegisterForPushAndUnregister()
    {
        PushService push = new PushService("localhost", server.Port, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_7);
        string first = "reg-" + Guid.NewGuid(), second = "reg-" + Guid.NewGuid();
        // The first registration has no previous id and names the user; the second passes the
        // first id as the one it replaces and no user, which takes the first id off the server.
        push.registerForPush(null, first, PushServiceType.GCM, "en", "DE", TempUser());
        push.registerForPush(first, second, PushServiceType.GCM, "en", "DE", null);
        Assert.False(server.IsRegisteredForPush(first));
        Assert.True(server.IsRegisteredForPush(second));
        push.unregisterFromPush(second);
        Assert.False(server.IsRegisteredForPush(second));
    }

    [Fact]
    public void PostBug()
    {
        // The text mixes ~, > and ? with a unique tail, so the check below finds exactly this
        // report and shows that the text arrives unchanged.
        string text = "Crash in ~~>>?? view " + Guid.NewGuid();
        new CommonService("localhost", server.Port, ClientDeviceType.ANDROID_SMALL, ClientVersion.V1_7).postBug(new BugReportMessage { message = text });
        Assert.Contains(server.BugReports, r => r.message == text);
    }

    [Fact]
    public void OldClientMustUpdate()
    {
        // A client at V0_1 is refused with UpdateRequiredException, even for the anonymous call
        // that works at V1_7.
        ShopService old = new ShopService("localhost", server.Port, ClientDeviceType.ANDROID_SMALL, ClientVersion.V0_1);
        Assert.Throws<UpdateRequiredException>(() => old.getCombinedInfo(UserCredentials.AnonymousUser, "en", "DE"));
    }
}
