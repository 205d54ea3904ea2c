// Replacement of the NavCenter web API ("velriza3"): HttpListener on 127.0.0.1, Basic authentication, DataContract XML answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using WelreNix.API;

namespace WelreNix.Server
{
    public partial class NavCenterServer : IDisposable
    {
        public const string BasePath = "/velriza3/";

        readonly HttpListener _listener = new HttpListener();
        readonly object _lock = new object();

        public int Port { get; private set; }

        public ServerData Data { get; private set; }

        public TextWriter Log { get; set; }

        public string BaseAddress { get { return $"http://127.0.0.1:{Port}/velriza3"; } }

        public NavCenterServer(int port, string dataFile)
        {
            Port = port;
            Data = ServerData.Load(dataFile);
            _listener.Prefixes.Add($"http://127.0.0.1:{port}{BasePath}");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        class HttpError : Exception
        {
            public readonly int Status;

            public HttpError(int status, string message) : base(message)
            {
                Status = status;
            }
        }

        class Request
        {
            public string Method;
            public string Endpoint;
            public Dictionary<string, string> Query;
            public ServerUser User;
        }

        // What a handler answers: a status and, when not null, a body to serialize.
        class Answer
        {
            public int Status = 200;
            public object Body;
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            var status = 200;
            string endpoint = "?";
            try
            {
                var raw = context.Request.RawUrl;
                var q = raw.IndexOf('?');
                var path = q < 0 ? raw : raw.Substring(0, q);
                if (!path.StartsWith(BasePath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new HttpError(404, "not found");
                }

                var request = new Request
                {
                    Method = context.Request.HttpMethod.ToUpperInvariant(),
                    Endpoint = endpoint = path.Substring(BasePath.Length).ToLowerInvariant(),
                    Query = ParseQuery(q < 0 ? string.Empty : raw.Substring(q + 1)),
                };

                byte[] body;
                lock (_lock)
                {
                    Authenticate(request, context.Request.Headers["Authorization"]);
                    var answer = Dispatch(request);
                    status = answer.Status;
                    body = answer.Body == null ? null : Serialize(answer.Body);
                }

                response.StatusCode = status;
                if (body != null)
                {
                    response.ContentType = "application/xml; charset=utf-8";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (HttpError e)
            {
                status = e.Status;
                response.StatusCode = status;
                if (status == 401)
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"velriza3\"");
                }
                var text = Encoding.UTF8.GetBytes(e.Message);
                response.ContentType = "text/plain; charset=utf-8";
                response.ContentLength64 = text.Length;
                response.OutputStream.Write(text, 0, text.Length);
            }
            catch (Exception e)
            {
                status = 500;
                response.StatusCode = status;
                Log?.WriteLine(e);
            }
            finally
            {
                Log?.WriteLine($"{context.Request.HttpMethod} {endpoint} -> {status}");
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = part.IndexOf('=');
                var key = Uri.UnescapeDataString(i < 0 ? part : part.Substring(0, i));
                result[key] = i < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(i + 1));
            }
            return result;
        }

        // Every request names a known API key; pwdreminder signs in with an API key pair, the others with a user.
        void Authenticate(Request request, string authorization)
        {
            if (!request.Query.TryGetValue("apikey", out var apiKey) || !Data.ApiKeys.Any(k => k.Key == apiKey))
            {
                throw new HttpError(403, "unknown API key");
            }

            var credentials = ReadBasic(authorization);
            if (credentials == null)
            {
                throw new HttpError(401, "authentication required");
            }

            if (request.Endpoint == "pwdreminder")
            {
                if (!credentials.Any(c => Data.ApiKeys.Any(k => k.Key == c.Item1 && k.Code == c.Item2)))
                {
                    throw new HttpError(401, "wrong API credentials");
                }
                return;
            }

            request.User = Data.Users.FirstOrDefault(u => credentials.Any(c =>
                string.Equals(u.User.UserName, c.Item1, StringComparison.OrdinalIgnoreCase) && u.Password == c.Item2));
            if (request.User == null)
            {
                throw new HttpError(401, "wrong user name or password");
            }
        }

        // The user:password of a Basic header, read as UTF-8 and as ISO-8859-1 (the app writes the latter).
        static List<Tuple<string, string>> ReadBasic(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(authorization.Substring(6).Trim());
            }
            catch (FormatException)
            {
                return null;
            }

            var result = new List<Tuple<string, string>>();
            foreach (var encoding in new[] { Encoding.UTF8, Encoding.Latin1 })
            {
                var text = encoding.GetString(bytes);
                var i = text.IndexOf(':');
                if (i >= 0)
                {
                    result.Add(Tuple.Create(text.Substring(0, i), text.Substring(i + 1)));
                }
            }
            return result;
        }

        static byte[] Serialize(object body)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) }))
                {
                    new DataContractSerializer(body.GetType()).WriteObject(writer, body);
                }
                return stream.ToArray();
            }
        }

        static T Clone<T>(T value)
        {
            using (var stream = new MemoryStream(Serialize(value)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
