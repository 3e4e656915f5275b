// Stand-in of the game server: the in-memory state (users, rooms, settings, tokens, sockets), seeded from seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    class User
    {
        public string UserId, PlayerId, UserName, Password, Mobile, Email, ReferralCode, AssignGames;
        public double Wallet, ReferralCoins;
        public int Status, IsBetBlock, IsPasswordChanged;

        public static User From(JsonNode j) => new User
        {
            UserId = J.Str(j["userId"]), PlayerId = J.Str(j["playerId"]), UserName = J.Str(j["userName"]),
            Password = J.Str(j["password"]), Mobile = J.Str(j["mobile"]), Email = J.Str(j["email"]) ?? "",
            ReferralCode = J.Str(j["referralCode"]) ?? "", AssignGames = J.Str(j["assignGames"]) ?? "-1",
            Wallet = J.Num(j["totalWallet"]), ReferralCoins = J.Num(j["referralCoins"]), Status = (int)J.Num(j["status"], 1),
            IsBetBlock = (int)J.Num(j["isBetBlock"]), IsPasswordChanged = (int)J.Num(j["isPasswordChanged"]),
        };

        public JsonObject ToJson() => new JsonObject
        {
            ["userId"] = UserId, ["playerId"] = PlayerId, ["userName"] = UserName, ["totalWallet"] = Wallet,
            ["email"] = Email, ["referralCode"] = ReferralCode, ["referralCoins"] = ReferralCoins,
            ["isBetBlock"] = IsBetBlock, ["status"] = Status, ["isPasswordChanged"] = IsPasswordChanged,
            ["assignGames"] = AssignGames,
        };
    }

    /// <summary>A player's standing at one room: the last bet, its win, and (take-bet rooms) the win waiting to be taken.</summary>
    class Seat
    {
        public string GameId;
        public double TotalBet, Win, Waiting;
        public JsonNode BetData;
        public bool Drawn;
    }

    class Room
    {
        public int Id, BettingSeconds, ResultSeconds, IsTakeBet, GameType;
        public string Title, Status;
        public double BetLimit;
        // table loop
        public string State = "betting", GameId, HandId;
        public int Remaining, Total, LastNumber, LastBonus;
        public readonly List<(int Number, int Bonus)> History = new List<(int, int)>();
        public readonly Dictionary<string, Seat> Seats = new Dictionary<string, Seat>();

        public bool Manual => GameType == 15;
        public bool TakeBet => IsTakeBet == 1 && !Manual;
        public bool TenNumbers => GameType == 1 || GameType == 6 || GameType == 5 || GameType == 11;
        public string LoopKey => $"{GameType}|{BettingSeconds}|{ResultSeconds}|{IsTakeBet}";

        public static Room From(JsonNode j) => new Room
        {
            Id = (int)J.Num(j["roulleteRoomId"]), Title = J.Str(j["roomTitle"]) ?? "",
            BettingSeconds = (int)J.Num(j["bettingSeconds"], 20), ResultSeconds = (int)J.Num(j["resultSeconds"], 8),
            IsTakeBet = (int)J.Num(j["isTakeBet"]), Status = J.Str(j["status"]) ?? "1",
            GameType = (int)J.Num(j["gameType"]), BetLimit = J.Num(j["betLimit"], 5000),
        };

        public void CopyConfig(Room r)
        {
            Title = r.Title; BettingSeconds = r.BettingSeconds; ResultSeconds = r.ResultSeconds;
            IsTakeBet = r.IsTakeBet; Status = r.Status; GameType = r.GameType; BetLimit = r.BetLimit;
        }

        public JsonObject ToJson() => new JsonObject
        {
            ["roulleteRoomId"] = Id, ["roomTitle"] = Title, ["bettingSeconds"] = BettingSeconds,
            ["resultSeconds"] = ResultSeconds, ["isTakeBet"] = IsTakeBet, ["status"] = Status,
            ["gameType"] = GameType, ["betLimit"] = BetLimit,
        };

        public Seat SeatOf(string userId)
        {
            if (!Seats.TryGetValue(userId, out var s)) Seats[userId] = s = new Seat();
            return s;
        }
    }

    class State
    {
        public readonly object Lock = new object();
        public readonly List<User> Users = new List<User>();
        public readonly List<Room> Rooms = new List<Room>();
        public JsonObject Settings = new JsonObject();
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>(); // token -> userId
        public readonly List<Conn> Conns = new List<Conn>();
        public readonly Random Rng = new Random();
        public string BaseUrl = "";
        int _gameId = 1000, _handId = 500000, _userId = 100;

        public string NextGameId() => (++_gameId).ToString(CultureInfo.InvariantCulture);
        public string NextHandId() => (++_handId).ToString(CultureInfo.InvariantCulture);
        public string NextUserId() => (++_userId).ToString(CultureInfo.InvariantCulture);

        public static State Load(string seedPath)
        {
            var seed = JsonNode.Parse(File.ReadAllText(seedPath));
            var s = new State();
            foreach (var u in seed["users"].AsArray()) s.Users.Add(User.From(u));
            foreach (var r in seed["rooms"].AsArray()) s.Rooms.Add(Room.From(r));
            s.Settings = seed["settings"].AsObject();
            return s;
        }

        public User UserById(string id) => Users.FirstOrDefault(u => u.UserId == id);
        public User UserByName(string name) => Users.FirstOrDefault(u => string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase));
        public User UserByToken(string token) => token != null && Tokens.TryGetValue(token, out var id) ? UserById(id) : null;
        public Room RoomById(int id) => Rooms.FirstOrDefault(r => r.Id == id);

        public JsonObject SettingsJson()
        {
            var o = Settings.DeepClone().AsObject();
            foreach (var key in new[] { "roulleteApk", "roulleteExe" })
            {
                var link = J.Str(o[key]);
                if (link != null && link.StartsWith("/")) o[key] = BaseUrl + link;
            }
            return o;
        }

        public void Push(Func<Conn, bool> to, string eventName)
        {
            foreach (var c in Conns.Where(to)) c.Send("UPDATE_EVENT", new JsonObject { ["event"] = eventName });
        }
    }

    /// <summary>JSON helpers: lenient reading (numbers may come as text and the other way round) and the reply shape.</summary>
    static class J
    {
        public static string Str(JsonNode n) =>
            n is JsonValue v ? (v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString()) : null;

        public static double Num(JsonNode n, double fallback = 0) =>
            double.TryParse(Str(n), NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ? x : fallback;

        public static JsonNode Parse(string text)
        {
            try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
            catch (JsonException) { return null; }
        }

        public static string Reply(int success, string message, JsonNode data = null, string token = null)
        {
            var o = new JsonObject { ["success"] = success, ["message"] = message, ["data"] = data };
            if (token != null) o["token"] = token;
            return o.ToJsonString();
        }
    }
}
