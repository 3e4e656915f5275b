/*
 * Keeps one WebSocket to the game server for the frame loop and connects it to the game's
 * handlers. Each Connection owns a socket, a cancellation source, an unbounded outbox and a
 * received queue. RunAsync opens the socket on a pool thread, then a send loop drains the outbox
 * while a receive loop rebuilds messages into the queue. Update, on the frame thread, flushes
 * waiting frames, dispatches received ones by event name, times out a pending leave and starts
 * Reconnect when the current connection closes. Nothing is sent or received until Connect, Init or
 * ConnectToTable has created a Connection.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// The game's socket: one WebSocket at WebConstants.SOCKET_URL with the player's token. Each
    /// text frame is {"event": NAME, "data": VALUE}. Frames arrive on a background task and are
    /// queued; Update hands them to their handlers on the frame thread. A socket that drops
    /// without DisconnectSocket is opened again every second until it succeeds.
    /// </summary>
    public class SocketController : MonoBehaviour
    {
        /// <summary>
        /// Game.ResetStatics sets this to null between boots, because it is a writable static field
        /// named instance.
        /// </summary>
        public static SocketController instance;

        /// <summary>
        /// Seconds Reconnect waits before each attempt, including the first.
        /// </summary>
        private const float RECONNECT_INTERVAL = 1f;
        /// <summary>
        /// Seconds on the real-time clock that SendLeaveMatchRequest waits for LEAVE_TABLE before
        /// running its callback anyway.
        /// </summary>
        private const double LEAVE_TIMEOUT = 5;

        /// <summary>
        /// One opened socket with its own send and receive queues. Only the background tasks write
        /// isOpen, isClosed and received; the frame thread reads them.
        /// </summary>
        private class Connection
        {
            public readonly ClientWebSocket socket = new ClientWebSocket();
            public readonly CancellationTokenSource cancel = new CancellationTokenSource();
            /// <summary>
            /// After CloseConnection or RunAsync completes this writer, TryWrite returns false and
            /// the text is not sent.
            /// </summary>
            public readonly Channel<string> outbox = Channel.CreateUnbounded<string>();
            public readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
            /// <summary>
            /// isOpen turns true only after ConnectAsync succeeds. isClosed only ever turns true,
            /// so a Connection is never reused after it closes.
            /// </summary>
            public volatile bool isOpen;
            public volatile bool isClosed;
            /// <summary>
            /// Holds the last exception message or "closed by the server"; Update only logs it.
            /// </summary>
            public volatile string error;
        }

        /// <summary>
        /// Null before the first connect, after DisconnectSocket, and from the start of
        /// CloseConnection. Reconnect replaces it on each attempt.
        /// </summary>
        private Connection _connection;
        /// <summary>
        /// When set, joinTable is queued ahead of the waiting frames on the next open socket.
        /// </summary>
        private bool _isJoinPending;
        /// <summary>
        /// Ready JSON texts sent while the socket was not open, held on the frame thread.
        /// </summary>
        private readonly List<string> _pendingFrames = new List<string>();
        /// <summary>
        /// Non-null while Reconnect runs, so Update starts only one reconnect at a time.
        /// </summary>
        private Coroutine _reconnectRoutine;
        private Action _leaveCallback;
        private double _leaveDeadline;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // Closing here lets the background tasks end when the component goes away.
            CloseConnection();
        }

        /// <summary>
        /// Opens the socket with the player's token (closing any earlier one); without a token
        /// nothing is opened.
        /// </summary>
        public void Connect()
        {
            string token = PlayerDataManager.GetPlayerData().token;
            if (string.IsNullOrEmpty(token))
            {
                Debug.LogWarning("Socket not connected: no token");
                return;
            }
            // Stopping the coroutine first keeps it from replacing the new connection.
            // _isJoinPending is left as it is, so an earlier join request still goes once the new
            // socket opens.
            StopReconnecting();
            CloseConnection();
            _pendingFrames.Clear();
            // Open returns at once, so IsConnected stays false until ConnectAsync finishes on the
            // background task.
            _connection = Open(token);
        }

        public void Init()
        {
            // Keeps any existing Connection, even one that is still opening or has closed but not
            // been replaced.
            if (_connection == null)
            {
                Connect();
            }
        }

        /// <summary>
        /// Joins the current room as soon as the socket is open.
        /// </summary>
        public void ConnectToTable()
        {
            // If the socket is already open, joinTable goes out now; otherwise Update sends it on
            // the first frame in which the socket is open.
            _isJoinPending = true;
            Init();
            SendPendingFrames();
        }

        /// <summary>
        /// The data (JSON text) goes as the frame's "data" value. While the socket is not open the
        /// frame waits and goes once it is open again (after the table is joined).
        /// </summary>
        public void SendToSocketServer(string eventName, string data)
        {
            JsonData frame = new JsonData();
            frame["event"] = eventName;
            // data must be JSON text. It is parsed so that it nests as a value: data {"a":1} gives
            // {"event":NAME,"data":{"a":1}} rather than a quoted string.
            frame["data"] = JsonMapper.ToObject(data);
            if (IsConnected())
            {
                _connection.outbox.Writer.TryWrite(frame.ToJson());
            }
            else
            {
                _pendingFrames.Add(frame.ToJson());
            }
        }

        /// <summary>
        /// Leaves the current room. The callback runs on LEAVE_TABLE, or at once when the socket is
        /// not open; a lost socket or no answer within a few seconds also runs it.
        /// </summary>
        public void SendLeaveMatchRequest(Action callBack)
        {
            // What this table still had to send is dropped with it.
            _isJoinPending = false;
            _pendingFrames.Clear();
            if (!IsConnected())
            {
                // Runs synchronously on the caller, before this method returns.
                callBack?.Invoke();
                return;
            }
            // Only one leave callback is stored; a second call before the first completes replaces
            // it.
            _leaveCallback = callBack;
            _leaveDeadline = Time.realtimeSinceStartupAsDouble + LEAVE_TIMEOUT;
            SendToSocketServer("leaveTable", RoomIdData());
        }

        public void ClearAllPendingResponse()
        {
            if (_connection != null)
            {
                // Drops only received, unhandled frames; frames waiting to be sent stay.
                while (_connection.received.TryDequeue(out _))
                {
                }
            }
        }

        public void DisconnectSocket()
        {
            StopReconnecting();
            CloseConnection();
            _isJoinPending = false;
            _pendingFrames.Clear();
            // No LEAVE_TABLE can arrive after this, so a waiting leave callback runs at once.
            InvokeLeaveCallback();
        }

        public bool IsConnected()
        {
            return _connection != null && _connection.isOpen;
        }

        private void Update()
        {
            // Handlers may call Connect or DisconnectSocket and replace _connection. Comparing
            // against this copy stops the loop and the reconnect check from acting on the old
            // connection.
            Connection connection = _connection;
            if (connection == null)
            {
                return;
            }
            SendPendingFrames();
            while (_connection == connection && connection.received.TryDequeue(out string message))
            {
                HandleMessage(message);
            }
            // Example: a leave sent at t=10.0 with no answer runs its callback in the first Update
            // after t=15.0.
            if (_leaveCallback != null && (!IsConnected() || Time.realtimeSinceStartupAsDouble > _leaveDeadline))
            {
                InvokeLeaveCallback();
            }
            // CloseConnection clears _connection before it closes the socket, so a deliberate
            // close never matches here and never triggers Reconnect.
            if (_connection == connection && connection.isClosed && _reconnectRoutine == null)
            {
                Debug.LogWarning("Socket closed: " + connection.error);
                _reconnectRoutine = StartCoroutine(Reconnect());
            }
        }

        /// <summary>
        /// Once open: the table's join first, then the frames that waited.
        /// </summary>
        private void SendPendingFrames()
        {
            if (!IsConnected())
            {
                // The join and the waiting frames stay queued until the socket is open.
                return;
            }
            if (_isJoinPending)
            {
                // joinTable enters the outbox before the waiting frames, so the server receives
                // the join first.
                _isJoinPending = false;
                SendToSocketServer("joinTable", RoomIdData());
            }
            for (int i = 0; i < _pendingFrames.Count; i++)
            {
                _connection.outbox.Writer.TryWrite(_pendingFrames[i]);
            }
            _pendingFrames.Clear();
        }

        private string RoomIdData()
        {
            // Needs GameManager.instance and a current room; both joinTable and leaveTable use it.
            return JsonUtility.ParseIntoString(new { roulleteRoomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId });
        }

        private void HandleMessage(string message)
        {
            JsonData frame = JsonMapper.ToObject(message);
            string eventName = frame["event"].ToString();
            // data is turned back into JSON text, and the handlers parse it themselves.
            string data = frame["data"].ToJson();

            // The event string must equal a SocketResponseEvents member's name exactly; any other
            // event is ignored.
            if (eventName == SocketResponseEvents.TABLE_MESSAGE.ToString())
            {
                if (InGameManager.instance != null)
                    InGameManager.instance.OnTableMessageFound(data);
            }
            else if (eventName == SocketResponseEvents.ON_BET_RESPONSE_FOUND.ToString())
            {
                if (InGameManager.instance != null)
                    InGameManager.instance.OnBetSubmitResponseFound(data);
            }
            else if (eventName == SocketResponseEvents.TAKE_BET_RESPONSE.ToString())
            {
                if (InGameManager.instance != null)
                    InGameManager.instance.OnTakeBetResponseFound(data);
            }
            else if (eventName == SocketResponseEvents.UPDATE_EVENT.ToString())
            {
                // UPDATE_EVENT goes to GameManager and the table events go to InGameManager. Each
                // is skipped when its singleton is absent.
                if (GameManager.instance != null)
                    GameManager.instance.OnSocketValueChanged(data);
            }
            else if (eventName == SocketResponseEvents.LEAVE_TABLE.ToString())
            {
                InvokeLeaveCallback();
            }
        }

        private void InvokeLeaveCallback()
        {
            Action callBack = _leaveCallback;
            // Clearing before the call means the callback never runs twice, and a callback that
            // starts a new leave keeps its own callback stored.
            _leaveCallback = null;
            callBack?.Invoke();
        }

        /// <summary>
        /// Tells the table first, then tries again every second. Once open, the table (if any) is
        /// joined again and told.
        /// </summary>
        private IEnumerator Reconnect()
        {
            if (InGameManager.instance != null)
            {
                // Called once per reconnect cycle, before the first wait.
                InGameManager.instance.OnReconnectionProcedureStarted();
            }
            while (true)
            {
                yield return new WaitForSeconds(RECONNECT_INTERVAL);
                string token = PlayerDataManager.GetPlayerData().token;
                if (string.IsNullOrEmpty(token))
                {
                    // With no token left, attempts stop.
                    break;
                }
                // Closes the previous failed attempt's connection before opening the next one.
                CloseConnection();
                Connection connection = Open(token);
                // Assigned at once, so Update's drain and leave checks use the new attempt while
                // it opens.
                _connection = connection;
                // Waits frame by frame until the background task reports one outcome or the other.
                yield return new WaitUntil(() => connection.isOpen || connection.isClosed);
                if (connection.isOpen)
                {
                    if (InGameManager.instance != null)
                    {
                        // The socket is open here, so ConnectToTable sends joinTable and any
                        // waiting frames at once. With no table present, the socket is simply left
                        // open.
                        ConnectToTable();
                        InGameManager.instance.OnReconnected(true, "", false);
                    }
                    break;
                }
            }
            // Reached on success or when there is no token; StopReconnecting clears this when the
            // coroutine is stopped instead.
            _reconnectRoutine = null;
        }

        private void StopReconnecting()
        {
            if (_reconnectRoutine != null)
            {
                StopCoroutine(_reconnectRoutine);
                _reconnectRoutine = null;
            }
        }

        private Connection Open(string token)
        {
            Connection connection = new Connection();
            // Escaping keeps characters such as + or & in the token from breaking the query
            // string.
            Uri uri = new Uri(WebConstants.SOCKET_URL + "?token=" + Uri.EscapeDataString(token));
            // Not awaited; its outcome shows only through the connection's flags.
            Task.Run(() => RunAsync(connection, uri));
            return connection;
        }

        /// <summary>
        /// Closes the current socket (politely when it is open) and forgets it.
        /// </summary>
        private void CloseConnection()
        {
            Connection connection = _connection;
            _connection = null;
            if (connection == null)
            {
                return;
            }
            // Lets the send loop's ReadAllAsync finish once the outbox is drained.
            connection.outbox.Writer.TryComplete();
            Task.Run(async () =>
            {
                try
                {
                    if (connection.socket.State == WebSocketState.Open)
                    {
                        // The close handshake gets 1000 ms; any failure is ignored because the
                        // connection is already discarded.
                        using (CancellationTokenSource timeout = new CancellationTokenSource(1000))
                        {
                            await connection.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", timeout.Token);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Cancelling ends any pending connect, send or receive, so RunAsync reaches its
                // finally and disposes the socket.
                connection.cancel.Cancel();
            });
        }

        private static async Task RunAsync(Connection connection, Uri uri)
        {
            try
            {
                await connection.socket.ConnectAsync(uri, connection.cancel.Token);
                connection.isOpen = true;
                // The send loop runs unawaited beside the receive loop. A send failure only
                // records error; the connection ends when the receive loop ends.
                _ = SendLoopAsync(connection);
                await ReceiveLoopAsync(connection);
            }
            catch (Exception e)
            {
                connection.error = e.Message;
            }
            finally
            {
                // Runs on every outcome: the closed flag lets Update start reconnecting, and the
                // outbox is completed so later writes fail.
                connection.isOpen = false;
                connection.isClosed = true;
                connection.outbox.Writer.TryComplete();
                connection.socket.Dispose();
            }
        }

        private static async Task SendLoopAsync(Connection connection)
        {
            try
            {
                await foreach (string text in connection.outbox.Reader.ReadAllAsync(connection.cancel.Token))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    await connection.socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, connection.cancel.Token);
                }
            }
            catch (Exception e)
            {
                connection.error = e.Message;
            }
        }

        private static async Task ReceiveLoopAsync(Connection connection)
        {
            // Messages longer than the buffer build up in the stream across several receives: a
            // 20000-byte message arrives as 8192 + 8192 + 3616 bytes.
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult result = await connection.socket.ReceiveAsync(new ArraySegment<byte>(buffer), connection.cancel.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    connection.error = "closed by the server";
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    // Binary messages are assembled and then discarded.
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        connection.received.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
                    }
                    // Resets the stream to be reused for the next message.
                    message.SetLength(0);
                }
            }
        }
    }
}
