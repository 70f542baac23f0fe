/*
 * Builds RestEase proxies for the IEvotor API at the configured base address, each with its own
 * HttpClient. JSON requests and responses are handled with tracing through JsonLog, without type
 * metadata, with null values written out and with dates in UTC. Every HTTP call passes through
 * LoggingHandler, which logs the request, its body and the response.
 */
namespace Oblano.Documents.Collector.Services
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using Oblano.Documents.Collector.Common.Json;
    using Oblano.Documents.Collector.Properties;
    using Oblano.Documents.Collector.Web;
    using Oblano.Shared.Services;

    using Newtonsoft.Json;

    using NLog;

    using RestEase;

    class ForeignApiService : IService, IDisposable
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        internal IEvotor CreateEvotorProxy(Guid subscriptionToken)
        {
            // Each call builds a new HttpClient and handler chain, and the service does not keep
            // them.
            var proxy = new RestClient(CreateApiClient(Properties.Application.Default.EvotorApiBase)) {JsonSerializerSettings = GetSerializerSettings()}
                .For<IEvotor>();
            // The subscription token is set on the proxy's ApiKey, so every request made through
            // this proxy carries it.
            proxy.ApiKey = subscriptionToken;

            return proxy;
        }

        private static JsonSerializerSettings GetSerializerSettings()
        {
            // Utc date handling converts DateTime values to UTC when they are serialized and
            // deserialized. Because of Include, null properties are sent as explicit nulls rather
            // than being left out.
            return new JsonSerializerSettings
            {
                TraceWriter = new JsonLog(),

                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Include,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            };
        }

        /// <summary>
        /// The default buffer size is int.MaxValue, the largest value HttpClient accepts, so
        /// response size is never the limiting factor. The default timeout is 30 seconds.
        /// </summary>
        private static HttpClient CreateApiClient(string endpoint, int timeout = 30, int bufferSize = int.MaxValue)
        {
            // LoggingHandler sits in front of the real HTTP handler, so every request the client
            // sends is logged.
            return new HttpClient(new LoggingHandler(_logger))
            {
                BaseAddress = new Uri(endpoint),
                Timeout = TimeSpan.FromSeconds(timeout),
                
                MaxResponseContentBufferSize = bufferSize
            };
        }

        /// <summary>
        /// Nothing needs to be released, because the service keeps no clients.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Logs each outgoing request and its response, then passes the response on unchanged.
    /// </summary>
    class LoggingHandler : DelegatingHandler
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The inner handler sends the request over the network, so this handler is the last step
        /// before that.
        /// </summary>
        public LoggingHandler(ILogger logger) : base(new HttpClientHandler())
        {
            _logger = logger;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            _logger.Info("Begin excute request: {0} {1}", request.Method, request.RequestUri?.AbsolutePath);
            if (request.Content != null)
            {
                // The whole request body is written to the log.
                _logger.Info("Request content is: {0}", await request.Content.ReadAsStringAsync());
            }

            var response = await base.SendAsync(request, cancellationToken);
            // This logs the response message itself, which includes the status and headers but not
            // the body.
            _logger.Info("Respone is {0}", response);
            // A failed status is only logged as a warning and is not turned into an exception.
            // Whoever receives the response decides how to handle the failure.
            if (!response.IsSuccessStatusCode)
            {
                _logger.Warn("Response not success, request {0} {1}, response {2}", request.Method, request.RequestUri?.AbsolutePath, response);
            }

            return response;
        }
    }
}
