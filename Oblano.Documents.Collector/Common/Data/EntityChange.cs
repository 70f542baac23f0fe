/*
 * Immutable pairing of an entity with its EntityStatus; both values are fixed by the constructor
 * and exposed through read-only properties to satisfy IEntityChange.
 */
using Oblano.Shared.Common.Data;

namespace Oblano.Documents.Collector.Common.Data {
    public class EntityChange<T> : IEntityChange<T> where T : class {
        private T entity;

        public EntityStatus State { get; private set; }

        public T Entity { get; private set; }

        public EntityChange(EntityStatus state, T entity) {
            State = state;
            Entity = entity;
        }
    }
}
