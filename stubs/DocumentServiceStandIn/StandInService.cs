// A stand-in for the document management service and its sign-in, for trying the program on this
// machine. It is not the real service: it answers the requests that DocumentServicesClient's
// clients make on localhost, and computes every answer from its StandInData. The sign-in is a
// plain stand-in: no more than lets the program run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;
using Newtonsoft.Json;

namespace DocumentServiceStandIn
{
    public class StandInService : IDisposable
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        private readonly StandInData _data;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, StandInFolder> _containers = new Dictionary<string, StandInFolder>();
        // Each session id names the long token it was issued with, and each long token its user.
        private readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, StandInUser> _longTokens = new ConcurrentDictionary<string, StandInUser>();

        public StandInService(StandInData data, int port)
        {
            _data = data;
            AddContainers(ContainerTypes.Folders, data.RootFolders);
            AddContainers(ContainerTypes.Projects, data.Projects);
            _listener.Prefixes.Add($"http://localhost:{port}/");
        }

        public static StandInData Load(string dataFilePath)
        {
            return JsonConvert.DeserializeObject<StandInData>(File.ReadAllText(dataFilePath));
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void AddContainers(ContainerTypes containerType, IEnumerable<StandInFolder> folders)
        {
            foreach (var folder in folders)
            {
                _containers[$"{containerType}/{folder.Id}"] = folder;
                AddContainers(ContainerTypes.Folders, folder.Folders);
            }
        }

        private async Task Listen()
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
                var answering = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            byte[] body;
            try
            {
                var answer = Route(context.Request);
                body = answer as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer, JsonSettings));
                response.ContentType = answer is byte[] ? "application/octet-stream" : "application/json";
            }
            catch (RefusedException refused)
            {
                response.StatusCode = refused.StatusCode;
                body = Encoding.UTF8.GetBytes(refused.Message);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is JsonException)
            {
                response.StatusCode = 400;
                body = Encoding.UTF8.GetBytes(ex.Message);
            }
            try
            {
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The caller went away, as a cancelled download does.
            }
        }

        private object Route(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            if (request.HttpMethod == "POST" && path.Length > 0 && path[0] == "sessions")
            {
                return SignIn(path.Length > 1 ? path[1] : "", request);
            }

            if (request.HttpMethod != "GET")
            {
                throw new RefusedException(405, "Not allowed");
            }
            if (!_sessions.ContainsKey(request.Headers[DmsServiceClient.SessionHeader] ?? ""))
            {
                throw new RefusedException(401, "No session");
            }

            switch (string.Join("/", path.Take(1).Concat(path.Skip(2))))
            {
                case "clients":
                    return _data.Clients.Select(c => new Client
                    {
                        Id = c.Id, Name = c.Name, Code = c.Code, CreatedBy = c.CreatedBy,
                        HasChildren = _data.Projects.Any(p => p.PrimaryAssociationId == c.Id)
                    });
                case "rootfolders":
                    return _data.RootFolders.Select(f => ToFolder(f, null));
                case "projects":
                    return _data.Projects.Select(ToProject);
                case "clients/projects":
                    return _data.Projects.Where(p => p.PrimaryAssociationId == path[1]).Select(ToProject);
                case "stats":
                    return new UsageStats
                    {
                        Used = _containers.Values.SelectMany(f => f.Documents).Sum(d => Size(d)),
                        MaxLimit = _data.StorageLimit
                    };
            }

            if (path.Length < 3 || !Enum.TryParse(path[0], out ContainerTypes containerType) ||
                !_containers.TryGetValue($"{containerType}/{path[1]}", out var container))
            {
                throw new RefusedException(404, "Not found");
            }
            var parent = new Container { Id = container.Id, ContainerType = containerType };
            switch (path[2])
            {
                case "children":
                    var children = container.Folders.Select(f => (Item)ToFolder(f, parent))
                        .Concat(container.Documents.Select(d => ToDocument(d, parent)));
                    return new PaginatedResult<Item>(children, int.Parse(request.QueryString["page"] ?? "1"),
                        int.Parse(request.QueryString["pageSize"] ?? "10"));
                case "permissions":
                    return new ContainerPermissionsResponse
                    {
                        Members = _data.Permissions.FirstOrDefault(p => p.ContainerType == containerType && p.ContainerId == container.Id)?.Members
                            ?? new List<ContainerMember>()
                    };
                case "documents":
                    var document = container.Documents.FirstOrDefault(d => path.Length == 4 && d.Id == path[3]);
                    if (document == null)
                    {
                        throw new RefusedException(404, "No such document");
                    }
                    return Encoding.UTF8.GetBytes(document.Content ?? "");
            }
            throw new RefusedException(404, "Not found");
        }

        /// <summary>
        /// Signs in by user name and password, by ids, or by a long token issued earlier; a
        /// refresh gives the session of the header new values and ends its old id.
        /// </summary>
        private BlueMoonSessionModel SignIn(string way, HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var credentials = JsonConvert.DeserializeObject<Credentials>(body) ?? new Credentials();
            StandInUser user = null;
            string longToken = null;
            switch (way)
            {
                case "":
                    user = _data.Users.FirstOrDefault(u => u.UserName == credentials.UserName && u.Password == credentials.Password);
                    break;
                case "ids":
                    user = _data.Users.FirstOrDefault(u => u.CompanyId == credentials.CompanyId &&
                        u.UserId == credentials.UserId && u.ContactId == credentials.ContactId);
                    break;
                case "token":
                    if (_longTokens.TryGetValue(credentials.UdsLongToken ?? "", out var tokenUser) &&
                        tokenUser.CompanyId == credentials.CompanyId && tokenUser.ContactId == credentials.ContactId)
                    {
                        user = tokenUser;
                    }
                    break;
                case "refresh":
                    var sessionId = request.Headers[DmsServiceClient.SessionHeader] ?? "";
                    if (_sessions.TryRemove(sessionId, out longToken))
                    {
                        user = _longTokens[longToken];
                    }
                    break;
            }
            if (user == null)
            {
                throw new RefusedException(401, "Unknown credentials");
            }

            var session = new BlueMoonSessionModel
            {
                SessionId = Guid.NewGuid().ToString("N"),
                LongToken = longToken ?? Guid.NewGuid().ToString("N"),
                SessionExpiresDateTime = DateTime.UtcNow.AddMinutes(20),
                Status = "Active",
                SessionBindings = new SessionBindings
                {
                    ApplicationConfiguration =
                    {
                        ["CompanyId"] = user.CompanyId,
                        ["ContactId"] = user.ContactId,
                        ["UserId"] = user.UserId
                    }
                }
            };
            _sessions[session.SessionId] = session.LongToken;
            _longTokens[session.LongToken] = user;
            return session;
        }

        private static bool HasChildren(StandInFolder folder)
        {
            return folder.Folders.Count + folder.Documents.Count > 0;
        }

        private static long Size(StandInDocument document)
        {
            return Encoding.UTF8.GetByteCount(document.Content ?? "");
        }

        private static Folder ToFolder(StandInFolder folder, Container parent)
        {
            return new Folder
            {
                Id = folder.Id, Name = folder.Name, CreatedBy = folder.CreatedBy, HasChildren = HasChildren(folder),
                ParentId = parent?.Id, ParentItem = parent
            };
        }

        private static Project ToProject(StandInProject project)
        {
            return new Project
            {
                Id = project.Id, Name = project.Name, CreatedBy = project.CreatedBy, HasChildren = HasChildren(project),
                ProductType = project.ProductType, PrimaryAssociationId = project.PrimaryAssociationId,
                PrimaryAssociationType = project.PrimaryAssociationType, PrimaryAssociationName = project.PrimaryAssociationName,
                ProcessingYear = project.ProcessingYear, ProcessingPeriod = project.ProcessingPeriod
            };
        }

        private static Document ToDocument(StandInDocument document, Container parent)
        {
            return new Document
            {
                Id = document.Id, Name = document.Name, CreatedBy = document.CreatedBy, OriginalItemSize = Size(document),
                ParentId = parent.Id, ParentItem = parent
            };
        }

        private class Credentials : StandInUser
        {
            public string UdsLongToken { get; set; }
        }

        private class RefusedException : Exception
        {
            public RefusedException(int statusCode, string message) : base(message)
            {
                StatusCode = statusCode;
            }

            public int StatusCode { get; }
        }
    }
}
