using System.Configuration;
using System.Data.Common;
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
            using (var connection = new SQLiteConnection(ConfigurationManager.ConnectionStrings[ConnectionName].ConnectionString))
            {
                connection.Open();
                using (var count = connection.CreateCommand())
                {
                    count.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
                    if ((long)count.ExecuteScalar() > 0)
                        return;
                }
                using (var create = connection.CreateCommand())
                {
                    create.CommandText = File.ReadAllText(schemaPath);
                    create.ExecuteNonQuery();
                }
            }
        }
    }
}
