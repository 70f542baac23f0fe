/*
 * Exports every sell document as JSON, one file per calendar day, and can send such files back to
 * the front as new orders. Export loads sells with their related store, device, content and log
 * data, groups them by the date part of their opening time, and turns each into a FrontOrder.
 * CreateSell builds that order in two steps. CreateOrder first fills in the document's own values,
 * with positions taken from the register transactions. CreateSell then adds settings from the
 * device configuration, choosing cash or cashless payment from the payment transactions.
 */
namespace Oblano.Documents.Collector.Services {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.IO;
    using System.Linq;

    using Oblano.Documents.Collector.Properties;
    using Oblano.Shared.Contracts.Data.Resto;
    using Oblano.Shared.Services;

    using Newtonsoft.Json;

    public class FileService {
        public void Export(string baseDir) {
            // The context stays open until the loop over the sells ends, because the query is only
            // run while it is being enumerated.
            using (var context = new Common.Data.Contexts.ApplicationDataFactory().Create()) {
                var ordersBy = new Dictionary<DateTime, IList<FrontOrder>>();

                // The Include calls load the device configuration and content in the same query,
                // and CreateSell needs both; OfType then keeps only Sell documents.
                var sells = context.Documents
                    .Include(x => x.Store)
                    .Include(x => x.Device)
                    .Include(x => x.Content)
                    .Include(x => x.Log)
                    .Include(x => x.Device.Configuration)
                    .Include(x => x.Device.Log)
                .OfType<Data.Documents.Sell>();

                foreach (var order in sells) {
                    // Only the day counts, so orders opened at 09:05 and at 14:30 on the same day
                    // go into one group.
                    var key = order.Opened.Date;
                    if (!ordersBy.ContainsKey(key)) {
                        ordersBy.Add(key, new List<FrontOrder>());
                    }

                    ordersBy[key].Add(CreateSell(order));
                }

                // Each distinct day gives one file, for example 2 days of sells give 2 files.
                foreach (var key in ordersBy.Keys) {
                    Write(ordersBy[key], Path.Combine(baseDir, key.ToString("yyyy-MM-dd") + ".json"));
                }
            }
        }

        /// <summary>
        /// Reads back the files that Export writes to the folder and has the front create each order.
        /// </summary>
        internal void Import(string path) {
            var orders = ServiceContext.Remote.Orders;
            foreach (var file in Directory.GetFiles(path, "*.json")) {
                foreach (var order in JsonConvert.DeserializeObject<List<FrontOrder>>(File.ReadAllText(file))) {
                    orders.CreateAsync(order);
                }
            }
        }

        private void Write(IEnumerable<FrontOrder> orders, string path) {
            var content = JsonConvert.SerializeObject(orders);
            // WriteAllText replaces a file that already exists, so exporting the same day again
            // overwrites the earlier result.
            File.WriteAllText(path, content);
        }

        internal FrontOrder CreateSell(Data.Documents.Document order) {
            var front = CreateOrder(order);

            // Every value below comes from the device's configuration, not from the document, so
            // all sells from one device get the same waiter, table, section and discount type.
            front.Device = order.Device.Configuration.Device.Value;
            // If the order has any card payment, the cashless payment type is used; otherwise the
            // cash type is used.
            front.Payment = this.IsOrderCashLess(order)
                ? order.Device.Configuration.CashLessPaymentType.Value
                : order.Device.Configuration.CashPaymentType.Value;
            front.GuestName = order.Device.Configuration.GuestName;
            front.Waiter = order.Device.Configuration.Member.Value;
            front.Discount = order.Device.Configuration.DiscountType;
            front.Table = order.Device.Configuration.DefaultCloseTable;
            front.Section = order.Device.Configuration.SelectedSection;

            return front;
        }

        internal bool IsOrderCashLess(Data.Documents.Document order) {
            // An order paid partly by card and partly in cash still counts as cashless.
            return order.Content.OfType<Data.Transactions.PaymentTransaction>().Any(x => x.PaymentType == Data.PaymentType.CARD);
        }

        internal IEnumerable<FrontOrderPosition> GetPositions(Data.Documents.Document order) {
            // Builds one position for each register transaction, and ToList runs this straight
            // away. A position without a PositionId therefore throws ArgumentNullException while
            // the order is being built.
            return order.Content.OfType<Data.Transactions.RegisterPosition>().Select(x => new FrontOrderPosition {
                Product = x.PositionId ?? throw new ArgumentNullException("Product"),
                Quantity = x.Quantity,
                Discount = x.Sum - x.Result
            }).ToList();
        }

        /// <summary>
        /// The document Id becomes EvotorId, and the order total comes from Result.
        /// </summary>
        private FrontOrder CreateOrder(Data.Documents.Document order) {
            return new FrontOrder {
                EvotorId = order.Id,
                Created = order.Opened,

                Sum = order.Result,
                Positions = GetPositions(order)
            };
        }

        private readonly Properties.Application _config = Properties.Application.Default;
    }
}
