// Stand-in of the cloud API (a server that can't be had here): the v1 inventories routes that the collector's
// Web.IEvotor declares, over a JSON data file that is read anew on each request (tokens with their stores and
// devices, receipts per store); the products pushed to each store are kept in memory. An unknown token gets 401.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Cloud.Api.Stub
{
    public class CloudServer : IDisposable
    {
        private const string BasePath = "/api/v1/inventories/";
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataPath;
        /// <summary>
        /// Products pushed by POST live only in this process's memory, keyed by the lower-cased
        /// store uuid and then by the lower-cased product uuid, so they are lost when the process
        /// stops, whereas the cloud keeps a store's products across its own restarts.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, JObject>> products = new Dictionary<string, Dictionary<string, JObject>>();

        public CloudServer(int port, string dataPath)
        {
            this.dataPath = dataPath;
            listener.Prefixes.Add($"http://localhost:{port}/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, new JValue(e.Message));
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var account = ((JArray)JObject.Parse(File.ReadAllText(dataPath))["tokens"])
                .FirstOrDefault(x => string.Equals((string)x["token"], request.Headers["X-Authorization"], StringComparison.OrdinalIgnoreCase));
            if (account == null)
            {
                Reply(context, 401, new JValue("Unknown token"));
                return;
            }
            if (!path.StartsWith(BasePath))
            {
                Reply(context, 404, new JValue(path));
                return;
            }

            var route = path.Substring(BasePath.Length).Trim('/').Split('/');
            if (request.HttpMethod == "GET" && route.SequenceEqual(new[] { "stores", "search" }))
            {
                Reply(context, 200, new JArray(account["stores"].Select(x => { var store = (JObject)x.DeepClone(); store.Remove("documents"); return store; })));
                return;
            }
            if (request.HttpMethod == "GET" && route.SequenceEqual(new[] { "devices", "search" }))
            {
                Reply(context, 200, account["devices"]);
                return;
            }
            var found = route.Length == 3 && route[0] == "stores"
                ? account["stores"].FirstOrDefault(x => string.Equals((string)x["uuid"], route[1], StringComparison.OrdinalIgnoreCase))
                : null;
            if (found == null)
            {
                Reply(context, 404, new JValue(path));
                return;
            }

            var storeId = ((string)found["uuid"]).ToLowerInvariant();
            if (route[2] == "documents" && request.HttpMethod == "GET")
            {
                var since = DateTimeOffset.FromUnixTimeSeconds(long.Parse(request.QueryString["since"]));
                var until = DateTimeOffset.FromUnixTimeSeconds(long.Parse(request.QueryString["until"]));
                Reply(context, 200, new JArray((found["documents"] ?? new JArray()).Where(x => (DateTimeOffset)x["close_date"] >= since && (DateTimeOffset)x["close_date"] <= until)));
                return;
            }
            if (route[2] != "products")
            {
                Reply(context, 404, new JValue(path));
                return;
            }

            lock (products)
            {
                if (!products.TryGetValue(storeId, out var kept))
                    products[storeId] = kept = new Dictionary<string, JObject>();
                switch (request.HttpMethod)
                {
                    case "POST":
                        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                            foreach (JObject product in JArray.Parse(reader.ReadToEnd()))
                                kept[((string)product["uuid"]).ToLowerInvariant()] = product;
                        Reply(context, 200, null);
                        break;
                    case "DELETE":
                        foreach (var id in request.QueryString.GetValues("id") ?? new string[0])
                            kept.Remove(id.ToLowerInvariant());
                        Reply(context, 200, null);
                        break;
                    case "GET":
                        Reply(context, 200, new JArray(kept.Values));
                        break;
                    default:
                        Reply(context, 405, new JValue(request.HttpMethod));
                        break;
                }
            }
        }

        private static void Reply(HttpListenerContext context, int status, JToken body)
        {
            var bytes = Encoding.UTF8.GetBytes(body?.ToString() ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
