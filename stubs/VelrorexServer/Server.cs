// Replacement of the Velrorex CRM web service for development and tests; not the real service.
// An HttpListener that answers the add-in's posts from state kept in memory, loaded from data.json.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace VelrorexServer
{
    public sealed class Server : IDisposable
    {
        public const string SessionCookie = "VELROREX_SESSION";

        static readonly Regex ReplyPrefix = new Regex(@"^\s*(re|fw|fwd)\s*:\s*", RegexOptions.IgnoreCase);
        static readonly Regex QuotedMail = new Regex(
            @"<blockquote|-----\s*Original Message\s*-----|(?:^|<br\s*/?>|<(?:p|div)\b[^>]*>)(?:\s|&nbsp;|<[^>]+>)*From:",
            RegexOptions.IgnoreCase | RegexOptions.Multiline);

        readonly object gate = new object();
        readonly HttpListener listener = new HttpListener();
        readonly Data data;
        readonly List<Device> devices = new List<Device>();
        readonly List<ErrorReport> errorReports = new List<ErrorReport>();
        readonly List<string> lines = new List<string>();
        readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
        readonly Dictionary<string, Func<Call, Reply>> posts;
        Thread loop;
        byte[] thumb;
        bool stopped;

        public Server(string prefix, string dataJsonPath)
        {
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
            };
            data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(dataJsonPath), settings) ?? new Data();
            listener.Prefixes.Add(Prefix);
            posts = new Dictionary<string, Func<Call, Reply>>
            {
                ["client-api/login.php"] = Login,
                ["client-api/deviceLogin.php"] = DeviceLogin,
                ["client-api/getClientInfo.php"] = c => Json(new { real_name = c.User.RealName, lang_v2 = c.User.LangV2 }),
                ["client-api/getEmailTemplates.php"] = c => Json(data.Templates.Select(t => new { id = t.Id, name = WebUtility.HtmlEncode(t.Name) })),
                ["client-api/loadEmailTemplate.php"] = LoadEmailTemplate,
                ["client-api/trackGmailEmail.php"] = TrackGmailEmail,
                ["client-api/searchObjects.php"] = SearchObjects,
                ["client-api/log_outlook_error.php"] = LogError,
                ["api/OutlookInit.php"] = OutlookInit,
            };
        }

        public string Prefix { get; }

        public IReadOnlyList<Contact> Contacts { get { lock (gate) return data.Contacts.ToList(); } }
        public IReadOnlyList<TrackedMail> TrackedMails { get { lock (gate) return data.Tracked.ToList(); } }
        public IReadOnlyList<Ticket> Tickets { get { lock (gate) return data.Tickets.ToList(); } }
        public IReadOnlyList<TaskItem> Tasks { get { lock (gate) return data.Tasks.ToList(); } }
        public IReadOnlyList<ErrorReport> ErrorReports { get { lock (gate) return errorReports.ToList(); } }
        // Every line printed to standard output, in order.
        public IReadOnlyList<string> Lines { get { lock (gate) return lines.ToList(); } }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "VelrorexServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            loop?.Join(2000);
        }

        public void Dispose() => Stop();

        void Listen()
        {
            while (!stopped)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                Reply reply;
                var form = ReadForm(context.Request);
                lock (gate) reply = Dispatch(context.Request, form);
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                if (reply.Session != null) response.SetCookie(new Cookie(SessionCookie, reply.Session, "/"));
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (ObjectDisposedException)
            {
                // The listener already answered this request itself (e.g. 411 for a POST without a length).
            }
            catch (Exception e)
            {
                lock (gate) Print("internal error: " + e);
                try { response.StatusCode = 500; } catch (InvalidOperationException) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        Reply Dispatch(HttpListenerRequest request, Dictionary<string, string> form)
        {
            string path = request.Url.AbsolutePath;
            string root = new Uri(BaseUrl(request)).AbsolutePath;
            path = path.StartsWith(root) ? path.Substring(root.Length) : path.TrimStart('/');

            if (request.HttpMethod == "GET")
            {
                var thumbMatch = Regex.Match(path, @"^thumbs/(\d+)\.png$");
                var pageMatch = Regex.Match(path, @"^contacts/(\d+)$");
                var contact = thumbMatch.Success ? ContactById(thumbMatch.Groups[1].Value)
                    : pageMatch.Success ? ContactById(pageMatch.Groups[1].Value) : null;
                if (contact == null) return Text("not found", 404);
                return thumbMatch.Success ? new Reply("image/png", Thumbnail()) : ContactPage(contact);
            }
            if (request.HttpMethod != "POST" || !posts.TryGetValue(path, out var handler)) return Text("not found", 404);

            var call = new Call { Form = form, BaseUrl = BaseUrl(request) };
            var cookie = request.Cookies[SessionCookie];
            if (cookie != null && sessions.TryGetValue(cookie.Value, out int userId))
                call.User = data.Users.Find(u => u.Id == userId);
            bool isLogin = path == "client-api/login.php" || path == "client-api/deviceLogin.php";
            if (call.User == null && !isLogin) return Text("error: not logged in", 401);

            var reply = handler(call);
            if (call.LoggedIn != null)
            {
                reply.Session = NewKey();
                sessions[reply.Session] = call.LoggedIn.Id;
                Print($"session started: user {call.LoggedIn.Id} ({call.LoggedIn.Username})");
            }
            return reply;
        }

        Reply Login(Call c)
        {
            string password = c.Get("password");
            var user = data.Users.Find(u => Same(u.Username, c.Get("username")) && password != null && u.Password == password);
            if (user == null) return Text("error: wrong username or password");
            if (!string.IsNullOrEmpty(user.MfaToken) && user.MfaToken != (c.Get("mfa_token") ?? "").Trim())
                return Text("mfa_token_requested");
            var device = new Device { UserId = user.Id, AccessKey = NewKey(), DeviceName = c.Get("device_name") };
            devices.Add(device);
            c.LoggedIn = user;
            Print($"device key issued: user {user.Id} ({user.Username}), device \"{device.DeviceName}\"");
            return Json(new { uid = user.Id.ToString(), access_key = device.AccessKey });
        }

        Reply DeviceLogin(Call c)
        {
            var device = devices.Find(d => d.UserId.ToString() == c.Get("uid") && d.AccessKey == c.Get("access_key"));
            if (device == null) return Text("error: unknown device");
            c.LoggedIn = data.Users.Find(u => u.Id == device.UserId);
            return Text("ok");
        }

        Reply LoadEmailTemplate(Call c)
        {
            var template = data.Templates.Find(t => t.Id.ToString() == c.Get("id"));
            if (template == null) return Text("error: unknown template", 404);
            var contact = ContactByEmail(Address(SplitAddresses(c.Get("email")).FirstOrDefault() ?? ""));
            string name = contact?.Name ?? "";
            string subject = (template.Subject ?? "").Replace("{name}", name);
            string content = (template.Content ?? "").Replace("{name}", WebUtility.HtmlEncode(name));
            return Json(new { subject = WebUtility.HtmlEncode(subject), content = WebUtility.HtmlEncode(content) });
        }

        Reply TrackGmailEmail(Call c)
        {
            var to = SplitAddresses(c.Get("full_to")).Select(Address).Where(a => a != "").ToList();
            if (to.Count == 0) return Text("error: no recipients", 400);
            if (to.Any(a => data.Users.Any(u => Same(u.Email, a)))) return Json(new { fail = false, action = "warning" });

            string subject = c.Get("subject") ?? "";
            string content = c.Get("htmlcontent") ?? "";
            if (c.Get("try_remove_replies") == "1") content = RemoveReplies(content);

            if (ReplyPrefix.IsMatch(subject))
            {
                var thread = data.Tracked.Find(m => Same(BaseSubject(m.Subject), BaseSubject(subject)));
                if (thread != null)
                {
                    Track(c, null, subject, content, "outgoing", c.User.Email, to, null, thread.LinkedObject);
                    return Json(new { fail = true });
                }
            }

            var contacts = to.Select(ContactByEmail).Where(x => x != null).Distinct().ToList();
            if (contacts.Count == 0)
            {
                if (c.Get("force_create_new") != "1") return Json(new { fail = false, action = "ask_create_new" });
                contacts = to.Select(a => CreateContact(a.Split('@')[0], a)).ToList();
            }
            else if (!c.Has("track_with_related_object"))
            {
                var options = contacts.SelectMany(Options).GroupBy(o => o.Id).Select(g => g.First()).ToList();
                return Json(new { fail = false, action = "related_objects", data = options });
            }
            string chosen = c.Get("track_with_related_object");
            string link = ObjectName(chosen) != null ? chosen : "contact-" + contacts[0].Id;
            Track(c, null, subject, content, "outgoing", c.User.Email, to, null, link);
            return Json(new { fail = false, action = "tracked" });
        }

        Reply OutlookInit(Call c)
        {
            string email = c.Get("from_email") ?? "";
            string messageId = c.Get("message_id_int") ?? "";
            string direction = c.Get("hint_direction") ?? "incoming";

            if (c.Has("new_contact_name") && ContactByEmail(email) == null && email.Contains("@"))
            {
                string name = (c.Get("new_contact_name") ?? "").Trim();
                CreateContact(name != "" ? name : email.Split('@')[0], email);
            }
            var contact = ContactByEmail(email);

            // Every question is asked before anything changes, so a repost with the answer starts clean.
            string link = null;
            bool track = c.Has("tracking_subject") && !IsTracked(messageId);
            if (track)
            {
                if (c.Has("explicit_object"))
                    link = ObjectName(c.Get("explicit_object")) != null ? c.Get("explicit_object") : null;
                else if (contact == null)
                    return Json(new { fail = true, action = "search_objects" });
                else if (contact.Related.Count > 0 && !c.Has("track_with_related_object"))
                    return Json(new { fail = true, action = "related_objects", data = Options(contact) });
                else
                    link = ObjectName(c.Get("track_with_related_object")) != null ? c.Get("track_with_related_object") : "contact-" + contact.Id;
            }
            bool ticket = c.Has("ticket_subject") && data.Features.Tickets && !HasTicket(messageId);
            bool task = c.Has("todo_content") && data.Features.Tasks && !HasTask(messageId);
            var owner = c.User;
            if (ticket || task)
            {
                if (c.Has("user_id")) owner = data.Users.Find(u => u.Id.ToString() == c.Get("user_id")) ?? c.User;
                else if (data.Users.Count > 1)
                    return Json(new { fail = true, action = "pick_user", users = data.Users.Select(u => new { id = u.Id, name = u.RealName }) });
            }

            if (track && link != null)
                Track(c, messageId, c.Get("tracking_subject"), c.Get("tracking_content"), direction, email,
                    new List<string> { c.Get("to_email") ?? "" }, c.Get("date_received_formatted"), link);
            if (ticket)
            {
                var t = new Ticket
                {
                    Id = data.Tickets.Select(x => x.Id).DefaultIfEmpty().Max() + 1, MessageId = messageId, Email = email,
                    ContactId = contact?.Id, Subject = c.Get("ticket_subject"), Content = c.Get("ticket_content"), UserId = owner.Id,
                };
                data.Tickets.Add(t);
                Print($"ticket {t.Id} created: \"{t.Subject}\" for {email}, message {messageId}, user {owner.Id}");
            }
            if (task)
            {
                var t = new TaskItem
                {
                    Id = data.Tasks.Select(x => x.Id).DefaultIfEmpty().Max() + 1, MessageId = messageId, Email = email,
                    ContactId = contact?.Id, Content = c.Get("todo_content"), UserId = owner.Id,
                };
                data.Tasks.Add(t);
                Print($"task {t.Id} created for {email}, message {messageId}, user {owner.Id}");
            }

            return Json(new
            {
                fail = false,
                state = new
                {
                    found_contact = contact != null,
                    explicity_unknown = contact == null && data.Unknown.Any(a => Same(a, email)),
                    thumb = contact == null ? null : c.BaseUrl + "thumbs/" + contact.Id + ".png",
                    name = contact?.Name,
                    phone = contact?.Phone,
                    address = contact?.Address,
                    corc_url = contact == null ? null : c.BaseUrl + "contacts/" + contact.Id,
                    mail_tracked = IsTracked(messageId),
                    has_tickets = data.Features.Tickets,
                    mail_ticket_found = HasTicket(messageId),
                    has_tasks = data.Features.Tasks,
                    mail_task_found = HasTask(messageId),
                },
            });
        }

        Reply SearchObjects(Call c)
        {
            string term = (c.Get("term") ?? "").Trim();
            bool Holds(string s) => (s ?? "").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
            var results = new List<object>();
            var seen = new HashSet<string>();
            foreach (var contact in data.Contacts)
            {
                if (Holds(contact.Name) || Holds(contact.Email)) results.Add(new { type = "contact", id = contact.Id, name = contact.Name });
                foreach (var r in contact.Related.Where(r => Holds(r.Name) && seen.Add(r.Type + "-" + r.Id)))
                    results.Add(new { type = r.Type, id = r.Id, name = r.Name });
            }
            return Json(results);
        }

        Reply LogError(Call c)
        {
            var report = new ErrorReport
            {
                Time = DateTime.Now, UserId = c.User.Id, Message = c.Get("errormsg"), StackTrace = c.Get("stacktrace"),
                AppVersion = c.Get("X_OUTLOOK_APP_VERSION"), Breadcrumbs = c.Get("breadcrumbs"),
            };
            errorReports.Add(report);
            Print($"error report from user {report.UserId} (version {report.AppVersion}): {report.Message} | breadcrumbs: {report.Breadcrumbs}");
            return Text("ok");
        }

        void Track(Call c, string messageId, string subject, string content, string direction, string from, List<string> to, string date, string link)
        {
            var mail = new TrackedMail
            {
                Id = data.Tracked.Select(m => m.Id).DefaultIfEmpty().Max() + 1, MessageId = messageId, Subject = subject, Content = content,
                Direction = direction, From = from, To = to, Date = date, LinkedObject = link, UserId = c.User.Id,
            };
            data.Tracked.Add(mail);
            Print($"mail {mail.Id} tracked ({direction}): \"{subject}\" from {from} to {string.Join(";", to)}, linked to {link}"
                + (messageId != null ? ", message " + messageId : ""));
        }

        Contact CreateContact(string name, string email)
        {
            var contact = new Contact { Id = data.Contacts.Select(x => x.Id).DefaultIfEmpty().Max() + 1, Name = name, Email = email };
            data.Contacts.Add(contact);
            data.Unknown.RemoveAll(a => Same(a, email));
            Print($"contact {contact.Id} created: {name} <{email}>");
            return contact;
        }

        // The contact itself, then its related objects, as {id: "type-id", name}.
        static IEnumerable<Option> Options(Contact contact) =>
            new[] { new Option { Id = "contact-" + contact.Id, Name = contact.Name } }
                .Concat(contact.Related.Select(r => new Option { Id = r.Type + "-" + r.Id, Name = r.Name }));

        // The name of the object a "type-id" text names, or null when there is none.
        string ObjectName(string typeId)
        {
            int dash = (typeId ?? "").LastIndexOf('-');
            if (dash <= 0) return null;
            string type = typeId.Substring(0, dash), id = typeId.Substring(dash + 1);
            if (type == "contact") return ContactById(id)?.Name;
            return data.Contacts.SelectMany(x => x.Related).FirstOrDefault(r => r.Type == type && r.Id.ToString() == id)?.Name;
        }

        Contact ContactById(string id) => data.Contacts.Find(x => x.Id.ToString() == id);
        Contact ContactByEmail(string email) => data.Contacts.Find(x => Same(x.Email, email));
        bool IsTracked(string messageId) => messageId != "" && data.Tracked.Any(m => m.MessageId == messageId);
        bool HasTicket(string messageId) => messageId != "" && data.Tickets.Any(t => t.MessageId == messageId);
        bool HasTask(string messageId) => messageId != "" && data.Tasks.Any(t => t.MessageId == messageId);

        static bool Same(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        static IEnumerable<string> SplitAddresses(string list) =>
            (list ?? "").Split(';', ',').Select(s => s.Trim()).Where(s => s != "");

        // "Name <a@b.test>" or "a@b.test" to "a@b.test".
        static string Address(string entry)
        {
            var m = Regex.Match(entry, "<([^>]*)>");
            return (m.Success ? m.Groups[1].Value : entry).Trim(' ', '"', '\'');
        }

        static string BaseSubject(string subject)
        {
            string s = subject ?? "";
            while (ReplyPrefix.IsMatch(s)) s = ReplyPrefix.Replace(s, "", 1);
            return s.Trim();
        }

        // Cuts the mail at the first sign of a quoted earlier mail.
        static string RemoveReplies(string html)
        {
            var m = QuotedMail.Match(html);
            return m.Success ? html.Substring(0, m.Index).TrimEnd() : html;
        }

        string BaseUrl(HttpListenerRequest request) =>
            Regex.Replace(Prefix, @"^(https?://)[+*](?=[:/])", "${1}" + request.Url.Host);

        byte[] Thumbnail()
        {
            if (thumb != null) return thumb;
            using (var bitmap = new Bitmap(48, 48))
            using (var stream = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.LightGray);
                bitmap.Save(stream, ImageFormat.Png);
                return thumb = stream.ToArray();
            }
        }

        static Reply ContactPage(Contact contact)
        {
            string E(string s) => WebUtility.HtmlEncode(s ?? "");
            string html = $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{E(contact.Name)}</title></head>\n<body>"
                + $"<h1>{E(contact.Name)}</h1>\n<p>Email: {E(contact.Email)}</p>\n<p>Phone: {E(contact.Phone)}</p>\n"
                + $"<p>Address: {E(contact.Address)}</p>\n</body></html>\n";
            return new Reply("text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
        }

        // One line to standard output; newlines inside values are escaped.
        void Print(string line)
        {
            line = line.Replace("\r", "\\r").Replace("\n", "\\n");
            lines.Add(line);
            Console.WriteLine(line);
        }

        static string NewKey()
        {
            var bytes = new byte[16];
            using (var random = new RNGCryptoServiceProvider()) random.GetBytes(bytes);
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        static Reply Text(string text, int status = 200) =>
            new Reply("text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text)) { Status = status };

        static Reply Json(object value) =>
            new Reply("application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

        // The fields of a multipart/form-data body; values are UTF-8.
        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            if (!request.HasEntityBody) return form;
            byte[] body;
            using (var stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            string type = request.ContentType ?? "";
            var boundary = Regex.Match(type, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (!boundary.Success) return form;
            // Latin-1 maps bytes to chars one to one, so the values' bytes survive the split.
            var latin1 = Encoding.GetEncoding(28591);
            foreach (var part in latin1.GetString(body).Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                var name = Regex.Match(part.Substring(0, split), "\\bname=(?:\"([^\"]*)\"|([^;\\s]+))", RegexOptions.IgnoreCase);
                if (!name.Success) continue;
                string value = part.Substring(split + 4);
                if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                form[name.Groups[1].Success ? name.Groups[1].Value : name.Groups[2].Value] = Encoding.UTF8.GetString(latin1.GetBytes(value));
            }
            return form;
        }

        sealed class Call
        {
            public Dictionary<string, string> Form;
            public string BaseUrl;
            public User User;       // the session's user
            public User LoggedIn;   // set by a successful login: a new session is started for this user
            public bool Has(string key) => Form.ContainsKey(key);
            public string Get(string key) => Form.TryGetValue(key, out var value) ? value : null;
        }

        sealed class Reply
        {
            public Reply(string contentType, byte[] body) { ContentType = contentType; Body = body; }
            public int Status = 200;
            public string ContentType;
            public byte[] Body;
            public string Session;
        }

        sealed class Option
        {
            [JsonProperty("id")] public string Id { get; set; }
            [JsonProperty("name")] public string Name { get; set; }
        }
    }
}
