// Replaces the Syvato server's web service Reminder.asmx for running GalvaTia here (not Syvato code).
// The SOAP side: an HttpListener that reads SOAP 1.1 envelopes (document/literal, wrapped,
// namespace http://tempuri.org/), calls the operation of the same name on Reminder and answers
// <Op>Response/<Op>Result, or a soap:Fault with status 500. One log line per call.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace SyvatoServer
{
    public class Server
    {
        public const string Tns = "http://tempuri.org/";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        HttpListener listener;
        Thread thread;
        readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>The operations and the in-memory data. Lock Data while reading it if calls may be running.</summary>
        public Reminder Service { get; }
        public DataSet Data => Service.Data;
        public TextWriter Log { get; set; } = Console.Out;

        public Server(string seedFile)
        {
            using (var s = File.OpenRead(seedFile)) Service = new Reminder(s);
        }

        public Server(Stream seed) { Service = new Reminder(seed); }

        /// <summary>Serves at prefix (e.g. http://127.0.0.1:8790/); any path ending in Reminder.asmx.</summary>
        public void Start(string prefix)
        {
            if (!prefix.EndsWith("/")) prefix += "/";
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "Reminder.asmx" };
            thread.Start();
        }

        public void Stop()
        {
            listener?.Close();
            thread?.Join(5000);
            listener = null;
            thread = null;
        }

        void Loop()
        {
            var l = listener;
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch { return; } // listener closed
                // Requests are handled one after another on this single thread, whereas ASP.NET
                // can serve several calls to an .asmx service at the same time.
                try { Handle(ctx); }
                catch (Exception ex) { Write("(connection) " + ex.Message); }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            // Only POST is answered, so a GET of the page or of its ?WSDL gets a 404, whereas an
            // ASP.NET .asmx service answers with its help page or its service description.
            if (!req.Url.AbsolutePath.EndsWith("Reminder.asmx", StringComparison.OrdinalIgnoreCase) || req.HttpMethod != "POST")
            {
                Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("POST SOAP 1.1 requests to .../Reminder.asmx\n"));
                return;
            }

            string op = "(unreadable request)", user = "";
            try
            {
                var doc = new XmlDocument();
                doc.Load(req.InputStream);
                var body = doc.DocumentElement?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Body");
                var call = body?.ChildNodes.OfType<XmlElement>().FirstOrDefault()
                    ?? throw new SoapFault("No SOAP body");
                // The operation comes from the name of the body's first element and the SOAPAction
                // header is never read, whereas an ASP.NET .asmx service by default picks the
                // operation from SOAPAction.
                op = call.LocalName;
                MethodInfo method = typeof(Reminder).GetMethod(op, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (method == null || call.NamespaceURI != Tns)
                    throw new SoapFault("Unknown operation " + call.NamespaceURI + ":" + op);

                ParameterInfo[] ps = method.GetParameters();
                var args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    if (ps[i].IsOut) continue;
                    var el = call.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == ps[i].Name && e.NamespaceURI == Tns);
                    Type t = ps[i].ParameterType;
                    args[i] = el != null ? Serializer(t, ps[i].Name).Deserialize(new XmlNodeReader(el))
                            : t.IsValueType ? Activator.CreateInstance(t) : null;
                }
                user = args[0] as string;

                object result;
                string note;
                lock (Service.Data)
                {
                    Service.Note = null;
                    Service.CheckUser((string)args[0], (string)args[1]);
                    try { result = method.Invoke(Service, args); }
                    catch (TargetInvocationException ex) { throw ex.InnerException; }
                    note = Service.Note;
                }

                byte[] answer = Envelope(w =>
                {
                    w.WriteStartElement(op + "Response", Tns);
                    if (method.ReturnType != typeof(void))
                        Serializer(method.ReturnType, op + "Result").Serialize(w, result);
                    for (int i = 0; i < ps.Length; i++)
                        if (ps[i].IsOut)
                            Serializer(ps[i].ParameterType.GetElementType(), ps[i].Name).Serialize(w, args[i]);
                    w.WriteEndElement();
                });
                Send(ctx, 200, "text/xml; charset=utf-8", answer);
                Write($"{op} [{user}] -> {(method.ReturnType == typeof(void) ? "ok" : Describe(result))}{(note != null ? "; " + note : "")}");
            }
            catch (Exception ex)
            {
                bool client = ex is SoapFault || ex is XmlException || ex is InvalidOperationException;
                byte[] fault = Envelope(w =>
                {
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", client ? "soap:Client" : "soap:Server");
                    w.WriteElementString("faultstring", ex.Message);
                    w.WriteElementString("detail", "");
                    w.WriteEndElement();
                });
                Send(ctx, 500, "text/xml; charset=utf-8", fault);
                Write($"{op} [{user}] -> FAULT: {ex.Message}");
            }
        }

        XmlSerializer Serializer(Type type, string element)
        {
            string key = type.FullName + " " + element;
            if (!serializers.TryGetValue(key, out var s))
                serializers[key] = s = new XmlSerializer(type, new XmlRootAttribute(element) { Namespace = Tns });
            return s;
        }

        static byte[] Envelope(Action<XmlWriter> content)
        {
            var ms = new MemoryStream();
            using (var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartDocument();
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteStartElement("soap", "Body", SoapNs);
                content(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return ms.ToArray();
        }

        static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        static string Describe(object result)
        {
            switch (result)
            {
                case null: return "null";
                case DataSet ds: return string.Join(", ", ds.Tables.Cast<DataTable>().Select(t => $"{t.TableName}: {t.Rows.Count} rows"));
                case byte[] b: return b.Length + " bytes";
                case RemoteFile f: return $"{f.Filename} ({f.Data?.Length ?? 0} bytes)";
                default: return result.ToString();
            }
        }

        void Write(string line)
        {
            lock (this) Log?.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line);
        }

        /// <summary>mono SyvatoServer.exe &lt;prefix&gt; [seed file]</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono SyvatoServer.exe http://127.0.0.1:8790/ [seed-data.xml]");
                return 2;
            }
            string seed = args.Length > 1 ? args[1]
                : Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed-data.xml");
            var server = new Server(seed);
            server.Start(args[0]);
            Console.WriteLine($"Syvato Reminder.asmx stand-in: {args[0].TrimEnd('/')}/Reminder.asmx (seed {seed})");
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>An error the caller made (wrong password, unknown id ...): soap:Client fault.</summary>
    public class SoapFault : Exception
    {
        public SoapFault(string message) : base(message) { }
    }
}
