/*
 * Calls the plug-in's services directly against the sample model: entity lookups, the assortment
 * tree, cafe sessions, and order creation, payment and payback. Because it derives from
 * FrontModelTest, every test starts with a freshly loaded model. Order tests open a session before
 * calling OrderService. Results are checked in ServiceFactory.Model, which holds whatever the
 * services wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblano.Resto.Proxy.Services;
using Oblano.Shared.Contracts.Data.Resto;
using Resto.CashServer.Services;
using Resto.CashServer.Services.Data.Orders;
using Xunit;

namespace Oblano.Tests.RestoProxy
{
    public class FrontServicesTests : FrontModelTest
    {
        [Fact]
        public void Payments_for_sale_are_those_allowed_on_a_waiter_and_refunds_offer_all()
        {
            var service = new FrontEntitiesService();

            // Sale offers two of the payment types, while refunds offer all three in the model.
            Assert.Equal(new[] { "Cash", "Card" }, service.GetPayments().Result.Select(x => x.Value));
            Assert.Equal(new[] { "Cash", "Card", "Bank transfer" }, service.GetPaybackPayments().Result.Select(x => x.Value));
        }

        [Fact]
        public void Sections_leave_out_the_deleted_ones_and_their_deleted_tables()
        {
            var sections = new FrontEntitiesService().GetSections().Result.ToList();

            Assert.Equal(new[] { "Hall" }, sections.Select(x => x.Name));
            // The remaining section keeps tables 1 and 2 only.
            Assert.Equal(new[] { 1, 2 }, sections[0].Tables.Select(x => x.Value));
        }

        [Fact]
        public void Catalog_tree_holds_child_groups_and_products_with_price_stop_list_and_allowance()
        {
            var service = new AssortmentService();
            var roots = service.GetCatalogStructure().Result.ToList();

            Assert.Equal(new[] { "Kitchen", "Bar" }, roots.Select(x => x.Name));
            var soups = roots[0].Groups.Single();
            var borscht = soups.Products.Single();
            // Values come from the sample model: price 250, quantity 12, allowed, and of dish
            // type.
            Assert.Equal(("Borscht", 250f, 12f, true, FrontProductEntityType.Dish), (borscht.Name, borscht.Price, borscht.Quantity, borscht.Allowed, borscht.Type));
            var pancakes = roots[0].Products.Single();
            // A product with no price or quantity in the model reports zeros.
            Assert.Equal((0f, 0f), (pancakes.Price, pancakes.Quantity));
            // the tree leaves deleted products out; a category's content reports them as not allowed
            Assert.Equal(new[] { "Mineral water" }, roots[1].Products.Select(x => x.Name));
            // Bar's content lists the live product as allowed and the deleted one as not allowed.
            Assert.Equal(new[] { true, false }, service.GetCategoryContent(Bar).Result.Select(x => x.Allowed));
            // An unknown category gives null rather than an empty list.
            Assert.Null(service.GetCategoryContent(Guid.NewGuid()).Result);
        }

        [Fact]
        public void Front_product_is_found_by_id_and_an_unknown_id_gives_null()
        {
            var service = new AssortmentService();

            Assert.Equal("Borscht", service.GetFrontProduct(Borscht).Result.Name);
            Assert.Null(service.GetFrontProduct(Guid.NewGuid()).Result);
        }

        [Fact]
        public void Session_opens_by_pin_closes_by_user_id_and_reports_its_state()
        {
            var service = new SessionsService();

            var opened = service.OpenCaffeSession(new RestoSessionOperationTask { Pincode = "1111" }).Result;
            // Asked with no device, the info still reports the open session as number 1.
            var info = service.GetCaffeSessionInfo(null).Result;
            var closed = service.CloseCaffeSession(new RestoSessionOperationTask { User = Manager, Device = Register }).Result;

            Assert.True(opened.IsSuccessfully);
            Assert.Equal((true, 1, "Anna Manager"), (info.IsOpened, info.Number, info.OpenMemberName));
            Assert.True(closed.IsSuccessfully, string.Join(";", closed.Messages));
            Assert.False(service.GetCaffeSessionInfo(Register).Result.IsOpened);
        }

        [Fact]
        public void Session_fails_for_an_unknown_user_or_device()
        {
            var service = new SessionsService();

            // "0000" matches no user's pin.
            var noUser = service.OpenCaffeSession(new RestoSessionOperationTask { Pincode = "0000" }).Result;
            // The pin is valid, so the only failure is the unknown device, whose message starts
            // with "Device with id".
            var noDevice = service.CloseCaffeSession(new RestoSessionOperationTask { Pincode = "1111", Device = Guid.NewGuid() }).Result;

            Assert.False(noUser.IsSuccessfully);
            Assert.Contains("not found", noUser.Messages.Single());
            Assert.False(noDevice.IsSuccessfully);
            Assert.StartsWith("Device with id", noDevice.Messages.Single());
        }

        [Fact]
        public void Order_is_created_on_its_table_with_a_discount_of_list_sum_less_the_order_sum_and_unknown_products_skipped()
        {
            OpenSession();
            // Borscht 2 × 250 gives a list sum of 500, so the discount is 500 - 450 = 50. The
            // unknown product is skipped, which leaves one item, and the payment equals the order
            // sum of 450.
            var stub = Order(450,
                new FrontOrderPosition { Product = Borscht, Quantity = 2 },
                new FrontOrderPosition { Product = Guid.NewGuid(), Quantity = 1 });
            stub.Table = Table2;

            var result = new OrderService().Create(stub).Result;

            Assert.True(result.IsSuccessfully, string.Join(";", result.Messages));
            var order = ServiceFactory.Model.Orders.Single();
            Assert.Equal(result.ForeignOrder, order.Id);
            Assert.Equal(Table2, order.Tables.Single().Id);
            Assert.Single(order.Items);
            Assert.Equal(50M, order.Discounts.Single().Sum);
            Assert.Equal(450M, order.Payments.Single().Sum);
        }

        [Fact]
        public void Order_fails_without_a_matched_product_or_a_section()
        {
            OpenSession();
            var service = new OrderService();

            // With its only product unknown, no item matches and the order fails. The result still
            // carries an order id, but nothing is kept in the model.
            var noProduct = service.Create(Order(10, new FrontOrderPosition { Product = Guid.NewGuid(), Quantity = 1 })).Result;
            var noSectionOrder = Order(10, new FrontOrderPosition { Product = Borscht, Quantity = 1 });
            // The section is cleared, and creation fails without it.
            noSectionOrder.Section = null;
            var noSection = service.Create(noSectionOrder).Result;

            Assert.False(noProduct.IsSuccessfully);
            Assert.NotNull(noProduct.ForeignOrder);
            Assert.Empty(ServiceFactory.Model.Orders);
            Assert.False(noSection.IsSuccessfully);
        }

        [Fact]
        public void Order_pay_closes_it_once_and_refuses_unknown_or_wrong_status_orders()
        {
            OpenSession();
            var service = new OrderService();
            var created = service.Create(Order(250, new FrontOrderPosition { Product = Borscht, Quantity = 1 })).Result;

            // An unknown id fails. A second pay of a closed order still succeeds, with an "already
            // closed" message.
            var notFound = service.Pay(Guid.NewGuid()).Result;
            var paid = service.Pay(created.ForeignOrder.Value).Result;
            var again = service.Pay(created.ForeignOrder.Value).Result;
            var other = service.Create(Order(250, new FrontOrderPosition { Product = Borscht, Quantity = 1 })).Result;
            // The status is forced to PaymentStarted, so Pay refuses this order.
            ServiceFactory.Model.Orders.Single(x => x.Id == other.ForeignOrder).Status = OrderStatus.PaymentStarted;
            var wrongStatus = service.Pay(other.ForeignOrder.Value).Result;

            Assert.False(notFound.IsSuccessfully);
            Assert.True(paid.IsSuccessfully, string.Join(";", paid.Messages));
            Assert.True(again.IsSuccessfully);
            Assert.Contains("already closed", again.Messages.Single());
            Assert.False(wrongStatus.IsSuccessfully);
        }

        [Fact]
        public void Payback_refunds_price_times_absolute_quantity_less_absolute_discount()
        {
            OpenSession();

            // The refund is 250 × |−2| = 500 less |−10| = 490.
            var result = new OrderService().PayBack(new RemovalOrder
            {
                EvotorId = Guid.NewGuid(), Waiter = Manager, Payment = Cash, Section = Hall, RemovalType = Removal,
                Positions = new[] { new FrontOrderPosition { Product = Borscht, Quantity = -2, Discount = -10 } }
            }).Result;

            Assert.True(result.IsSuccessfully, string.Join(";", result.Messages));
            Assert.Equal(490M, ServiceFactory.Model.Stornos.Single().Sum);
        }
    }
}
