/*
 * Calls the collector's RemoteServerProxy for operations that the plug-in answers from the front
 * model. These cover waiter lookups, catalog export ticks, a single product lookup and opening and
 * closing a cafe session. The constructor loads the sample model afresh and forces the one-time
 * plug-in start before any call. Export ticks are stored on the collector side and merged into the
 * catalog data the front returns.
 */
using System;
using System.Linq;
using Oblano.Documents.Collector.Remote;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Tests.RestoProxy;
using Resto.CashServer.Services;
using Xunit;

namespace Oblano.Tests.Collector
{
    /// <summary>The collector's calls that go through the plug-in, running in the front stand-in.</summary>
    public class FrontTests : CollectorDatabaseTest
    {
        private readonly RemoteServerProxy proxy = new RemoteServerProxy();

        public FrontTests()
        {
            ServiceFactory.Load(FrontModelTest.SampleModel);
            Assert.True(FrontModelTest.Started.Value);
        }

        [Fact]
        public void Lookups_come_from_the_front()
        {
            // The call is repeated twelve times, and every round must return the same two names in
            // the same order.
            for (var i = 0; i < 12; i++)
            {
                Assert.Equal(new[] { "Anna Manager", "Boris Waiter" }, proxy.GetWaiters().Result.Select(x => x.Value));
            }
        }

        [Fact]
        public void The_catalog_shows_the_export_ticks_kept_here()
        {
            // Only Soups is ticked among the groups, so Kitchen reports false. Borscht is unticked
            // while its group is ticked, which shows that a product does not take its group's
            // tick.
            proxy.SetGroupExportable(FrontModelTest.Soups, true);
            proxy.SetProductExportable(FrontModelTest.Pancakes, true);
            proxy.SetProductExportable(FrontModelTest.Borscht, false);

            var kitchen = proxy.GetCatalogStructure().Result.Single(x => x.Id == FrontModelTest.Kitchen);
            var soups = proxy.GetCategoryContent(FrontModelTest.Soups).Result;

            Assert.Equal((false, true), (kitchen.Exportable, kitchen.Groups.Single(x => x.Id == FrontModelTest.Soups).Exportable));
            Assert.True(kitchen.Products.Single(x => x.Id == FrontModelTest.Pancakes).Exportable);
            Assert.False(Assert.Single(soups).Exportable);
        }

        [Fact]
        public void A_front_product_comes_with_its_export_tick()
        {
            // The tick is set before the lookup, and the returned product must carry it together
            // with the model's name and price.
            proxy.SetProductExportable(FrontModelTest.Borscht, true);

            var product = proxy.GetFrontProduct(FrontModelTest.Borscht).Result;

            Assert.Equal(("Borscht", 250f, true), (product.Name, product.Price, product.Exportable));
        }

        [Fact]
        public void The_cafe_session_opens_and_closes_as_the_session_config_member_and_refuses_an_unknown_user()
        {
            // With no user given, open and close act as this member. The opened session therefore
            // reports the manager's name.
            proxy.SetSessionConfig(new SessionConfigurationOptions { Member = FrontModelTest.Manager }).Wait();

            var opened = proxy.TryToOpenCaffeSession().Result;
            var open = proxy.GetCaffeSessionInfo().Result;
            var closed = proxy.TryToCloseCaffeSession().Result;
            // A random user id matches no member, so the open is refused with a single "not found"
            // message.
            var refused = proxy.TryToOpenCaffeSession(new RestoSessionOperationTask { User = Guid.NewGuid() }).Result;

            Assert.True(opened.IsSuccessfully, string.Join(";", opened.Messages));
            Assert.Equal((true, "Anna Manager"), (open.IsOpened, open.OpenMemberName));
            Assert.True(closed.IsSuccessfully, string.Join(";", closed.Messages));
            Assert.False(proxy.GetCaffeSessionInfo().Result.IsOpened);
            Assert.False(refused.IsSuccessfully);
            Assert.Contains("not found", Assert.Single(refused.Messages));
        }
    }
}
