// Stand-in of the game server: the socket (one Conn per WebSocket) and the table loop of every room.
using System;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace GameServer
{
    sealed class Conn
    {
        public readonly WebSocket Ws;
        public readonly string UserId;
        public int? RoomId;
        readonly Channel<string> _out = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });

        public Conn(WebSocket ws, string userId) { Ws = ws; UserId = userId; }

        /// <summary>Queues one frame {"event": NAME, "data": VALUE}; a single pump sends them in order.</summary>
        public void Send(string eventName, JsonNode data) =>
            _out.Writer.TryWrite("{\"event\":\"" + eventName + "\",\"data\":" + (data?.ToJsonString() ?? "null") + "}");

        public void Complete() => _out.Writer.TryComplete();

        public async Task PumpAsync()
        {
            try
            {
                await foreach (var text in _out.Reader.ReadAllAsync())
                    await Ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception) { } // socket gone
        }
    }

    sealed class Tables
    {
        const string BetBlockText = "You cannot submit bet please contact with admin";
        readonly State _state;

        public Tables(State state) { _state = state; }

        // ---- socket ----

        public async Task ServeAsync(WebSocket ws, string userId)
        {
            var conn = new Conn(ws, userId);
            lock (_state.Lock) _state.Conns.Add(conn);
            var pump = conn.PumpAsync();
            var buffer = new byte[8192];
            try
            {
                while (true)
                {
                    using var message = new MemoryStream();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await ws.ReceiveAsync(buffer, CancellationToken.None);
                        message.Write(buffer, 0, r.Count);
                    } while (!r.EndOfMessage && r.MessageType != WebSocketMessageType.Close);
                    if (r.MessageType == WebSocketMessageType.Close) break;
                    if (r.MessageType == WebSocketMessageType.Text) OnMessage(conn, Encoding.UTF8.GetString(message.ToArray()));
                }
            }
            catch (Exception) { } // aborted or dropped
            finally
            {
                lock (_state.Lock) _state.Conns.Remove(conn);
                conn.Complete();
                await pump;
                if (ws.State == WebSocketState.CloseReceived)
                {
                    try { await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
                    catch (Exception) { }
                }
            }
        }

        void OnMessage(Conn c, string text)
        {
            var frame = J.Parse(text);
            string ev = J.Str(frame?["event"]);
            JsonNode data = frame?["data"];
            if (data is JsonValue && data.GetValueKind() == System.Text.Json.JsonValueKind.String) data = J.Parse(data.GetValue<string>());
            lock (_state.Lock)
            {
                var user = _state.UserById(c.UserId);
                var room = _state.RoomById((int)J.Num(data?["roulleteRoomId"], -1));
                if (user == null || ev == null) return;
                switch (ev)
                {
                    case "joinTable": Join(c, user, room, (int)J.Num(data?["roulleteRoomId"], -1)); break;
                    case "submitBet":
                    case "submitManualBet": SubmitBet(c, user, room, data); break;
                    case "takeBet": TakeBet(c, user, room); break;
                    case "leaveTable":
                        c.RoomId = null;
                        c.Send("LEAVE_TABLE", new JsonObject { ["success"] = 1, ["message"] = "Left the table" });
                        break;
                }
            }
        }

        void Join(Conn c, User user, Room room, int id)
        {
            if (room == null)
            {
                c.Send("TABLE_MESSAGE", new JsonObject { ["success"] = 0, ["roulleteRoomId"] = id.ToString(), ["message"] = "Room not found", ["data"] = null });
                return;
            }
            c.RoomId = room.Id;
            if (room.Manual)
            {
                // No loop: a fresh game id, so the player's last manual game does not read as a bet of the current one.
                room.GameId = _state.NextGameId();
                c.Send("TABLE_MESSAGE", TableMessage(room, user, "manual", 0, 0, false));
            }
            else c.Send("TABLE_MESSAGE", TableMessage(room, user, room.State, room.Remaining, room.Total, room.State == "result"));
        }

        void SubmitBet(Conn c, User user, Room room, JsonNode data)
        {
            string error = null;
            double total = J.Num(data?["totalBet"]);
            var betData = data?["betData"] as JsonArray ?? new JsonArray();
            if (total <= 0) total = betData.Sum(b => J.Num(b?["betAmount"]));
            var seat = room?.SeatOf(user.UserId);
            // A later submit in the same timed game is the whole bet: the earlier stake goes back first.
            double earlier = room != null && !room.Manual && seat.GameId == room.GameId ? seat.TotalBet : 0;
            if (room == null) error = "Room not found";
            else if (user.Status == 2) error = "Your account is blocked by admin";
            else if (user.IsBetBlock >= 2) error = BetBlockText;
            else if (!room.Manual && room.State != "betting") error = "Betting time is over";
            else if (total <= 0) error = "No bet placed";
            else if (total > user.Wallet + earlier) error = "Insufficient balance";
            if (error != null)
            {
                c.Send("ON_BET_RESPONSE_FOUND", new JsonObject { ["success"] = 0, ["message"] = error, ["data"] = null });
                return;
            }
            if (room.Manual) { room.GameId = _state.NextGameId(); room.HandId = _state.NextHandId(); }
            user.Wallet += earlier - total;
            seat.GameId = room.GameId; seat.TotalBet = total; seat.BetData = betData.DeepClone(); seat.Win = 0; seat.Drawn = false;
            c.Send("ON_BET_RESPONSE_FOUND", new JsonObject
            {
                ["success"] = 1, ["message"] = "Your Bet has been Accepted",
                ["data"] = new JsonObject { ["playerObj"] = new JsonObject { ["handId"] = room.HandId, ["wallet"] = Wallet(user) } },
            });
            if (room.Manual)
            {
                Draw(room, seat);
                c.Send("TABLE_MESSAGE", TableMessage(room, user, "result", room.ResultSeconds, room.ResultSeconds, true));
            }
        }

        void TakeBet(Conn c, User user, Room room)
        {
            Seat seat = null;
            if (room != null) room.Seats.TryGetValue(user.UserId, out seat);
            if (seat == null || seat.Waiting <= 0)
            {
                c.Send("TAKE_BET_RESPONSE", new JsonObject { ["success"] = 0, ["message"] = "No winning amount to take", ["data"] = null });
                return;
            }
            user.Wallet += seat.Waiting;
            seat.Waiting = 0;
            c.Send("TAKE_BET_RESPONSE", new JsonObject
            {
                ["success"] = 1, ["message"] = "Win amount taken",
                ["data"] = new JsonObject { ["playerObj"] = new JsonObject { ["wallet"] = Wallet(user) } },
            });
        }

        // ---- table loop ----

        /// <summary>One second of every timed room: counts down, and on a phase's end moves on and tells the table.</summary>
        public void Tick()
        {
            lock (_state.Lock)
            {
                foreach (var room in _state.Rooms.Where(r => !r.Manual))
                {
                    if (--room.Remaining > 0) continue;
                    if (room.State == "betting") Phase(room, "stopbetting", 2);
                    else if (room.State == "stopbetting") { Draw(room, null); Phase(room, "result", room.ResultSeconds); }
                    else NewRound(room);
                    Broadcast(room);
                }
            }
        }

        /// <summary>Starts a room's loop with a fresh round; a new room gets a few earlier draws as its history.</summary>
        public void StartRoom(Room room)
        {
            while (room.History.Count < 10) room.History.Add(DrawNumber(room));
            NewRound(room);
        }

        public void NewRound(Room room)
        {
            room.GameId = _state.NextGameId();
            room.HandId = _state.NextHandId();
            Phase(room, room.Manual ? "manual" : "betting", room.BettingSeconds);
        }

        static void Phase(Room room, string state, int seconds)
        {
            room.State = state;
            room.Remaining = room.Total = Math.Max(1, seconds);
        }

        public void Broadcast(Room room)
        {
            foreach (var c in _state.Conns.Where(c => c.RoomId == room.Id))
            {
                var user = _state.UserById(c.UserId);
                if (user != null) c.Send("TABLE_MESSAGE", TableMessage(room, user, room.State, room.Remaining, room.Total, room.State == "result"));
            }
        }

        (int, int) DrawNumber(Room room)
        {
            int number = room.TenNumbers ? _state.Rng.Next(1, 11) : _state.Rng.Next(0, room.GameType == 3 ? 38 : 37);
            int bonus = room.TenNumbers && _state.Rng.Next(10) == 0 ? 2 : 1;
            return (number, bonus);
        }

        /// <summary>Draws the room's number and settles the stakes of its current game (only <paramref name="only"/> in manual mode).</summary>
        void Draw(Room room, Seat only)
        {
            (room.LastNumber, room.LastBonus) = DrawNumber(room);
            room.History.Add((room.LastNumber, room.LastBonus));
            if (room.History.Count > 30) room.History.RemoveAt(0);
            foreach (var (userId, seat) in room.Seats)
            {
                if (seat.GameId != room.GameId || seat.Drawn || (only != null && seat != only)) continue;
                string drawn = room.LastNumber.ToString();
                double stake = (seat.BetData as JsonArray).Where(b => J.Str(b?["betPosition"]) == drawn
                    || (room.GameType == 3 && room.LastNumber == 37 && J.Str(b?["betPosition"]) == "00")).Sum(b => J.Num(b?["betAmount"]));
                seat.Win = stake * (room.TenNumbers ? 10 : 36) * room.LastBonus;
                seat.Drawn = true;
                var user = _state.UserById(userId);
                if (room.TakeBet) seat.Waiting += seat.Win;
                else if (user != null) user.Wallet += seat.Win;
            }
        }

        // ---- messages ----

        static JsonObject Wallet(User u) => new JsonObject { ["mainWallet"] = u.Wallet, ["winWallet"] = 0, ["totalWallet"] = u.Wallet };

        JsonObject TableMessage(Room room, User user, string state, int remaining, int total, bool withResult)
        {
            room.Seats.TryGetValue(user.UserId, out var seat);
            bool betThisGame = seat != null && seat.GameId == room.GameId;
            var history = new JsonArray();
            foreach (var (n, b) in room.History) history.Add(new JsonObject { ["number"] = n, ["bonusX"] = b });
            return new JsonObject
            {
                ["success"] = 2,
                ["roulleteRoomId"] = room.Id.ToString(),
                ["data"] = new JsonObject
                {
                    ["gameState"] = new JsonObject { ["state"] = state },
                    ["time"] = new JsonObject { ["remainingTime"] = remaining, ["totalTime"] = total, ["currentTimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                    ["roomDetails"] = new JsonObject
                    {
                        ["roulleteRoomId"] = room.Id.ToString(), ["roomTitle"] = room.Title, ["gameType"] = room.GameType,
                        ["bettingSeconds"] = room.BettingSeconds, ["resultSeconds"] = room.ResultSeconds,
                        ["gameId"] = room.GameId, ["handId"] = room.HandId,
                    },
                    ["matchResult"] = !withResult ? null : new JsonObject
                    {
                        ["number"] = room.LastNumber.ToString(), ["totalBet"] = betThisGame ? seat.TotalBet : 0,
                        ["winAmount"] = betThisGame ? seat.Win : 0, ["bonusX"] = room.LastBonus,
                    },
                    ["matchHistory"] = history,
                    ["playerObj"] = new JsonObject
                    {
                        ["roulleteRoomId"] = room.Id.ToString(),
                        ["gameId"] = seat?.GameId,
                        ["wallet"] = Wallet(user),
                        ["winAmount"] = seat == null ? 0 : room.TakeBet ? seat.Waiting : seat.Drawn ? seat.Win : 0,
                        ["bet"] = seat?.GameId == null ? null : new JsonObject { ["totalBet"] = seat.TotalBet, ["betData"] = seat.BetData.DeepClone() },
                    },
                },
            };
        }
    }
}
