// Stand-in for the game's backend server: HTTPS on localhost, the service paths that PeldeRen calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ProtoDataModel;

namespace Backend
{
    /// <summary>
    /// One running stand-in. Start it with Start(port, statePath) (0 picks a free port; a null statePath keeps
    /// the state in memory), or use Shared, which starts one in memory for the whole process and points
    /// PUZZLE_BACKEND_HOST and PUZZLE_BACKEND_PORT at it.
    /// </summary>
    public sealed class BackendServer : IDisposable
    {
        public const string HostVariable = "PUZZLE_BACKEND_HOST";
        public const string PortVariable = "PUZZLE_BACKEND_PORT";
        public const string StateVariable = "PUZZLE_BACKEND_STATE";

        static readonly object sharedLock = new object();
        static BackendServer shared;

        readonly WebApplication app;
        readonly GameState state;

        public int Port { get; }

        BackendServer(WebApplication app, GameState state)
        {
            this.app = app;
            this.state = state;
            Port = new Uri(app.Urls.First()).Port;
        }

        public static BackendServer Shared
        {
            get
            {
                lock (sharedLock)
                {
                    if (shared == null)
                    {
                        shared = Start(0, null);
                        Environment.SetEnvironmentVariable(HostVariable, "localhost");
                        Environment.SetEnvironmentVariable(PortVariable, shared.Port.ToString());
                    }
                    return shared;
                }
            }
        }

        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable(PortVariable) ?? "8443";
            using (BackendServer server = Start(int.Parse(port), Environment.GetEnvironmentVariable(StateVariable)))
            {
                Console.WriteLine("Backend stand-in listening on https://localhost:" + server.Port);
                server.app.WaitForShutdown();
            }
        }

        /// <summary>
        /// Listens on 127.0.0.1 with the certificate from SSL_CERT_FILE, made there first if missing.
        /// </summary>
        public static BackendServer Start(int port, string statePath)
        {
            string folder = Path.GetDirectoryName(typeof(BackendServer).Assembly.Location);
            X509Certificate2 certificate = LocalhostCertificate();
            GameState state = new GameState(Path.Combine(folder, "catalogue.json"), statePath);
            byte[] blank = File.ReadAllBytes(Path.Combine(folder, "blank.png"));
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = folder });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificate)));
            WebApplication app = builder.Build();
            app.Map("/images", images => images.Run(context =>
            {
                context.Response.ContentType = "image/png";
                return context.Response.Body.WriteAsync(blank, 0, blank.Length);
            }));
            app.Run(context => Answer(context, state));
            app.Start();
            return new BackendServer(app, state);
        }

        /// <summary>
        /// What a store would confirm after a real purchase: this receipt paid for productId.
        /// </summary>
        public void RegisterPaidReceipt(string receiptData, string productId)
        {
            lock (state)
            {
                state.PaidReceipts[receiptData] = productId;
                state.Save();
            }
        }

        public bool IsRegisteredForPush(string registrationId)
        {
            lock (state) return state.PushRegistrations.ContainsKey(registrationId);
        }

        public BugReportMessage[] BugReports
        {
            get { lock (state) return state.BugReports.ToArray(); }
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Parameters come URL-encoded as 004 sends them (a '+' in base64 as "%2B"); the raw body or query is
        /// split at '&' and '=' and each key and value decoded. A failure is answered as an ErrorMessage.
        /// </summary>
        static async Task Answer(HttpContext context, GameState state)
        {
            HttpRequest request = context.Request;
            string raw = request.Method == "POST"
                ? await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync()
                : request.QueryString.Value?.TrimStart('?') ?? "";
            Request call = new Request { Host = request.Host.Value, Path = request.Path.Value.TrimStart('/') };
            foreach (string pair in raw.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                call.Parameters[WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i))] = i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1));
            }
            call.AuthId = request.Headers["authId"];
            call.AuthIdType = request.Headers["authIdType"];
            call.AccessToken = request.Headers["accessToken"];
            object answer;
            try
            {
                lock (state)
                {
                    answer = state.Handle(call);
                    state.Save();
                }
            }
            catch (ServiceError e)
            {
                answer = new ErrorMessage { type = e.Type, message = e.Message };
            }
            catch (KeyNotFoundException)
            {
                context.Response.StatusCode = 404;
                return;
            }
            catch (Exception e)
            {
                answer = new ErrorMessage { type = ErrorType.INTERNAL_SERVER_ERROR, message = e.Message };
            }
            if (answer == null) return;
            MemoryStream body = new MemoryStream();
            GameState.Model.Serialize(body, answer);
            context.Response.ContentType = "application/x-protobuf";
            await context.Response.Body.WriteAsync(body.ToArray());
        }

        /// <summary>
        /// Keeps a valid localhost certificate (with its key) in SSL_CERT_FILE, the file clients trust. An
        /// existing one is reused, so processes sharing the file agree on one certificate.
        /// </summary>
        static X509Certificate2 LocalhostCertificate()
        {
            string path = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            if (string.IsNullOrEmpty(path)) throw new InvalidOperationException("SSL_CERT_FILE must name the file for the stand-in's certificate.");
            if (File.Exists(path))
            {
                X509Certificate2 existing = X509Certificate2.CreateFromPemFile(path);
                if (existing.NotAfter > DateTime.Now.AddDays(1)) return existing;
                File.Delete(path);
            }
            using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                CertificateRequest request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("localhost");
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                string temporary = path + "." + Guid.NewGuid().ToString("N");
                File.WriteAllText(temporary, made.ExportCertificatePem() + "\n" + key.ExportPkcs8PrivateKeyPem() + "\n");
                try
                {
                    File.Move(temporary, path);
                }
                catch (IOException)
                {
                    File.Delete(temporary); // another process wrote it first; use that one
                }
            }
            return X509Certificate2.CreateFromPemFile(path);
        }
    }

    class ServiceError : Exception
    {
        public readonly ErrorType Type;

        public ServiceError(ErrorType type, string message) : base(message)
        {
            Type = type;
        }
    }

    class Request
    {
        public string Host, Path, AuthId, AuthIdType, AccessToken;
        public readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();
    }
}
