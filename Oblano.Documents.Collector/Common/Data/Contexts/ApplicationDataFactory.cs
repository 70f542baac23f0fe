/*
 * Gives contexts on the ApplicationData connection and creates the SQLite schema once. Initialize
 * must run before the first context is used.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Data.SQLite;

namespace Oblano.Documents.Collector.Common.Data.Contexts
{
    /// <summary>
    /// Creates the program's context on the connection string named ApplicationData.
    /// </summary>
    public class ApplicationDataFactory
    {
        public const string ConnectionName = "ApplicationData";

        public ApplicationDataContext Create()
        {
            return new ApplicationDataContext("name=" + ConnectionName);
        }

        /// <summary>
        /// Opens the database and, when it has no tables yet, creates them from schema.sql.
        /// </summary>
        public static void Initialize(string schemaPath)
        {
            // A missing ApplicationData entry makes the indexer return null, so this line throws.
            using (var connection = new SQLiteConnection(ConfigurationManager.ConnectionStrings[ConnectionName].ConnectionString))
            {
                connection.Open();
                using (var count = connection.CreateCommand())
                {
                    count.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
                    // SQLite returns count(*) as a long. Any existing table counts as a schema in
                    // place, so a partly created schema is not completed.
                    if ((long)count.ExecuteScalar() > 0)
                        return;
                }
                using (var transaction = connection.BeginTransaction())
                {
                    // The script is split on every semicolon, so no statement may contain one
                    // inside it; blank pieces, such as the one after the last semicolon, are
                    // skipped.
                    foreach (var statement in File.ReadAllText(schemaPath).Split(';').Where(x => !string.IsNullOrWhiteSpace(x)))
                    {
                        using (var create = new SQLiteCommand(statement, connection, transaction))
                            create.ExecuteNonQuery();
                    }
                    // The statements commit together; if one throws, Commit is never reached and
                    // disposing the transaction rolls the rest back.
                    transaction.Commit();
                }
                connection.Close();
                // Pooled connections are dropped, so later contexts open new connections on the
                // new schema.
                SQLiteConnection.ClearAllPools();
            }
        }
    }
}
