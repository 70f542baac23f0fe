using System;
using System.IO;
using System.Linq;
using Cloud.Api.Stub;
using Newtonsoft.Json.Linq;
using Oblano.Documents.Collector.Properties;

namespace Oblano.Tests.Collector
{
    /// <summary>The cloud stand-in on the collector's EvotorApiBase, over a data file the tests write.</summary>
    public sealed class CloudFixture : IDisposable
    {
        private readonly string path = Path.GetTempFileName();
        private readonly CloudServer server;

        public CloudFixture()
        {
            File.WriteAllText(path, "{ \"tokens\": [] }");
            // Only the port is taken from the collector's configured EvotorApiBase; its host and
            // path are not passed to the server.
            server = new CloudServer(new Uri(Application.Default.EvotorApiBase).Port, path);
            server.Start();
        }

        /// <summary>Keeps one token with its stores (each with its receipts) and devices (id, store).</summary>
        public void Write(Guid token, (Guid Id, JArray Documents)[] stores, params (Guid Id, Guid Store)[] devices)
        {
            // Each call rewrites the whole file, so any token written by an earlier call is gone.
            // A store whose Documents is null is written with an empty documents array.
            File.WriteAllText(path, new JObject
            {
                ["tokens"] = new JArray(new JObject
                {
                    ["token"] = token,
                    ["stores"] = new JArray(stores.Select(x => new JObject { ["uuid"] = x.Id, ["name"] = "Store " + x.Id, ["address"] = "Street", ["documents"] = x.Documents ?? new JArray() })),
                    ["devices"] = new JArray(devices.Select(x => new JObject { ["uuid"] = x.Id, ["name"] = "Till " + x.Id, ["store_id"] = x.Store }))
                })
            }.ToString());
        }

        public void Dispose()
        {
            server.Dispose();
            File.Delete(path);
        }
    }
}
