// Stand-in for the game's backend server: users, coins, owned puzzles, receipts and push registrations,
// kept in the file that PUZZLE_BACKEND_STATE names (in memory without it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProtoDataModel;

namespace Backend
{
    class Offer
    {
        public DateTime Expires { get; set; }
        public PromoItemMessage Item { get; set; }
    }

    /// <summary>
    /// The catalogue data file beside the stand-in.
    /// </summary>
    class Catalogue
    {
        public int StartCoins { get; set; }
        public ClientVersion MinClientVersion { get; set; }
        public List<CategoryMessage> Categories { get; set; }
        public List<PuzzleMessage> Puzzles { get; set; }
        public List<Offer> Promos { get; set; }
        public List<NewsItemMessage> News { get; set; }
        public List<MarketingBoxMessage> MarketingBoxes { get; set; }
        public List<LinkViewMessage> ReusableViews { get; set; }
        public List<StoreProductMessage> CoinPacks { get; set; }
    }

    class User
    {
        public HashSet<string> Ids = new HashSet<string>();
        public string AccessToken = Guid.NewGuid().ToString("N");
        public int Coins;
        public HashSet<string> Puzzles = new HashSet<string>();
        public List<string> Payloads = new List<string>();
    }

    /// <summary>
    /// What the state file holds: each user once, with the ids it is found under.
    /// </summary>
    class SavedState
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public List<User> Users = new List<User>();
        public HashSet<string> RedeemedReceipts = new HashSet<string>();
        public Dictionary<string, string> PaidReceipts = new Dictionary<string, string>();
        public Dictionary<string, string> PushRegistrations = new Dictionary<string, string>();
    }

    class GameState
    {
        public static readonly ProtoSerializer Model = new ProtoSerializer();

        readonly Catalogue catalogue;
        readonly string statePath;
        // Keyed by authIdType and authId; a linked temporary user is found under both of its ids.
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly HashSet<string> redeemedReceipts = new HashSet<string>();
        public readonly Dictionary<string, string> PaidReceipts = new Dictionary<string, string>();
        public readonly Dictionary<string, string> PushRegistrations = new Dictionary<string, string>();
        public readonly List<BugReportMessage> BugReports = new List<BugReportMessage>();

        public GameState(string cataloguePath, string statePath)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            options.Converters.Add(new JsonStringEnumConverter());
            catalogue = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(cataloguePath), options);
            this.statePath = statePath;
            if (statePath == null || !File.Exists(statePath)) return;
            SavedState saved = JsonSerializer.Deserialize<SavedState>(File.ReadAllText(statePath), SavedState.Options);
            saved.Users.ForEach(user => user.Ids.ToList().ForEach(id => users[id] = user));
            redeemedReceipts.UnionWith(saved.RedeemedReceipts);
            saved.PaidReceipts.ToList().ForEach(p => PaidReceipts[p.Key] = p.Value);
            saved.PushRegistrations.ToList().ForEach(p => PushRegistrations[p.Key] = p.Value);
        }

        /// <summary>
        /// Writes the state to its file, if it has one, so that the next start meets the same players.
        /// </summary>
        public void Save()
        {
            if (statePath == null) return;
            SavedState saved = new SavedState { Users = users.Values.Distinct().ToList(), RedeemedReceipts = redeemedReceipts, PaidReceipts = PaidReceipts, PushRegistrations = PushRegistrations };
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(statePath)));
            File.WriteAllText(statePath + ".new", JsonSerializer.Serialize(saved, SavedState.Options));
            File.Move(statePath + ".new", statePath, true);
        }

        public object Handle(Request r)
        {
            if (Parse<ClientVersion>(r, "clientVersion") < catalogue.MinClientVersion)
            {
                throw new ServiceError(ErrorType.UPDATE_REQUIRED, "Client version " + r.Parameters["clientVersion"] + " is too old.");
            }
            switch (r.Path)
            {
                case "services/public/registerUser": return RegisterUser(r);
                case "services/secure/connectTempUserToAuthenticationProvider": return Connect(r);
                case "services/secure/getCombinedInfo": return CombinedInfo(r);
                case "services/secure/buyPuzzle": return BuyPuzzle(r);
                case "services/secure/buyPromoItem": return BuyPromoItem(r);
                case "services/secure/redeemReceipt": return Redeem(r);
                case "services/secure/getNewGoogleDeveloperPayload": return Payload(r);
                case "services/public/registerForPush":
                    PushRegistrations.Remove(r.Parameters["oldRegistrationId"]);
                    PushRegistrations[r.Parameters["registrationId"]] = Parse<PushServiceType>(r, "type") + " " + r.Parameters["language"] + "_" + r.Parameters["country"];
                    return null;
                case "services/public/unregisterFromPush":
                    PushRegistrations.Remove(r.Parameters["registrationId"]);
                    return null;
                case "services/public/postBug":
                    BugReports.Add(Decode<BugReportMessage>(r.Parameters["report"]));
                    return null;
                default: throw new KeyNotFoundException(r.Path);
            }
        }

        RegistrationResponseMessage RegisterUser(Request r)
        {
            Parse<StoreType>(r, "storeType");
            AuthIdType type = r.Parameters.ContainsKey("authId") ? Parse<AuthIdType>(r, "authIdType") : AuthIdType.TEMP;
            string id = type == AuthIdType.TEMP ? Guid.NewGuid().ToString("N") : r.Parameters["authId"];
            User user;
            if (!users.TryGetValue(Key(type, id), out user))
            {
                users[Key(type, id)] = user = new User { Ids = { Key(type, id) }, Coins = catalogue.StartCoins };
            }
            return new RegistrationResponseMessage { authId = id, authIdType = type, accessToken = user.AccessToken };
        }

        RegistrationResponseMessage Connect(Request r)
        {
            User user = Authenticate(r);
            AuthIdType type = Parse<AuthIdType>(r, "authIdType");
            string id = r.Parameters["authId"];
            User owner;
            if (users.TryGetValue(Key(type, id), out owner) && owner != user)
            {
                throw new ServiceError(ErrorType.ENTITY_ALREADY_OWNED, type + " " + id + " belongs to another user.");
            }
            users[Key(type, id)] = user;
            user.Ids.Add(Key(type, id));
            return new RegistrationResponseMessage { authId = id, authIdType = type, accessToken = user.AccessToken };
        }

        CombinedInfoMessage CombinedInfo(Request r)
        {
            User user = r.AuthId == "anonymous" && r.AccessToken == "anonymous" ? null : Authenticate(r);
            ShopInfoMessage shop = new ShopInfoMessage
            {
                puzzles = catalogue.Puzzles.Where(p => user == null || !user.Puzzles.Contains(p.id)).Select(p => Puzzle(p, user, r)).ToList(),
                promos = catalogue.Promos.Where(o => o.Expires > DateTime.UtcNow).Select(o => Clone(o.Item)).ToList(),
                categories = catalogue.Categories,
                marketingBoxes = catalogue.MarketingBoxes,
                reusableViews = catalogue.ReusableViews,
                news = catalogue.News.Select(n => Clone(n)).ToList()
            };
            shop.promos.ForEach(p => p.promoImage = Url(r, p.id));
            shop.news.ForEach(n => n.newsImage = Url(r, "news" + shop.news.IndexOf(n)));
            UserInfoMessage userInfo = new UserInfoMessage
            {
                coins = user == null ? 0 : user.Coins,
                puzzles = catalogue.Puzzles.Where(p => user != null && user.Puzzles.Contains(p.id)).Select(p => Puzzle(p, user, r)).ToList()
            };
            return new CombinedInfoMessage { shopInfo = shop, userInfo = userInfo, storeProducts = StoreProducts() };
        }

        PurchasedPuzzlesMessage BuyPuzzle(Request r)
        {
            User user = Authenticate(r);
            PuzzleMessage puzzle = catalogue.Puzzles.FirstOrDefault(p => p.id == r.Parameters["puzzleId"]);
            if (puzzle == null) throw new ServiceError(ErrorType.ENTITY_NOT_FOUND, "No puzzle " + r.Parameters["puzzleId"] + ".");
            if (user.Puzzles.Contains(puzzle.id)) throw new ServiceError(ErrorType.ENTITY_ALREADY_OWNED, "Puzzle " + puzzle.id + " is owned already.");
            return Buy(r, user, puzzle.price, new[] { puzzle.id });
        }

        PurchasedPuzzlesMessage BuyPromoItem(Request r)
        {
            User user = Authenticate(r);
            Offer offer = catalogue.Promos.FirstOrDefault(o => o.Item.id == r.Parameters["itemId"]);
            if (offer == null) throw new ServiceError(ErrorType.ENTITY_NOT_FOUND, "No offer " + r.Parameters["itemId"] + ".");
            if (offer.Expires <= DateTime.UtcNow) throw new ServiceError(ErrorType.OFFER_EXPIRED, "Offer " + offer.Item.id + " has expired.");
            if (offer.Item.puzzles.All(user.Puzzles.Contains)) throw new ServiceError(ErrorType.ENTITY_ALREADY_OWNED, "Every puzzle of " + offer.Item.id + " is owned already.");
            return Buy(r, user, offer.Item.price, offer.Item.puzzles);
        }

        /// <summary>
        /// A price other than the catalogue's means the client shows an offer that no longer stands.
        /// </summary>
        PurchasedPuzzlesMessage Buy(Request r, User user, int price, IEnumerable<string> puzzleIds)
        {
            if (int.Parse(r.Parameters["price"]) != price) throw new ServiceError(ErrorType.OFFER_EXPIRED, "The price is now " + price + ".");
            if (user.Coins < price) throw new ServiceError(ErrorType.INSUFFICIENT_FUNDS, "The price is " + price + ", the balance " + user.Coins + ".");
            user.Coins -= price;
            user.Puzzles.UnionWith(puzzleIds);
            return new PurchasedPuzzlesMessage
            {
                puzzles = catalogue.Puzzles.Where(p => puzzleIds.Contains(p.id)).Select(p => Puzzle(p, user, r)).ToList(),
                newCoinsBalance = user.Coins
            };
        }

        /// <summary>
        /// Only a receipt that a store confirmed as paid (PaidReceipts) for the same product is credited,
        /// and only once.
        /// </summary>
        RedemptionResponseMessage Redeem(Request r)
        {
            User user = Authenticate(r);
            ReceiptMessage receipt = Decode<ReceiptMessage>(r.Parameters["receipt"]);
            string product;
            if (receipt.data == null || !PaidReceipts.TryGetValue(receipt.data, out product) || product != receipt.productId)
            {
                throw new ServiceError(ErrorType.RECEIPT_INVALID, "The store knows no payment for this receipt.");
            }
            if (!redeemedReceipts.Add(receipt.data)) throw new ServiceError(ErrorType.RECEIPT_ALREADY_REDEEMED, "The receipt was redeemed already.");
            StoreProductMessage pack = catalogue.CoinPacks.First(p => new[] { p.appleProductId, p.googleProductId, p.amazonProductId }.Contains(product));
            user.Coins += pack.content.Where(c => c.type == StoreProductContentType.COINS).Sum(c => c.quantity);
            return new RedemptionResponseMessage { redeemedProduct = pack, newCoinsBalance = user.Coins, newStoreProducts = StoreProducts() };
        }

        DeveloperPayloadMessage Payload(Request r)
        {
            User user = Authenticate(r);
            user.Payloads.Add(Guid.NewGuid().ToString("N"));
            return new DeveloperPayloadMessage { payload = user.Payloads.Last() };
        }

        User Authenticate(Request r)
        {
            User user;
            if (r.AuthId == null || r.AuthIdType == null || !users.TryGetValue(r.AuthIdType + ":" + r.AuthId, out user) || user.AccessToken != r.AccessToken)
            {
                throw new ServiceError(ErrorType.NOT_AUTHORIZED, "Unknown user or wrong access token.");
            }
            return user;
        }

        /// <summary>
        /// The catalogue entry with image URLs on this stand-in; the full image only for its owners.
        /// </summary>
        PuzzleMessage Puzzle(PuzzleMessage entry, User user, Request r)
        {
            PuzzleMessage puzzle = Clone(entry);
            puzzle.thumbnailImage = Url(r, puzzle.id + "_thumb");
            puzzle.previewImage = Url(r, puzzle.id + "_preview");
            puzzle.fullImage = user != null && user.Puzzles.Contains(puzzle.id) ? Url(r, puzzle.id + "_full") : null;
            return puzzle;
        }

        StoreProductsMessage StoreProducts()
        {
            return new StoreProductsMessage { products = catalogue.CoinPacks };
        }

        static string Url(Request r, string name)
        {
            return "https://" + r.Host + "/images/" + name + ".png";
        }

        static string Key(AuthIdType type, string id)
        {
            return type + ":" + id;
        }

        static T Parse<T>(Request r, string name) where T : struct
        {
            return Enum.Parse<T>(r.Parameters[name]);
        }

        static T Clone<T>(T message)
        {
            return (T)Model.DeepClone(message);
        }

        static T Decode<T>(string base64)
        {
            return (T)Model.Deserialize(new MemoryStream(Convert.FromBase64String(base64)), null, typeof(T));
        }
    }
}
