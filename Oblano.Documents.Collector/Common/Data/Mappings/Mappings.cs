/*
 * Maps each entity to its table, with keys set by code and the relations between subscriptions,
 * stores, devices, documents and their lines. Documents and transactions each keep several types
 * in one table, told apart by a Type column.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using Oblano.Documents.Collector.Data;
using Oblano.Documents.Collector.Data.Documents;
using Oblano.Documents.Collector.Data.Transactions;

namespace Oblano.Documents.Collector.Common.Data.Mappings
{
    /// <summary>
    /// The tables of schema.sql; ids are given by the program, never by the database.
    /// </summary>
    internal class EntityMapping<T> : EntityTypeConfiguration<T> where T : Entity
    {
        public EntityMapping(string table)
        {
            ToTable(table);
            HasKey(x => x.Id);
            // With no database generation, EF inserts the Id already set on the entity.
            Property(x => x.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }

    internal class SubscriptionMapping : EntityMapping<Subscription>
    {
        public SubscriptionMapping() : base("Subscriptions")
        {
            HasMany(x => x.Stores).WithRequired(x => x.Subscription).HasForeignKey(x => x.SubscriptionId);
            // Devices reach a subscription both directly and through their store; only the path
            // through the store cascades on delete.
            HasMany(x => x.Devices).WithRequired(x => x.Subscription).HasForeignKey(x => x.SubscriptionId).WillCascadeOnDelete(false);
        }
    }

    internal class StoreMapping : EntityMapping<Store>
    {
        public StoreMapping() : base("Stores")
        {
            HasMany(x => x.Devices).WithRequired(x => x.Store).HasForeignKey(x => x.StoreId);
        }
    }

    internal class DeviceMapping : EntityMapping<Device>
    {
        public DeviceMapping() : base("Devices")
        {
            // One-to-one: the configuration shares the device's key and cannot exist without its
            // device.
            HasOptional(x => x.Configuration).WithRequired();
            // Log entries point to their device by the nullable DeviceId.
            HasMany(x => x.Log).WithOptional().HasForeignKey(x => x.DeviceId);
        }
    }

    internal class DeviceConfigurationMapping : EntityMapping<DeviceConfigurationEntity>
    {
        public DeviceConfigurationMapping() : base("DeviceConfigurations")
        {
        }
    }

    internal class LogEntryMapping : EntityMapping<LogEntry>
    {
        public LogEntryMapping() : base("Logs")
        {
        }
    }

    internal class DocumentMapping : EntityMapping<Document>
    {
        public DocumentMapping() : base("Documents")
        {
            // The Type column holds "Sell" or "Payback" and decides which subclass a row loads as.
            Map<Sell>(x => x.Requires("Type").HasValue("Sell"));
            Map<Payback>(x => x.Requires("Type").HasValue("Payback"));
            // Deleting a store or a device does not cascade to its documents.
            HasRequired(x => x.Store).WithMany().HasForeignKey(x => x.StoreId).WillCascadeOnDelete(false);
            HasRequired(x => x.Device).WithMany().HasForeignKey(x => x.DeviceId).WillCascadeOnDelete(false);
            // Content lines are required to have a document, so they cascade when it is deleted.
            HasMany(x => x.Content).WithRequired().HasForeignKey(x => x.DocumentId);
            HasMany(x => x.Log).WithOptional().HasForeignKey(x => x.DocumentId);
        }
    }

    internal class TransactionMapping : EntityMapping<Transaction>
    {
        public TransactionMapping() : base("Transactions")
        {
            // Payments and positions share the Transactions table, told apart by "Payment" or
            // "Position" in Type.
            Map<PaymentTransaction>(x => x.Requires("Type").HasValue("Payment"));
            Map<RegisterPosition>(x => x.Requires("Type").HasValue("Position"));
        }
    }

    /// <summary>
    /// A payment's and a position's Sum share one column.
    /// </summary>
    internal class PaymentTransactionMapping : EntityTypeConfiguration<PaymentTransaction>
    {
        public PaymentTransactionMapping()
        {
            Property(x => x.Sum).HasColumnName("Sum");
        }
    }

    internal class RegisterPositionMapping : EntityTypeConfiguration<RegisterPosition>
    {
        public RegisterPositionMapping()
        {
            Property(x => x.Sum).HasColumnName("Sum");
        }
    }

    internal class EntityConfigOptionMapping : EntityMapping<EntityConfigOption>
    {
        public EntityConfigOptionMapping() : base("EntityConfigOptions")
        {
        }
    }

    internal class SessionConfigMapping : EntityMapping<SessionConfig>
    {
        public SessionConfigMapping() : base("SessionConfigs")
        {
        }
    }

    internal class CatalogItemMapping : EntityMapping<CatalogItem>
    {
        public CatalogItemMapping() : base("CatalogItems")
        {
        }
    }
}
