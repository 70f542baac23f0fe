/*
 * Entity Framework context over the collector's database, with one set per kept entity type. The
 * tables and keys come from the mapping classes in this assembly.
 */
using System.Data.Entity;
using Oblano.Documents.Collector.Data;
using Oblano.Documents.Collector.Data.Documents;
using Oblano.Documents.Collector.Data.Transactions;

namespace Oblano.Documents.Collector.Common.Data.Contexts
{
    public class ApplicationDataContext : DbContext
    {
        static ApplicationDataContext()
        {
            // The database is created from schema.sql by ApplicationDataFactory.Initialize.
            Database.SetInitializer<ApplicationDataContext>(null);
        }

        /// <summary>
        /// Accepts either a connection string or the "name=..." form that ApplicationDataFactory
        /// passes.
        /// </summary>
        public ApplicationDataContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public DbSet<Subscription> Subscriptions { get; set; }
        public DbSet<Store> Stores { get; set; }
        public DbSet<Device> Devices { get; set; }
        public DbSet<DeviceConfigurationEntity> DeviceConfigurations { get; set; }
        public DbSet<Document> Documents { get; set; }
        public DbSet<Transaction> Transactions { get; set; }
        public DbSet<LogEntry> Logs { get; set; }
        public DbSet<EntityConfigOption> EntityConfigOptions { get; set; }
        public DbSet<SessionConfig> SessionConfigs { get; set; }
        public DbSet<CatalogItem> CatalogItems { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Every EntityTypeConfiguration in this assembly is picked up, so a new mapping class
            // takes effect without being listed here.
            modelBuilder.Configurations.AddFromAssembly(typeof(ApplicationDataContext).Assembly);
        }
    }
}
