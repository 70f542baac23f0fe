using System;
using System.IO;
using Oblano.Documents.Collector.Common.Data.Contexts;

namespace Oblano.Tests.Collector
{
    /// <summary>Opens the collector database, made anew once a run; tests work on ids of their own.</summary>
    public abstract class CollectorDatabaseTest
    {
        static CollectorDatabaseTest()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "collector.db"));
        }

        protected CollectorDatabaseTest()
        {
            ApplicationDataFactory.Initialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
        }
    }
}
