/*
 * Wraps one Entity Framework context as a repository for one entity type, offering queries, staged
 * adds, removes and updates, and a Commit that saves them. Nothing reaches the database until
 * Commit, which snapshots the tracked entries, calls SaveChanges, and then passes each snapshot as
 * an entity change to every subscribed consumer. Consumers join through Subscribe and leave by
 * disposing the returned Unsubscriber, which edits the same observer list. Dispose releases the
 * context and completes each consumer.
 */
using Oblano.Documents.Collector.Common.Data.Contexts;
using Oblano.Shared.Common.Data;
using Oblano.Shared.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Oblano.Documents.Collector.Common.Data
{
    public class EntityRepository<T> : IRepository<T> where T : class, IEntity
    {
        private readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by reference with each Unsubscriber handed out by Subscribe, so disposing one
        /// removes from this very list.
        /// </summary>
        private readonly List<IConsumer<T>> observers = new List<IConsumer<T>>();
        private DbContext _contextInstance;
        /// <summary>
        /// Created on first use; every member then works through this one context and its change
        /// tracker.
        /// </summary>
        private DbContext Context => _contextInstance ?? (_contextInstance = new ApplicationDataFactory().Create());
        private IDbSet<T> Set => Context.Set<T>();

        public IQueryable<T> Find()
        {
            // Deferred: the query runs only when the caller enumerates it, against this
            // repository's context.
            return Set;
        }

        public IPublisher<T> Subscriber()
        {
            return this;
        }
        public T Get(Guid id)
        {
            return Set.Where(x => x.Id == id).FirstOrDefault();
        }

        public ICollection<T> Get()
        {
            Log.Info($"Begin query to {typeof(T).Name}");
            return Set.ToList(); // forces the query
        }

        /// <summary>
        /// Errors are logged and thrown on to the caller.
        /// </summary>
        public T Insert(T entity)
        {
            Log.Info($"Adding item {typeof(T)}");
            try
            {
                // Only stages the entity as Added; the row is written at the next Commit.
                Set.Add(entity);
                return null;
            }
            catch (Exception ex)
            {
                Log.Error("Error while adding entity", ex);
                throw;
            }
        }

        public void Remove(T entity)
        {
            Set.Remove(entity);
        }

        public void Remove(Guid id)
        {
            // Get returns null for an unknown id, which removes nothing.
            var entity = this.Get(id);
            if (entity != null)
                this.Remove(entity);
        }


        /// <summary>
        /// Marks every property modified so the next Commit writes the whole row; nothing is saved
        /// until Commit. An entity that cannot be attached throws.
        /// </summary>
        public void Update(T entity)
        {
            try
            {
                // Setting the state attaches a detached entity; EF throws
                // InvalidOperationException here when, for example, the context already tracks
                // another instance with the same key.
                Context.Entry(entity).State = EntityState.Modified;
            }
            catch (InvalidOperationException ex)
            {
                Log.Error("Cannot attach entity.", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("Error while update entity", ex);
                throw;
            }
        }

        public void Commit()
        {
            Log.Info($"Commit changes for repository: {typeof(T)}");
            // The ToList matters: SaveChanges resets Added and Modified entries to Unchanged and
            // detaches Deleted ones, so states must be read before saving or each change would
            // carry its post-save state.
            var tracked = this.CreateTracked(Context.ChangeTracker.Entries<T>()).ToList();

            try
            {
                this.Context.SaveChanges();
            }
            catch (DbUpdateException commitException)
            {
                // Builds one block per failed entry: its type and state, then each property as
                // type : name : value. Original values are skipped for Added entries and current
                // values for Deleted ones, so that section prints empty.
                var errorEntityBuilder = commitException.Entries.Aggregate(new StringBuilder(), (x, y) =>
                {
                    return x.AppendFormat("Entity: {0}\r\n", y.Entity.GetType())
                            .AppendFormat("STATE: {0}\r\n", y.State)
                            .AppendFormat("OriginalValues:\r\n{0}\r\n",
                                (y.State != EntityState.Added
                                    ? y.OriginalValues.PropertyNames.ToList()
                                        .Select(prop => new KeyValuePair<string, object>(prop, y.OriginalValues.GetValue<dynamic>(prop)))
                                        .Aggregate(new StringBuilder(), (sb, val) => sb.AppendFormat("{2} : {0} : {1}\r\n", val.Key, val.Value, val.Value?.GetType()))
                                    : null))
                            .AppendFormat("CurrentValues:\r\n{0}\r\n",
                                (y.State != EntityState.Deleted
                                    ? y.CurrentValues.PropertyNames.ToList()
                                        .Select(prop => new KeyValuePair<string, object>(prop, y.CurrentValues.GetValue<dynamic>(prop)))
                                        .Aggregate(new StringBuilder(), (sb, val) => sb.AppendFormat("{2} : {0} : {1}\r\n", val.Key, val.Value, val.Value?.GetType()))
                                    : null));
                });
                Log.Error($"Error while commit changes \r\n {errorEntityBuilder}", commitException);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("Error while commit changes", ex);
                throw;
            }

            // Listeners are notified only of the changes that were saved.
            if (observers.Count > 0)
                tracked.ForEach(Notify);
        }

        private IEnumerable<IEntityChange<T>> CreateTracked(IEnumerable<DbEntityEntry<T>> set)
        {
            return set.Select(ToChange);
        }

        private IEntityChange<T> ToChange(DbEntityEntry<T> change)
        {
            // An entry found Detached is reported as Removing; Unchanged and any unlisted state
            // give None.
            var state = EntityStatus.None;
            switch (change.State)
            {
                case EntityState.Added:
                    state = EntityStatus.Inserting;
                    break;
                case EntityState.Deleted:
                    state = EntityStatus.Removing;
                    break;
                case EntityState.Modified:
                    state = EntityStatus.Updated;
                    break;
                case EntityState.Unchanged:
                    state = EntityStatus.None;
                    break;
                case EntityState.Detached:
                    state = EntityStatus.Removing;
                    break;
                default:
                    state = EntityStatus.None;
                    break;
            }
            return new EntityChange<T>(state, change.Entity);
        }

        private void Notify(IEntityChange<T> change)
        {
            // Each change goes to every consumer in subscription order; an exception from one
            // consumer skips the rest and leaves Commit after the save has already happened.
            observers.ForEach(x => x.Next(change));
        }

        public ICollection<T> Find(Expression<Func<T, bool>> expression)
        {
            // Unlike Find(), runs the query at once and returns a materialised list.
            return Set.Where(expression).ToList();
        }

        public void Add(T entity)
        {
            this.Insert(entity);
        }

        public ObservableCollection<T> ToBinding()
        {
            // The context's in-memory view of tracked entities, staged adds included, read without
            // querying the database.
            return this.Set.Local;
        }

        public void Dispose()
        {
            this.Context?.Dispose();
            // Consumers receive Complete only after the context has been disposed.
            this.observers?.ForEach(obs => obs.Complete());
        }

        public bool Exist(Guid id)
        {
            return this.Set.Any(x => x.Id.Equals(id));
        }

        public bool Exist(T entity)
        {
            return this.Set.Any(x => x.Id == entity.Id);
        }

        public IDisposable Subscribe(IConsumer<T> observer)
        {
            // A consumer already subscribed is not added twice, yet still gets its own
            // Unsubscriber.
            if (!this.observers.Contains(observer))
            {
                this.observers.Add(observer);
            }

            return new Unsubscriber<T>(this.observers, observer);
        }
    }
}
