using System;
using System.IO;
using Oblano.Documents.Collector.Common.Data.Contexts;

namespace Oblano.Tests.Collector
{
    /// <summary>Opens the collector database, created on first use; tests work on ids of their own.</summary>
    public abstract class CollectorDatabaseTest
    {
        protected CollectorDatabaseTest()
        {
            ApplicationDataFactory.Initialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
        }
    }
}
