/*
 * Creates one EntityRepository per entity type on first request and caches it, so later requests
 * for that type return the same instance; Dispose disposes every cached repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblano.Shared.Common.Data;
using Oblano.Shared.Data;
using NLog;

namespace Oblano.Documents.Collector.Common.Data {
    public class RepositoryProvider : IDisposable {
        private readonly Logger Log = LogManager.GetCurrentClassLogger();

        private IDictionary<string, IDisposable> repositoryCache = new Dictionary<string, IDisposable>();

        public IRepository<T> GetRepository<T>() where T : class, IEntity {
            IRepository<T> repository;

            var type = typeof(T);

            Log.Info($"Requesting repo for type {typeof(T)}");
            // The key is the type's simple name, so a hit returns the repository made on the first
            // request for that name.
            if (repositoryCache.ContainsKey(type.Name)) {
                Log.Info($"Repository {typeof(T)} created from cache");
                repository = (IRepository<T>)repositoryCache[type.Name];
            }
            else {
                repository = new EntityRepository<T>();
                repositoryCache.Add(type.Name, repository);
                Log.Info($"Repository {typeof(T)} added to cache");
            }
            return repository;
        }

        public void Dispose() {
            // ToList copies the values before disposing; the null-conditional skips any null
            // entry.
            repositoryCache.Values
                .ToList()
                .ForEach(x => x?.Dispose());
        }
    }
}
