namespace Oblano.Resto.Proxy.Services
{
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;

    using Shared.Contracts.Data.Resto;
    using Shared.Contracts.Notifiers;
    using Shared.Contracts.Resto;

    /// <summary>
    /// Сервис обработки заказов iiko
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = false)]
    internal class OrderProcessingService : IFrontOrderProcessingService
    {
        /// <summary>
        /// Создание нового заказа
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="withBill">Необходимость печати чека сразу после создания</param>
        public async Task CreateAsync(FrontOrder order, bool withBill = false)
        {
            // Results are not returned from these methods. They are pushed through the client's
            // callback channel, so the contract must be duplex.
            var notifier = OperationContext.Current.GetCallbackChannel<IFrontOrderNotifier>();

            if (notifier != null)
            {
                // withBill is handed on to the order service. A null result becomes a failure result.
                var result = (await new OrderService().Create(order, withBill))
                             ?? new FrontOrderProcessTaskResult
                                    {
                                        IsSuccessfully = false,

                                        ForeignOrder = null,

                                        Id = order.EvotorId
                                    };

                // The Evotor id is always written onto the result so the client can match the
                // reply to its own order.
                result.Id = order.EvotorId;

                await notifier.OnOrderCreateExecute(result);
            }
        }

        /// <summary>
        /// Оплата заказа
        /// </summary>
        /// <param name="iikoOrderId">Идентификатор заказа iiko</param>
        /// <param name="internalOrderId">Внутренний идентификатор иплатформы</param>
        public async Task PayAsync(Guid iikoOrderId, Guid internalOrderId)
        {
            var notifier = OperationContext.Current.GetCallbackChannel<IFrontOrderNotifier>();

            if (notifier != null)
            {
                // A null result still carries the iiko order id, so the failure can be traced
                // back.
                var result = (await new OrderService().Pay(iikoOrderId))
                             ?? new FrontOrderProcessTaskResult { IsSuccessfully = false, ForeignOrder = iikoOrderId };

                // The reply is keyed by the caller's internal id, overwriting any Id set by
                // OrderService.
                result.Id = internalOrderId;

                await notifier.OnOrderPayExecute(result);
            }
        }

        /// <summary>
        /// Возврат за заказ
        /// </summary>
        /// <param name="order">Заказ</param>
        public async Task PayBackAsync(RemovalOrder order)
        {
            var notifier = OperationContext.Current.GetCallbackChannel<IFrontOrderNotifier>();

            if (notifier != null)
            {
                // Unlike create and pay, the Id is not overwritten here. A non-null result keeps
                // whatever Id OrderService set.
                var result = (await new OrderService().PayBack(order))
                             ?? new FrontOrderProcessTaskResult { IsSuccessfully = false, Id = order.EvotorId };

                await notifier.OnOrderPayBackExecute(result);
            }
        }
    }
}
