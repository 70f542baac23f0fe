/*
 * Checks EntityRepository change notifications and failure handling against the collector
 * database. A consumer records the state and id of each change it hears. Changes reach subscribers
 * only when Commit succeeds. Disposing a subscription stops further notifications to it, while
 * disposing the provider completes the subscribers still attached.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Oblano.Documents.Collector.Common.Data;
using Oblano.Documents.Collector.Data;
using Oblano.Shared.Common.Data;
using Xunit;

namespace Oblano.Tests.Collector
{
    public class RepositoryTests : CollectorDatabaseTest
    {
        private class Consumer : IConsumer<EntityConfigOption>
        {
            /// <summary>
            /// Holds the state and entity id of each change, in the order they were heard.
            /// </summary>
            public readonly List<(EntityStatus, Guid)> Changes = new List<(EntityStatus, Guid)>();
            public bool Completed;

            public void Next(IEntityChange<EntityConfigOption> change) => Changes.Add((change.State, change.Entity.Id));

            public void Complete() => Completed = true;
        }

        [Fact]
        public void Subscribers_hear_each_committed_change_until_they_unsubscribe()
        {
            var consumer = new Consumer();
            var staying = new Consumer();
            using (var provider = new RepositoryProvider())
            {
                var repository = provider.GetRepository<EntityConfigOption>();
                var subscription = repository.Subscribe(consumer);
                repository.Subscribe(staying);
                var kept = new EntityConfigOption { Id = Guid.NewGuid(), Value = "a" };
                var removed = new EntityConfigOption { Id = Guid.NewGuid() };
                repository.Add(kept);
                repository.Add(removed);
                // The first commit reports two inserts, the second an update and a removal, and
                // the third reaches only staying.
                repository.Commit();
                kept.Value = "b";
                repository.Update(kept);
                repository.Remove(removed);
                repository.Commit();
                subscription.Dispose();
                repository.Add(new EntityConfigOption { Id = Guid.NewGuid() });
                repository.Commit();

                // Sorting puts inserts first and kept before removed, so the order in which one
                // commit lists its changes does not affect the check.
                Assert.Equal(new[] { (EntityStatus.Inserting, kept.Id), (EntityStatus.Inserting, removed.Id), (EntityStatus.Updated, kept.Id), (EntityStatus.Removing, removed.Id) },
                    consumer.Changes.OrderBy(x => x.Item1 == EntityStatus.Inserting ? 0 : 1).ThenBy(x => x.Item2 == kept.Id ? 0 : 1));
                // The provider hands out one repository instance per entity type.
                Assert.Same(repository, provider.GetRepository<EntityConfigOption>());
            }
            // consumer unsubscribed before disposal and was never completed. staying was completed
            // when the provider was disposed and heard every commit.
            Assert.Equal((false, true, 6), (consumer.Completed, staying.Completed, staying.Changes.Count));
        }

        [Fact]
        public void A_commit_or_an_update_that_fails_throws_tells_no_subscriber_and_keeps_nothing()
        {
            var id = Guid.NewGuid();
            var consumer = new Consumer();
            // Two separate repositories, so the second knows nothing of the row the first has
            // already written.
            using (var first = new EntityRepository<EntityConfigOption>())
            using (var second = new EntityRepository<EntityConfigOption>())
            {
                first.Add(new EntityConfigOption { Id = id, Value = "first" });
                first.Commit();
                second.Subscribe(consumer);
                second.Add(new EntityConfigOption { Id = id, Value = "second" });

                // Reusing the committed id makes the insert fail; no change is reported, and the
                // stored value stays "first".
                Assert.ThrowsAny<DbUpdateException>(() => second.Commit());
                Assert.Empty(consumer.Changes);
                Assert.Equal("first", new EntityRepository<EntityConfigOption>().Get(id).Value);
                // first still tracks the entity it added, so updating with a different object that
                // has the same id throws.
                Assert.Throws<InvalidOperationException>(() => first.Update(new EntityConfigOption { Id = id, Value = "copy" }));
            }
        }
    }
}
