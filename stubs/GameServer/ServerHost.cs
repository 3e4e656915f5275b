// Stand-in of the game server: hosts the HTTP API, the socket and the admin calls in-process on Kestrel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace GameServer
{
    public sealed class ServerHost
    {
        WebApplication _app;
        Timer _timer;
        State _state;
        Tables _tables;
        Api _api;

        /// <summary>The bound address, e.g. "http://127.0.0.1:43121".</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Starts the server on <paramref name="url"/> (port 0 = a free port), seeded from seed.json (next to this assembly when null).</summary>
        public static ServerHost Start(string url = "http://127.0.0.1:0", string seedPath = null)
        {
            var host = new ServerHost();
            seedPath ??= Path.Combine(Path.GetDirectoryName(typeof(ServerHost).Assembly.Location) ?? AppContext.BaseDirectory, "seed.json");
            host._state = State.Load(seedPath);
            host._tables = new Tables(host._state);
            host._api = new Api(host._state, host._tables);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Logging.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
            builder.Services.AddSingleton<IHostLifetime, NoSignals>(); // Ctrl+C belongs to the program that hosts it
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            app.UseWebSockets();
            app.Run(host.HandleAsync);
            app.StartAsync().GetAwaiter().GetResult();
            host._app = app;
            host.BaseUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
            lock (host._state.Lock)
            {
                host._state.BaseUrl = host.BaseUrl;
                foreach (var room in host._state.Rooms) host._tables.StartRoom(room);
            }
            host._timer = new Timer(_ => host._tables.Tick(), null, 1000, 1000);
            return host;
        }

        public void Stop()
        {
            _timer?.Dispose();
            lock (_state.Lock) foreach (var c in _state.Conns) c.Ws.Abort();
            _app?.StopAsync().GetAwaiter().GetResult();
            _app?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            _app = null;
        }

        async Task HandleAsync(HttpContext ctx)
        {
            string path = ctx.Request.Path.Value ?? "", method = ctx.Request.Method;
            if (path == "/socket")
            {
                string userId;
                lock (_state.Lock) userId = _state.UserByToken(ctx.Request.Query["token"])?.UserId;
                if (!ctx.WebSockets.IsWebSocketRequest || userId == null)
                {
                    ctx.Response.StatusCode = userId == null ? 401 : 400;
                    await Json(ctx, J.Reply(0, userId == null ? "Unauthorized" : "WebSocket expected"));
                    return;
                }
                using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
                await _tables.ServeAsync(ws, userId);
            }
            else if (method == "POST" && path.StartsWith("/api/"))
            {
                // JSON text, or multipart form fields with the file "screenshot"
                JsonNode body;
                long screenshot = -1;
                if (ctx.Request.ContentType?.StartsWith("multipart/form-data") == true)
                {
                    var form = await ctx.Request.ReadFormAsync();
                    body = Fields(form);
                    screenshot = form.Files["screenshot"]?.Length ?? 0;
                }
                else
                    body = J.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                await Json(ctx, _api.Call(path.Substring(5), ctx.Request.Headers.Authorization.ToString(), body, screenshot));
            }
            else if (method == "POST" && path.StartsWith("/admin/"))
                await Json(ctx, _api.Admin(path.Substring(7), J.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync())));
            else if (method == "GET" && path.StartsWith("/download/"))
            {
                var bytes = Encoding.UTF8.GetBytes("stand-in app package: " + path.Substring(10) + "\n");
                ctx.Response.ContentType = "application/octet-stream";
                ctx.Response.ContentLength = bytes.Length;
                await ctx.Response.Body.WriteAsync(bytes);
            }
            else
            {
                ctx.Response.StatusCode = 404;
                await Json(ctx, J.Reply(0, "Not found"));
            }
        }

        static JsonObject Fields(IEnumerable<KeyValuePair<string, StringValues>> fields)
        {
            var o = new JsonObject();
            foreach (var field in fields) o[field.Key] = field.Value.ToString();
            return o;
        }

        static Task Json(HttpContext ctx, string text)
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(text);
        }

        sealed class NoSignals : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}
