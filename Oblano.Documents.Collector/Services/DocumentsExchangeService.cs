/*
 * Runs one receipts exchange in two stages. Update pulls each store's cloud documents for the
 * given period, keeps those from exportable devices that are not stored yet, and saves them in one
 * batch. Send then reads every stored document still waiting and forwards it over the front's
 * order channel. Errors are caught per store and per document and collected as messages in the
 * shared ExchangeTaskResult, so one failing store or document does not stop the others. The result
 * counts as completed only when neither stage added a message.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Oblano.Documents.Collector.Common.Data.Contexts;
using Oblano.Documents.Collector.Data;
using Oblano.Documents.Collector.Data.Documents;
using Oblano.Documents.Collector.Data.Transactions;
using Oblano.Documents.Collector.Web;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Data.Cash;
using Oblano.Shared.Services;
using NLog;

namespace Oblano.Documents.Collector.Services
{
    /// <summary>
    /// Pulls the receipts of the enabled subscriptions' exportable devices and has the front create and pay an
    /// order for each sell and refund each payback; RemotePayServiceNotifier keeps the front's answers.
    /// </summary>
    internal class DocumentsExchangeService : IService
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        public async Task<ExchangeTaskResult> Update(DateTime from, DateTime to)
        {
            var result = new ExchangeTaskResult();
            using (var db = new ApplicationDataFactory().Create())
            {
                var subscriptions = await db.Subscriptions.Include(x => x.Stores).Include(x => x.Devices).Where(x => x.Enabled && !x.Removed).ToListAsync();
                foreach (var subscription in subscriptions)
                {
                    var api = ServiceContext.Services.Get<ForeignApiService>().CreateEvotorProxy(subscription.Token);
                    // Removed and non-exportable devices are dropped here, so a store is queried
                    // only if at least one exportable device belongs to it, and only documents
                    // from such devices are kept.
                    var devices = subscription.Devices.Where(x => x.Exportable && !x.Removed).ToList();
                    foreach (var store in subscription.Stores.Where(x => !x.Removed && devices.Any(d => d.StoreId == x.Id)))
                    {
                        try
                        {
                            var documents = await api.GetDocuments(store.Id, ToUnixTime(from), ToUnixTime(to));
                            // Documents are matched by cloud id against those already stored, so
                            // overlapping periods from repeated runs do not store a receipt twice.
                            foreach (var document in documents.Where(x => devices.Any(d => d.Id == x.DeviceId)))
                                if (!await db.Documents.AnyAsync(x => x.Id == document.Id))
                                    db.Documents.Add(ToDocument(document, store.Id));
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Cannot pull receipts of store {0}", store.Id);
                            result.Messages.Add($"Store {store.Name}: {e.Message}");
                        }
                    }
                }
                // One save covers all stores; if it throws, nothing pulled in this run is stored
                // and Send is not reached.
                await db.SaveChangesAsync();
            }

            // Send also picks up documents stored by earlier runs that are still waiting, not only
            // the ones just pulled.
            await Send(result);
            result.IsCompleted = result.Messages.Count == 0;
            return result;
        }

        /// <summary>
        /// Sends each kept sell not yet done (create, or pay once created) and each new payback to the front.
        /// </summary>
        private static async Task Send(ExchangeTaskResult result)
        {
            List<Document> documents;
            using (var db = new ApplicationDataFactory().Create())
            {
                // && binds tighter than ||, so this loads every New document of either kind plus
                // the Created ones that are sells; a Created payback is not loaded again.
                documents = await db.Documents.Include(x => x.Content).Include(x => x.Device.Configuration)
                    .Where(x => x.Status == OrderStatus.New || x.Status == OrderStatus.Created && x is Sell).ToListAsync();
            }

            var files = new FileService();
            foreach (var document in documents)
            {
                try
                {
                    // The channel is fetched for each document, so a channel that failed on the
                    // previous document is made anew here.
                    var orders = ServiceContext.Remote.Orders;
                    // The status picks the step: a Created sell is paid with the order id the
                    // front gave it, a New sell is sent for creation, and anything else (a New
                    // payback) is sent as a refund built from the device's removal settings.
                    if (document is Sell && document.Status == OrderStatus.Created)
                        await Sent(orders.PayAsync(document.ForeignOrderIdenty.Value, document.Id));
                    else if (document is Sell)
                        await Sent(orders.CreateAsync(files.CreateSell(document)));
                    else
                        await Sent(orders.PayBackAsync(ToRemoval(files.CreateSell(document), document.Device.Configuration)));
                }
                catch (Exception e)
                {
                    Log.Error(e, "Cannot send document {0}", document.Id);
                    result.Messages.Add($"Document {document.Number}: {e.Message}");
                }
            }
        }

        /// <summary>
        /// A one-way call's task; Mono's proxies give none.
        /// </summary>
        private static Task Sent(Task call) => call ?? Task.CompletedTask;

        private static RemovalOrder ToRemoval(FrontOrder order, DeviceConfigurationEntity config)
        {
            return new RemovalOrder
            {
                EvotorId = order.EvotorId, Created = order.Created, Sum = order.Sum, Positions = order.Positions, Device = order.Device,
                Payment = order.Payment, GuestName = order.GuestName, Waiter = order.Waiter, Discount = order.Discount, Table = order.Table,
                Section = order.Section, RemovalType = config.RemovalType, RemovalPayment = config.RemovalPaymentType
            };
        }

        private static Document ToDocument(EvotorDocument document, Guid store)
        {
            // Only the type string PAYBACK, in any letter case, makes a refund; every other type,
            // null included, becomes a sell.
            Document result = string.Equals(document.Type, "PAYBACK", StringComparison.OrdinalIgnoreCase) ? (Document)new Payback() : new Sell();
            result.Id = document.Id;
            result.Number = document.Number;
            result.Opened = document.CloseDate;
            result.Result = document.ResultSum;
            result.StoreId = store;
            result.DeviceId = document.DeviceId;
            foreach (var position in document.Positions)
                result.Content.Add(new RegisterPosition
                {
                    Id = Guid.NewGuid(), PositionId = position.ProductId, Name = position.Name, Quantity = position.Quantity,
                    Price = position.Price, Sum = position.Sum, Result = position.ResultSum
                });
            // Payment type strings are parsed ignoring case, and one that matches no PaymentType
            // name becomes OTHER.
            foreach (var payment in document.Payments)
                result.Content.Add(new PaymentTransaction
                {
                    Id = Guid.NewGuid(), Sum = payment.Sum,
                    PaymentType = Enum.TryParse(payment.Type, true, out PaymentType type) ? type : PaymentType.OTHER
                });
            return result;
        }

        /// <summary>
        /// The DateTime's Kind decides the offset: Utc is taken as it is, while Local and
        /// Unspecified are read as local time. For example, 1970-01-01 00:01:00 UTC gives 60.
        /// </summary>
        private static long ToUnixTime(DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();
    }
}
