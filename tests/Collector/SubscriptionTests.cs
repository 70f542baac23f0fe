/*
 * Manages subscriptions through RemoteServerProxy against the cloud fixture. The constructor
 * writes one token with one store and two devices, and AddSubscription copies that layout into the
 * collector. RefreshSubscription compares against whatever the cloud holds now: vanished devices
 * are flagged Removed and new ones are added. UpdateSubscription changes only the fields it is
 * given. A token the cloud rejects leaves no subscription behind.
 */
using System;
using System.Linq;
using Oblano.Documents.Collector.Remote;
using Xunit;

namespace Oblano.Tests.Collector
{
    public class SubscriptionTests : CollectorDatabaseTest, IClassFixture<CloudFixture>
    {
        private readonly CloudFixture cloud;
        private readonly RemoteServerProxy proxy = new RemoteServerProxy();
        private readonly Guid token = Guid.NewGuid(), store = Guid.NewGuid(), till = Guid.NewGuid(), other = Guid.NewGuid();

        public SubscriptionTests(CloudFixture cloud)
        {
            this.cloud = cloud;
            // A default JArray gives the store no documents, since these tests only look at stores
            // and devices.
            cloud.Write(token, new[] { (store, default(Newtonsoft.Json.Linq.JArray)) }, (till, store), (other, store));
        }

        [Fact]
        public void Adding_a_token_keeps_its_stores_and_devices()
        {
            proxy.AddSubscription(token).Wait();

            var subscription = proxy.GetSubscriptions().Result.Single(x => x.Token == token);
            Assert.True(subscription.Active);
            Assert.Equal(new[] { till, other }.OrderBy(x => x), subscription.Stores.Single(x => x.Id == store).Devices.Select(x => x.Id).OrderBy(x => x));
            Assert.Contains(proxy.GetDevices().Result, x => x.Id == till);
        }

        [Fact]
        public void Refreshing_marks_a_vanished_device_removed_and_adds_a_new_one()
        {
            proxy.AddSubscription(token).Wait();
            var id = proxy.GetSubscriptions().Result.Single(x => x.Token == token).Id;
            var added = Guid.NewGuid();
            // The cloud is rewritten with other replaced by added before the refresh runs.
            cloud.Write(token, new[] { (store, default(Newtonsoft.Json.Linq.JArray)) }, (till, store), (added, store));

            proxy.RefreshSubscription(id).Wait();

            var devices = proxy.GetSubscriptions().Result.Single(x => x.Id == id).Stores.Single().Devices.ToDictionary(x => x.Id, x => x.Removed);
            // other is kept but flagged Removed, while till and the new device stay live.
            Assert.Equal(new[] { (till, false), (other, true), (added, false) }.OrderBy(x => x.Item1), devices.Select(x => (x.Key, x.Value)).OrderBy(x => x.Item1));
        }

        [Fact]
        public void Updating_changes_only_the_given_fields_and_the_flags_are_kept()
        {
            proxy.AddSubscription(token).Wait();
            var id = proxy.GetSubscriptions().Result.Single(x => x.Token == token).Id;

            // Only the name is passed, so the enabled state and the token must stay as they were.
            proxy.UpdateSubscription(id, name: "Renamed").Wait();
            proxy.SetDeviceExportable(till, true).Wait();
            var renamed = proxy.GetSubscriptions().Result.Single(x => x.Id == id);
            proxy.UpdateSubscription(id, enabled: false).Wait();
            var disabled = proxy.GetSubscriptions().Result.Single(x => x.Id == id);

            Assert.Equal(("Renamed", true, token), (renamed.Name, renamed.Active, renamed.Token));
            Assert.Equal(("Renamed", false, token), (disabled.Name, disabled.Active, disabled.Token));
            // The exportable tick set on till shows as its Active flag. Disabling the subscription
            // leaves it set.
            Assert.True(disabled.Stores.Single().Devices.Single(x => x.Id == till).Active);
        }

        [Fact]
        public void An_unknown_token_is_refused_and_nothing_is_kept()
        {
            var unknown = Guid.NewGuid();

            // Wait wraps the failure in an AggregateException, and its inner message carries the
            // cloud's 401 status.
            var refused = Assert.ThrowsAny<AggregateException>(() => proxy.AddSubscription(unknown).Wait());

            Assert.Contains("401", refused.InnerException.Message);
            Assert.DoesNotContain(proxy.GetSubscriptions().Result, x => x.Token == unknown);
        }
    }
}
