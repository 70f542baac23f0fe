/*
 * Drives the collector end to end through RemoteServerProxy, with the cloud fixture supplying
 * stores, devices and receipts and the front model taking the orders. Each test writes its own
 * token, store and device to the cloud and subscribes them. It then runs an export, an import or a
 * batch step and checks the collector database or ServiceFactory.Model. Imports finish in the
 * background, so tests poll the database with Until instead of asserting straight after the call.
 * The constructor reloads the sample model, forces the one-time plug-in start and opens a cafe
 * session before any test body runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblano.Documents.Collector;
using Oblano.Documents.Collector.Common.Data.Contexts;
using Oblano.Documents.Collector.Remote;
using Oblano.Documents.Collector.Services;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Contracts.Data.Service;
using Oblano.Shared.Data.Cash;
using Oblano.Tests.RestoProxy;
using Resto.CashServer.Services;
using Xunit;

namespace Oblano.Tests.Collector
{
    /// <summary>Catalog export and receipts, with the cloud and the front stand-ins running.</summary>
    public class ExchangeTests : CollectorDatabaseTest, IClassFixture<CloudFixture>
    {
        /// <summary>
        /// Default close time of every receipt. Import asks for the window one hour either side of
        /// it, so a receipt built without its own close time always falls inside.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);
        private readonly CloudFixture cloud;
        private readonly RemoteServerProxy proxy = new RemoteServerProxy();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own token, store and
        /// device. Because of this, tests sharing the class fixture never read each other's cloud
        /// data.
        /// </summary>
        private readonly Guid token = Guid.NewGuid(), store = Guid.NewGuid(), device = Guid.NewGuid();

        public ExchangeTests(CloudFixture cloud)
        {
            this.cloud = cloud;
            ServiceFactory.Load(FrontModelTest.SampleModel);
            Assert.True(FrontModelTest.Started.Value);
            FrontModelTest.OpenSession();
        }

        private void Subscribe(params JObject[] documents)
        {
            // The cloud is written first because AddSubscription reads the token's stores and
            // devices from it. The cloud holds one store with the given documents and one device
            // placed in that store.
            cloud.Write(token, new[] { (store, new JArray(documents)) }, (device, store));
            proxy.AddSubscription(token).Wait();
            proxy.SetDeviceExportable(device, true).Wait();
            // Maps the device onto the front model's fixed ids. Cash serves as both the cash and
            // the cashless payment type, so a receipt of either kind can be paid in the front.
            proxy.SetDeviceConfig(device, new ServiceDeviceConfig
            {
                Device = FrontModelTest.Register, Member = FrontModelTest.Manager, CashPaymentType = FrontModelTest.Cash, CashLessPaymentType = FrontModelTest.Cash, DiscountType = FrontModelTest.Discount,
                RemovalType = FrontModelTest.Removal, RemovalPaymentType = FrontModelTest.Cash, SelectedSection = FrontModelTest.Hall
            }).Wait();
        }

        /// <summary>
        /// Builds one 250 position with one 250 cash payment, so the position, receipt and payment
        /// totals all agree. A fresh uuid is made on each call, and Kept later looks the document
        /// up by it.
        /// </summary>
        private JObject Receipt(string type, Guid product, DateTime? closed = null) => new JObject
        {
            ["uuid"] = Guid.NewGuid(), ["type"] = type, ["number"] = "1", ["device_id"] = device, ["close_date"] = closed ?? Day, ["result_sum"] = 250,
            ["positions"] = new JArray(new JObject { ["product_id"] = product, ["name"] = "Borscht", ["quantity"] = 1, ["price"] = 250, ["sum"] = 250, ["result_sum"] = 250 }),
            ["payments"] = new JArray(new JObject { ["type"] = "CASH", ["sum"] = 250 })
        };

        private ExchangeTaskResult Import() => proxy.ImportDocuments(Day.AddHours(-1), Day.AddHours(1)).Result;

        /// <summary>
        /// Returns (New, -1) until the import has stored the document. A RetryCount of -1 never
        /// equals a try count, so conditions that wait on a count stay false until the row exists.
        /// </summary>
        private static (OrderStatus, int) Kept(JObject receipt)
        {
            using (var db = new ApplicationDataFactory().Create())
            {
                var document = db.Documents.Find((Guid)receipt["uuid"]);
                return document == null ? (OrderStatus.New, -1) : (document.Status, document.RetryCount);
            }
        }

        /// <summary>
        /// Polls every 100 ms for up to 20 seconds, then checks once more. A condition that turns
        /// true at the last moment still passes, and a timeout fails as an assertion rather than
        /// hanging.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void Products_are_exported_to_a_store_and_removed_from_it()
        {
            // No documents here, so the store holds nothing to import.
            Subscribe();
            var task = new ExportCatalogTask { Stores = new[] { store }, Items = new List<Guid> { FrontModelTest.Borscht } };
            var cloudStore = ServiceContext.Services.Get<ForeignApiService>().CreateEvotorProxy(token);

            // One result is expected for the single store and product in the task.
            var exported = Assert.Single(proxy.Export(task).Result);
            // Read between the export and the removal, so it captures what the store held while
            // the product was exported.
            var held = cloudStore.GetProducts(store).Result;
            var removed = Assert.Single(proxy.Remove(task).Result);

            Assert.True(exported.IsCompleted && removed.IsCompleted);
            Assert.Equal(("Borscht", 250f), (Assert.Single(held).Name, held[0].Price));
            Assert.Empty(cloudStore.GetProducts(store).Result);
        }

        [Fact]
        public void Receipts_go_to_the_front_until_the_sell_is_paid_and_the_payback_refunded()
        {
            var sell = Receipt("SELL", FrontModelTest.Borscht);
            var payback = Receipt("PAYBACK", FrontModelTest.Borscht);
            Subscribe(sell, payback);

            // The first pass leaves the sell Created, meaning the order exists in the front but is
            // not paid. The payback, by contrast, goes straight to Paid.
            Assert.True(Import().IsCompleted);
            Until(() => Kept(sell).Item1 == OrderStatus.Created && Kept(payback).Item1 == OrderStatus.Paid);
            // A second import pass is what moves the already created sell on to Paid.
            Import();
            Until(() => Kept(sell).Item1 == OrderStatus.Paid);

            // The payback shows up in the front as a single storno.
            Assert.Single(ServiceFactory.Model.Stornos);
        }

        [Fact]
        public void A_sell_the_front_refuses_is_tried_again_until_it_is_not_created()
        {
            // The random product id matches nothing in the front model, so the front refuses every
            // order made from this sell.
            var sell = Receipt("SELL", Guid.NewGuid());
            Subscribe(sell);

            // Each import raises RetryCount by one, and the loop waits for that rise before the
            // next pass. After three tries the document stays NotCreated with a count of three.
            for (var tries = 1; tries <= 3; tries++)
            {
                Import();
                Until(() => Kept(sell).Item2 == tries);
            }

            Assert.Equal((OrderStatus.NotCreated, 3), Kept(sell));
        }

        [Fact]
        public void Exported_batches_are_imported_back_into_the_front()
        {
            // The close time lies outside the Day window, so only the explicit one-day import
            // below picks this receipt up.
            var sell = Receipt("SELL", FrontModelTest.Borscht, new DateTime(2001, 1, 2, 12, 0, 0, DateTimeKind.Utc));
            Subscribe(sell);
            proxy.ImportDocuments(new DateTime(2001, 1, 2), new DateTime(2001, 1, 3)).Wait();
            Until(() => Kept(sell).Item1 == OrderStatus.Created);
            // A unique temporary folder keeps files from other runs out of the batch.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

            proxy.ExportBatch(folder);
            // ExportBatch names each file after the close day of the orders it holds.
            var file = Path.Combine(folder, "2001-01-02.json");
            var order = Assert.Single(JsonConvert.DeserializeObject<List<FrontOrder>>(File.ReadAllText(file)));
            // Every other file is removed, so ImportBatch reads back only this receipt's day.
            Directory.GetFiles(folder).Where(x => x != file).ToList().ForEach(File.Delete);
            var before = ServiceFactory.Model.Orders.Count;
            proxy.ImportBatch(folder);

            Assert.Equal(((Guid)sell["uuid"], 250f, FrontModelTest.Borscht), (order.EvotorId.Value, order.Sum, order.Positions.Single().Product));
            // The re-imported order adds exactly one order to the front model.
            Until(() => ServiceFactory.Model.Orders.Count == before + 1);
        }

        [Fact]
        public void The_cafe_session_opens_by_itself_once_a_day_at_its_time()
        {
            // The model is loaded again, so the schedule checks begin from the sample's own
            // session state rather than the session the constructor opened.
            ServiceFactory.Load(FrontModelTest.SampleModel);
            var now = DateTime.Now;
            // Sets the open time to the current hour and minute and the close time to the end of
            // the day.
            proxy.SetSessionConfig(new SessionConfigurationOptions { AutoOpen = true, OpenHour = (short)now.Hour, OpenMinutes = (short)now.Minute, CloseHour = 23, CloseMinutes = 59, Member = FrontModelTest.Manager }).Wait();
            var schedule = new ScheduleService();

            // A tick one minute before the open time must leave the session closed.
            schedule.Tick(now.AddMinutes(-1)).Wait();
            var early = proxy.GetCaffeSessionInfo().Result.IsOpened;
            schedule.Tick(now).Wait();
            var opened = proxy.GetCaffeSessionInfo().Result.IsOpened;
            // After a manual close, a later tick on the same day must not reopen the session,
            // which shows it opens only once a day.
            proxy.TryToCloseCaffeSession().Wait();
            schedule.Tick(now.AddMinutes(1)).Wait();

            Assert.Equal((false, true, false), (early, opened, proxy.GetCaffeSessionInfo().Result.IsOpened));
        }
    }
}
