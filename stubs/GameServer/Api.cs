// Stand-in of the game server: the HTTP calls POST /api/{Key} and the admin calls POST /admin/{what}.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed class Api
    {
        readonly State _state;
        readonly Tables _tables;

        public Api(State state, Tables tables) { _state = state; _tables = tables; }

        /// <summary>One API call; <paramref name="screenshot"/> is the size of the uploaded file (-1 when the body was JSON).</summary>
        public string Call(string key, string token, JsonNode body, long screenshot)
        {
            lock (_state.Lock)
            {
                switch (key)
                {
                    case "Login": return Login(body);
                    case "SignUp": return SignUp(body);
                    case "GetRoomDetails":
                        return _state.Rooms.Count == 0 ? J.Reply(0, "No record found")
                            : J.Reply(1, "Room details", new JsonArray(_state.Rooms.Select(r => r.ToJson()).ToArray()));
                    case "GetSettings": return J.Reply(1, "Settings", _state.SettingsJson());
                }
                var user = _state.UserByToken(token);
                bool known = key == "GetUserDetails" || key == "AddCash" || key == "Withdraw" || key == "LogOut";
                if (!known) return J.Reply(0, "Unknown request: " + key);
                if (user == null) return J.Reply(0, "Unauthorized");
                double amount = J.Num(body?["amount"]);
                switch (key)
                {
                    case "GetUserDetails": return J.Reply(1, "User details", user.ToJson());
                    case "AddCash":
                        if (amount <= 0) return J.Reply(0, "Please enter a valid amount");
                        if (screenshot == 0) return J.Reply(0, "Screenshot is required");
                        return J.Reply(1, "Your deposit request has been received, it will be added after verification");
                    case "Withdraw":
                        if (amount <= 0) return J.Reply(0, "Please enter a valid amount");
                        if (amount > user.Wallet) return J.Reply(0, "Insufficient balance");
                        user.Wallet -= amount;
                        return J.Reply(1, "Your withdraw request has been received");
                    default: // LogOut
                        _state.Tokens.Remove(token);
                        return J.Reply(1, "Logged out successfully");
                }
            }
        }

        string Login(JsonNode body)
        {
            string name = J.Str(body?["emailid"]) ?? "", mobile = J.Str(body?["mobile"]) ?? "", password = J.Str(body?["password"]);
            var user = _state.Users.FirstOrDefault(u => (string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase)
                || u.Mobile == name || (mobile != "" && u.Mobile == mobile)) && u.Password == password);
            if (user == null) return J.Reply(0, "Invalid username or password");
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            _state.Tokens[token] = user.UserId;
            return J.Reply(1, "Login successfully", user.ToJson(), token);
        }

        string SignUp(JsonNode body)
        {
            string mobile = J.Str(body?["mobile"]) ?? "", password = J.Str(body?["userPwd"]) ?? "";
            if (mobile == "" || password == "") return J.Reply(0, "Mobile number and password are required");
            if (password != (J.Str(body?["confirmPwd"]) ?? "")) return J.Reply(0, "Password and Confirm password does not match");
            if (_state.Users.Any(u => u.Mobile == mobile || u.UserName == mobile)) return J.Reply(0, "Mobile number already registered");
            string id = _state.NextUserId();
            _state.Users.Add(new User
            {
                UserId = id, PlayerId = "P" + id, UserName = mobile, Password = password, Mobile = mobile, Email = "",
                ReferralCode = "REF" + id, AssignGames = "-1", Status = 1, IsPasswordChanged = 2,
            });
            return J.Reply(1, "Sign up successfully");
        }

        /// <summary>Admin: change a user, replace the rooms, change the settings, or drop every socket.</summary>
        public string Admin(string what, JsonNode body)
        {
            lock (_state.Lock)
            {
                switch (what)
                {
                    case "user":
                        var user = _state.UserByName(J.Str(body?["userName"]));
                        if (user == null) return J.Reply(0, "User not found");
                        if (body["totalWallet"] != null) user.Wallet = J.Num(body["totalWallet"]);
                        if (body["status"] != null) user.Status = (int)J.Num(body["status"]);
                        if (body["isBetBlock"] != null) user.IsBetBlock = (int)J.Num(body["isBetBlock"]);
                        if (body["assignGames"] != null) user.AssignGames = J.Str(body["assignGames"]);
                        _state.Push(c => c.UserId == user.UserId, "user");
                        break;
                    case "rooms":
                        if (body is not JsonArray list) return J.Reply(0, "A list of rooms is expected");
                        ReplaceRooms(list);
                        _state.Push(c => true, "room");
                        break;
                    case "settings":
                        if (body is not JsonObject changes) return J.Reply(0, "An object of settings is expected");
                        foreach (var (key, value) in changes.ToList()) _state.Settings[key] = LikeOld(_state.Settings[key], value);
                        _state.Push(c => true, "settings");
                        break;
                    case "drop":
                        foreach (var c in _state.Conns) c.Ws.Abort();
                        break;
                    default: return J.Reply(0, "Unknown admin call: " + what);
                }
                return new JsonObject { ["success"] = 1 }.ToJsonString();
            }
        }

        /// <summary>Rooms that stay unchanged keep their loop; changed ones start a new round now; removed ones stop.</summary>
        void ReplaceRooms(JsonArray list)
        {
            var next = list.Select(Room.From).GroupBy(r => r.Id).Select(g => g.Last()).ToList();
            foreach (var c in _state.Conns.Where(c => c.RoomId != null && next.All(r => r.Id != c.RoomId))) c.RoomId = null;
            for (int i = 0; i < next.Count; i++)
            {
                var old = _state.RoomById(next[i].Id);
                if (old == null) { _tables.StartRoom(next[i]); continue; }
                bool changed = old.LoopKey != next[i].LoopKey;
                old.CopyConfig(next[i]);
                next[i] = old;
                if (!changed) continue;
                _tables.NewRound(old);
                _tables.Broadcast(old);
            }
            _state.Rooms.Clear();
            _state.Rooms.AddRange(next);
        }

        /// <summary>A new settings value keeps the kind of the old one (number or text), as the client reads them typed.</summary>
        static JsonNode LikeOld(JsonNode old, JsonNode value)
        {
            var kind = old?.GetValueKind();
            if (kind == JsonValueKind.Number && J.Str(value) is string n && double.TryParse(n, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var x)) return x;
            if (kind == JsonValueKind.String && value != null) return J.Str(value);
            return value?.DeepClone();
        }
    }
}
