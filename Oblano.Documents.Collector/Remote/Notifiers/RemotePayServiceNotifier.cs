/*
 * Applies the results of remote order operations to locally stored documents. Each of the three
 * handlers opens its own data context and looks up the document whose Id matches the result. It
 * counts the attempt in RetryCount and records the new status on success. On failure the status is
 * left as it is until the attempt count reaches the configured maximum, and then the document is
 * marked NotCreated. Errors inside the try are logged rather than rethrown, and the finally block
 * saves whatever was changed before the error.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Oblano.Documents.Collector.Common.Data.Contexts;
using Oblano.Shared.Contracts.Notifiers;
using NLog;
using System.Text;
using System.Threading.Tasks;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Data.Cash;
using Config = Oblano.Documents.Collector.Properties.Application;

namespace Oblano.Documents.Collector.Remote.Notifiers
{
    internal class RemotePayServiceNotifier : IFrontOrderNotifier
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Settings come from the application's default settings instance; ExchangeMaxRetryCount is
        /// the attempt limit used by all three handlers.
        /// </summary>
        private readonly Config _config = Config.Default;

        /// <summary>
        /// Handles the result of creating an order remotely. A null result is only logged, and the
        /// database is not touched.
        /// </summary>
        public async Task OnOrderCreateExecute(FrontOrderProcessTaskResult result)
        {
            if (result == null)
            {
                _logger.Warn("Received empty response for order create");
                return;
            }

            // A context is created per call and disposed at the end, so no tracked entity outlives
            // the handler.
            using (var db = new ApplicationDataFactory().Create())
            {
                try
                {
                    var order = await db.Documents
                                        .FirstOrDefaultAsync(x => x.Id == result.Id);

                    if (order != null)
                    {
                        // The counter grows on every result, successful or not, so it counts
                        // attempts rather than failures.
                        order.RetryCount++;

                        // Success also needs a foreign order id; a successful result without one
                        // takes the failure branch.
                        if (result.IsSuccessfully && result.ForeignOrder.HasValue)
                        {
                            order.ForeignOrderIdenty = result.ForeignOrder;
                            order.Status = OrderStatus.Created;

                            _logger.Info("Order {0} create complete, status {1}", order.Id, result.IsSuccessfully);
                        }
                        else
                        {
                            // With a limit of 3, the first two failures leave the status
                            // unchanged, and the third raises RetryCount to 3 and marks the
                            // document NotCreated; later failures keep setting NotCreated.
                            if (order.RetryCount >= _config.ExchangeMaxRetryCount)
                            {
                                order.Status = OrderStatus.NotCreated;
                            }

                            // If Messages is null, building this text throws; the catch logs it
                            // and the finally still saves the incremented RetryCount and any
                            // status set just above.
                            _logger.Info($"Order {order.Number} has been processed create with state is: {result.IsSuccessfully} " +
                                         $"and messages: {result.Messages.Aggregate(new StringBuilder("Order not processed: "), (builder, s) => builder.AppendLine(s), sb => sb.ToString())}");
                        }
                    }
                    else
                    {
                        _logger.Warn("Cannot process create rsponse because order with id {0} not found", result.Id);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Error while processing create respone message");
                }
                finally
                {
                    // Runs after success, after a caught error and after the not-found path, where
                    // nothing was changed; an exception from the save itself is not caught here.
                    await db.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Handles a payback result. Unlike the other handlers, success needs no foreign order id
        /// and leaves ForeignOrderIdenty untouched, while a failure at the limit is still marked
        /// NotCreated.
        /// </summary>
        public async Task OnOrderPayBackExecute(FrontOrderProcessTaskResult result)
        {
            if (result == null)
            {
                _logger.Warn("Received empty response for order payback");
                return;
            }

            _logger.Info("Received payback result for order {0}, status {1}", result, result.IsSuccessfully);

            using (var db = new ApplicationDataFactory().Create())
            {
                // The lookup sits outside the try, so a database error here propagates to the
                // caller and the finally save is never reached.
                var order = await db.Documents
                                    .FirstOrDefaultAsync(x => x.Id == result.Id);

                try
                {
                    if (order == null)
                    {
                        _logger.Warn("Cannot process payback rsponse because order with id {0} not found", result.Id);
                        // Returning from inside the try still runs the finally save.
                        return;
                    }

                    _logger.Info($"Order {order.Number} has been processed pay with state is:" +
                         $"{result.IsSuccessfully}" +
                         $"and messages: {result.Messages.Aggregate(new StringBuilder("Order not processed:"), (builder, s) => builder.AppendLine(s))} ");

                    order.RetryCount++;
                    if (result.IsSuccessfully)
                    {
                        order.Status = OrderStatus.Paid;

                        _logger.Info("Order {0} payback complete, status {1}", order.Id, result.IsSuccessfully);
                    }
                    else
                    {
                        if (order.RetryCount >= _config.ExchangeMaxRetryCount)
                        {
                            order.Status = OrderStatus.NotCreated;
                        }

                        _logger.Info($"Order payback {order.Number} has been processed create with state is: {result.IsSuccessfully} " +
                                     $"and messages: {result.Messages.Aggregate(new StringBuilder("Order not processed: "), (builder, s) => builder.AppendLine(s), sb => sb.ToString())}");
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Error while processing payback respone message");
                }
                finally
                {
                    await db.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Handles a pay result: like the create handler it requires a foreign order id on success,
        /// but the document becomes Paid instead of Created.
        /// </summary>
        public async Task OnOrderPayExecute(FrontOrderProcessTaskResult result)
        {
            if (result == null)
            {
                _logger.Warn("Received empty response for order create");
                return;
            }

            _logger.Info("Received pay result for order {0}, status {1}", result, result.IsSuccessfully);

            using (var db = new ApplicationDataFactory().Create())
            {
                try
                {
                    var order = await db.Documents
                                        .FirstOrDefaultAsync(x => x.Id == result.Id);

                    if (order == null)
                    {
                        _logger.Warn("Cannot process pay rsponse because order with id {0} not found", result.Id);
                        return;
                    }

                    _logger.Info($"Order {order.Number} has been processed pay with state is:" +
                                 $"{result.IsSuccessfully}" +
                                 $"and messages: {result.Messages.Aggregate(new StringBuilder("Order not processed:"), (builder, s) => builder.AppendLine(s))} ");

                    order.RetryCount++;
                    if (result.IsSuccessfully && result.ForeignOrder.HasValue)
                    {
                        order.ForeignOrderIdenty = result.ForeignOrder;
                        order.Status = OrderStatus.Paid;
                        _logger.Info("Order {0} pay complete, status {1}", order.Id, result.IsSuccessfully);
                    }
                    else
                    {
                        if (order.RetryCount >= _config.ExchangeMaxRetryCount)
                        {
                            order.Status = OrderStatus.NotCreated;
                        }

                        _logger.Info($"Order {order.Number} has been processed create with state is: {result.IsSuccessfully} " +
                                     $"and messages: {result.Messages.Aggregate(new StringBuilder("Order not processed: "), (builder, s) => builder.AppendLine(s), sb => sb.ToString())}");
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Error while processing pay respone message");
                }
                finally
                {
                    await db.SaveChangesAsync();
                }
            }
        }
    }
}
