/*
 * Passes Json.NET trace messages to NLog.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json.Serialization;
using NLog;

namespace Oblano.Documents.Collector.Common.Json
{
    /// <summary>
    /// Traces the cloud API's JSON through NLog.
    /// </summary>
    internal class JsonLog : ITraceWriter
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only Info and more severe messages reach Trace.
        /// </summary>
        public TraceLevel LevelFilter => TraceLevel.Info;

        public void Trace(TraceLevel level, string message, Exception ex)
        {
            // Error maps to Error and Warning to Warn; everything else, Info included, is logged
            // as Debug.
            Log.Log(level == TraceLevel.Error ? LogLevel.Error : level == TraceLevel.Warning ? LogLevel.Warn : LogLevel.Debug, ex, message);
        }
    }
}
