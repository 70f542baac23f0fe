/*
 * Checks FileService.CreateSell, which turns a collector Sell and its transactions into a
 * FrontOrder. The waiter and payment type come from the device's configuration. One payment by
 * card makes the whole order cashless. A position's discount is its sum less its result. A
 * position with no product makes CreateSell throw instead of producing an order.
 */
using System;
using System.Linq;
using Oblano.Documents.Collector.Data;
using Oblano.Documents.Collector.Data.Documents;
using Oblano.Documents.Collector.Data.Transactions;
using Oblano.Documents.Collector.Services;
using Xunit;

namespace Oblano.Tests.Collector
{
    public class OrderMappingTests
    {
        /// <summary>
        /// Only the device, member and the two payment types are set, since these are all
        /// CreateSell reads in these tests.
        /// </summary>
        private static readonly DeviceConfigurationEntity Config = new DeviceConfigurationEntity
        {
            Device = Guid.NewGuid(), Member = Guid.NewGuid(), CashPaymentType = Guid.NewGuid(), CashLessPaymentType = Guid.NewGuid()
        };

        private static Sell Sell(params Transaction[] content)
        {
            // Every sell has a result of 450, and this value becomes the order's Sum.
            var sell = new Sell { Id = Guid.NewGuid(), Result = 450, Device = new Device { Configuration = Config } };
            content.ToList().ForEach(sell.Content.Add);
            return sell;
        }

        [Fact]
        public void A_sell_with_any_card_payment_is_cashless_and_a_position_discount_is_its_sum_less_its_result()
        {
            var product = Guid.NewGuid();
            // Cash 50 plus card 400 makes 450. The position has sum 500 and result 450, so its
            // discount is 500 - 450 = 50 over a quantity of 2.
            var mixed = Sell(new PaymentTransaction { PaymentType = PaymentType.CASH, Sum = 50 }, new PaymentTransaction { PaymentType = PaymentType.CARD, Sum = 400 },
                new RegisterPosition { PositionId = product, Quantity = 2, Sum = 500, Result = 450 });

            var order = new FileService().CreateSell(mixed);
            // A cash-only sell with no positions still maps, and it takes the cash payment type.
            var cash = new FileService().CreateSell(Sell(new PaymentTransaction { PaymentType = PaymentType.CASH, Sum = 450 }));

            Assert.Equal((Config.CashLessPaymentType.Value, 450f, Config.Member.Value), (order.Payment, order.Sum, order.Waiter));
            Assert.Equal((product, 2f, 50f), (order.Positions.Single().Product, order.Positions.Single().Quantity, order.Positions.Single().Discount));
            Assert.Equal(Config.CashPaymentType.Value, cash.Payment);
        }

        [Fact]
        public void A_position_without_product_stops_the_order()
        {
            // The PositionId is left null, so mapping throws ArgumentNullException and no order is
            // returned.
            Assert.Throws<ArgumentNullException>(() => new FileService().CreateSell(Sell(new RegisterPosition { Quantity = 1, Sum = 10, Result = 10 })));
        }
    }
}
