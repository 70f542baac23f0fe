// Stand-in adapter of the EF6 SQLite provider (System.Data.SQLite.EF6 1.0.115.5) for System.Data.SQLite 2.0.4, whose
// SQLiteConnection.ParseConnectionString overload the stock provider no longer finds; named by the collector's App.config.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace SQLite.EF6.Compat
{
    // Wraps System.Data.SQLite.EF6 1.0.115.5's internal SQLiteProviderServices so it works with
    // System.Data.SQLite 2.0.4: the only binary break is SQLiteProviderManifest..ctor calling
    // SQLiteConnection.ParseConnectionString(string,bool,bool), which 2.0.4 changed to (string,bool,bool,bool).
    public sealed class SQLiteEF6Services : DbProviderServices
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        static readonly Assembly Ef6Asm = typeof(SQLiteProviderFactory).Assembly;
        static readonly Type InnerType = Ef6Asm.GetType("System.Data.SQLite.EF6.SQLiteProviderServices", true);
        static readonly Type ManifestType = Ef6Asm.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest", true);
        static readonly DbProviderServices Inner = (DbProviderServices)Activator.CreateInstance(InnerType, true);
        static readonly MethodInfo InnerCreateDef = InnerType.GetMethod("CreateDbCommandDefinition", Any | BindingFlags.DeclaredOnly);

        public static readonly SQLiteEF6Services Instance = new SQLiteEF6Services();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree commandTree)
        {
            try { return (DbCommandDefinition)InnerCreateDef.Invoke(Inner, new object[] { manifest, commandTree }); }
            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            if (connection == null) throw new ArgumentNullException(nameof(connection));
            if (string.IsNullOrEmpty(connection.ConnectionString)) throw new ArgumentNullException("ConnectionString");
            return connection.ConnectionString; // same as the original
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            // Equivalent of: base(GetProviderManifest()); SetFromOptions(ParseProviderManifestToken(GetProviderManifestToken(token)))
            var m = FormatterServices.GetUninitializedObject(ManifestType);
            var xml = (XmlReader)ManifestType.GetMethod("GetProviderManifest", Any).Invoke(null, null);
            typeof(DbXmlEnabledProviderManifest).GetConstructor(Any, null, new[] { typeof(XmlReader) }, null).Invoke(m, new object[] { xml });
            var token = (string)ManifestType.GetMethod("GetProviderManifestToken", Any).Invoke(null, new object[] { manifestToken });
            var parse = typeof(SQLiteConnection).GetMethod("ParseConnectionString", Any, null,
                new[] { typeof(string), typeof(bool), typeof(bool), typeof(bool) }, null);
            var opts = (SortedList<string, string>)parse.Invoke(null, new object[] { token, false, true, false });
            ManifestType.GetMethod("SetFromOptions", Any).Invoke(m, new object[] { opts });
            return (DbProviderManifest)m;
        }
    }
}
