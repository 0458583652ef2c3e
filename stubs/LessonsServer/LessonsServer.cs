// Stand-in of the lessons platform the game talks to (registration, result webhook, first-task
// mark, regions / cities / countries lists), on plain HTTP at 127.0.0.1. What it is sent is kept
// in memory; the places come from places.json, shipped with it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace LessonsServer
{
    public sealed class LessonsServer : IDisposable
    {
        public const string PageUrl = "https://lessons.example/trainer/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly JsonNode _places;

        /// <summary>Registration forms, results and first-task marks, by session id.</summary>
        public readonly ConcurrentDictionary<string, JsonNode> Registrations = new ConcurrentDictionary<string, JsonNode>();
        public readonly ConcurrentDictionary<string, JsonNode> Results = new ConcurrentDictionary<string, JsonNode>();
        public readonly ConcurrentDictionary<string, JsonNode> FirstTaskMarks = new ConcurrentDictionary<string, JsonNode>();

        public string Url { get; }

        /// <summary>Starts listening on 127.0.0.1 at the port, or at a free one when it is 0.</summary>
        public LessonsServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            using (var stream = typeof(LessonsServer).Assembly.GetManifestResourceStream("places.json"))
                _places = JsonNode.Parse(stream);
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>A pupil opens the lesson: a new session, and the page address that carries it.</summary>
        public string OpenLesson()
        {
            var session = Guid.NewGuid().ToString();
            Registrations[session] = new JsonObject();
            return $"{PageUrl}?session_id={session}";
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                try
                {
                    var (status, body) = Handle(context.Request);
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json; charset=utf-8";
                    await context.Response.OutputStream.WriteAsync(bytes);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 400;
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(Error(e.Message)));
                }

                context.Response.Close();
            }
        }

        private static string Error(string message) => new JsonObject { ["error"] = message }.ToJsonString();

        private (int status, string body) Handle(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            if (request.HttpMethod == "GET")
                switch (path)
                {
                    case "/api/v1/regions": return (200, _places["regions"].ToJsonString());
                    case "/api/v1/countries": return (200, _places["countries"].ToJsonString());
                    case "/api/v1/cities":
                        var region = int.Parse(request.QueryString["region_id"] ?? "0");
                        return (200, new JsonArray(_places["cities"].AsArray()
                            .Where(c => (int)c["region_id"] == region).Select(c => c.DeepClone()).ToArray()).ToJsonString());
                }

            if (request.HttpMethod != "POST") return (404, Error("not found"));
            JsonNode body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = JsonNode.Parse(reader.ReadToEnd());
            var session = (string)body["session_id"];
            switch (path)
            {
                case "/api/v1/save-questionary":
                    session = Guid.NewGuid().ToString();
                    Registrations[session] = body;
                    return (200, new JsonObject { ["url"] = $"{PageUrl}?session_id={session}", ["session_id"] = session }.ToJsonString());
                case "/trainer/webhook":
                    if (session == null || !Registrations.ContainsKey(session)) return (404, Error("unknown session"));
                    Results[session] = body;
                    // The platform escapes slashes in the links it answers.
                    var link = $"https://lessons.example/certificate/{session}?score={(int)body["score"]}".Replace("/", "\\/");
                    return (200, "{\"link\":\"" + link + "\"}");
                case "/trainer/markFirstTask":
                    FirstTaskMarks[session ?? ""] = body;
                    return (200, new JsonObject { ["ok"] = true }.ToJsonString());
                default:
                    return (404, Error("not found"));
            }
        }

        public void Dispose() => _listener.Close();
    }
}
