using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace EFT_Proj.DAL.EFTModel
{
    // Found by EF in the context's assembly. The netstandard SQLiteConnection does not expose its
    // DbProviderFactory, so EF would get null from it; this resolver looks the factory up by invariant name.
    public class SqliteDbConfiguration : DbConfiguration
    {
        public SqliteDbConfiguration() { SetProviderFactoryResolver(new FallbackFactoryResolver()); }
    }

    public class FallbackFactoryResolver : IDbProviderFactoryResolver
    {
        static readonly ConcurrentDictionary<Type, DbProviderFactory> Cache = new ConcurrentDictionary<Type, DbProviderFactory>();

        public DbProviderFactory ResolveProviderFactory(DbConnection c) => Cache.GetOrAdd(c.GetType(), t =>
            DbProviderFactories.GetFactory(c)
            ?? (t.FullName == "System.Data.SQLite.SQLiteConnection" ? DbProviderFactories.GetFactory("System.Data.SQLite") : null));
    }
}
