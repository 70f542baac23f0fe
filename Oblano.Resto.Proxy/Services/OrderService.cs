/*
 * Turns shared-contract front orders into cash server operations. It can create an order that is
 * saved already paid, pay an existing order by fast close, or return products through a storno.
 * Each public method starts from CreateResponse, whose message list collects a trace of the steps
 * taken. Failures inside each method's try block become IsSuccessfully = false plus a message
 * instead of propagating. All work runs synchronously, and the result is wrapped in an already
 * completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Oblano.Resto.Proxy.Data.Orders;
using Oblano.Resto.Proxy.Extensions;
using Oblano.Shared.Contracts.Resto;
using NLog;
using Resto.CashServer.Services;
using Resto.CashServer.Services.Data;
using Resto.CashServer.Services.Data.Discounts;
using Resto.CashServer.Services.Data.Orders;
using Resto.CashServer.Services.Extensions;
using Resto.Data;
using Resto.Framework.Common;
using FrontOrder = Oblano.Shared.Contracts.Data.Resto.FrontOrder;
using FrontOrderProcessTaskResult = Oblano.Shared.Contracts.Data.Resto.FrontOrderProcessTaskResult;
using FrontOrderPosition = Oblano.Shared.Contracts.Data.Resto.FrontOrderPosition;
using RemovalOrder = Oblano.Shared.Contracts.Data.Resto.RemovalOrder;

namespace Oblano.Resto.Proxy.Services
{
    internal class OrderService : IFrontOrderService
    {
        /// <summary>
        /// These service references are read from ServiceFactory.Instance when an OrderService is
        /// constructed, so the factory must be ready before this class is created.
        /// </summary>
        private readonly IOrderService _orderService = ServiceFactory.Instance.Orders;
        private readonly ICafeSessionService _cafeSessionService = ServiceFactory.Instance.CafeSessions;
        private readonly IServerEntitiesManager _serverEntitiesManager = ServiceFactory.Instance.ServerEntities;
        private readonly IFrontEntitiesManager _frontEntitiesManager = ServiceFactory.Instance.FrontEntities;
        private readonly IDiscountService _discountService = ServiceFactory.Instance.Discounts;
        private readonly ICashDrawersService _cashDrawers = ServiceFactory.Instance.CashDrawers;
        private readonly ICashRegisterService _cashRegisterService = ServiceFactory.Instance.CashRegister;
        private readonly ILocalDevicesService _devicesService = ServiceFactory.Instance.LocalDevices;
        private readonly IPersonalSessionsService _personalSessionsService = ServiceFactory.Instance.PersonalSessions;

        private readonly ILogger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Resolves the stub's references and validates them, then builds a new order with one
        /// guest and adds the resolvable positions. It adds a discount that brings the total to
        /// stub.Sum, attaches one payment for the resulting sum and saves the order. The foreign
        /// order id is set before saving, so it is present even when a later step fails.
        /// </summary>
        public Task<FrontOrderProcessTaskResult> Create(FrontOrder stub, bool withBill = false)
        {
            var result = CreateResponse(out var actions);
            
            // These lookups run outside the try block, so any exception they throw escapes Create
            // instead of becoming a failed result.
            var user = _serverEntitiesManager.TryGet<IUser>(stub.Waiter);
            var section = stub.Section.HasValue ? _serverEntitiesManager.TryGet<IRestaurantSection>(stub.Section.Value) : null;
            // The default table is used both when the stub has no table and when the given table
            // cannot be found.
            var table = stub.Table.HasValue ? _serverEntitiesManager.TryGet<ITable>(stub.Table.Value) ?? _orderService.GetDefaultTable() : _orderService.GetDefaultTable();
            var paymentType = _serverEntitiesManager.TryGet<IPaymentType>(stub.Payment);
            var device = _serverEntitiesManager.TryGet<ICashRegister>(stub.Device);
            var discountType = _serverEntitiesManager.TryGet<IBaseDiscountType>(stub.Discount ?? Guid.Empty);
            var orderType = _orderService.TryGetDefaultOrderType(null);
            var productSum = 0.0M;
            try
            {
                // Every cafe session must be open; otherwise the catch below turns this into a
                // failed result carrying the message.
                if (_cafeSessionService.IsAllCafeSessionsOpen == false) throw new InvalidOperationException("Caffe sessions is not opened");

                // Each null check throws with the local variable's name, which ends up in the
                // actions list through the catch block. Section is checked last but is needed for
                // every order item.
                if (user == null) throw new ArgumentNullException(nameof(user));
                if (table == null) throw new ArgumentNullException(nameof(table));
                if (paymentType == null) throw new ArgumentNullException(nameof(paymentType));
                if (discountType == null) throw new ArgumentNullException(nameof(discountType));
                if (orderType == null) throw new ArgumentNullException(nameof(orderType));
                if (section == null) throw new ArgumentNullException(nameof(section));

                actions.Add($"Selected closing user {user.Name}");
                actions.Add($"Selected closing table {table.Num}");
                actions.Add($"Selected closing payment {paymentType.Name}");
                actions.Add($"Selected closing discount {discountType.Name}");
                actions.Add($"Selected closing order type {orderType.Name}");
                actions.Add($"Selected device  {device?.Name}");

                // The using block disposes the order wrapper on exit; its LockedObjects are handed
                // to Save and DeleteOrder, so both must run inside this block.
                using (var newOrder = _orderService.GetNewOrder(user, new TablesList(table), orderType))
                {
                    var guest = _orderService.AddGuest(newOrder.Target, stub.GuestName);

                    result.ForeignOrder = newOrder.Target.Id;
                    // If the stub has no creation time, the current local time is used.
                    newOrder.Target.OpenTime = stub.Created ?? DateTime.Now;

                    foreach (var position in stub.Positions)
                    {
                        // Positions whose product cannot be resolved are skipped silently and add
                        // nothing to productSum.
                        var dish = ServiceFactory.Instance.ServerEntities.TryGet<IProduct>(position.Product);
                        if (dish != null)
                        {
                            var orderItem = _orderService.GetNewProductOrderItem(Guid.NewGuid(), dish, section, null, null, false);

                            orderItem.GuestId = guest.Id;
                            orderItem.Amount = Convert.ToDecimal(position.Quantity);

                            _orderService.AddItem(newOrder.Target, orderItem);

                            // productSum uses the product's own price, not any price from the
                            // stub: price 150 and quantity 2 add 300.
                            productSum += dish.GetPrice() * Convert.ToDecimal(position.Quantity);
                            actions.Add($"Added position {dish.Name} quantity: {orderItem.Amount}");
                        }
                    }

                    // No discount is added when no position resolved or all prices are zero.
                    if (productSum > 0)
                    {
                        // The discount is the difference between the computed sum and the
                        // requested sum: 300 computed and stub.Sum 270 give a discount of 30. It
                        // is applied only if the discount type yields a simple discount item.
                        var discountSum = productSum - Convert.ToDecimal(stub.Sum);
                        if (discountType.CreateDiscountItem(DiscountSource.Custom,
                            ServiceFactory.Instance.DataFactory.CreateAuthData(user)) is
                            ISimpleDiscountItem discountItem)
                        {
                            discountItem.SetSum(discountSum);
                            _discountService.AddOrderDiscountItem(newOrder.Target, discountItem, false);
                        }
                    }

                    var payment = _orderService.CreatePaymentItem(paymentType, newOrder.Target);
                    // The payment is set to the order's result sum after the discount, so the
                    // saved order is fully covered by this one payment.
                    payment.Sum = _orderService.GetResultSum(newOrder.Target, null, null);
                    newOrder.Target.Payments.Add(payment);

                    var order = newOrder.Target.ToBaseOrder();

                    order.Save(newOrder.LockedObjects);
                    actions.Add($"Order {order.Id} created");

                    // The empty check happens after saving, so the "created" message stays in the
                    // list even though the order is deleted and the result is marked failed.
                    if (order.Items.Any() == false)
                    {
                        _orderService.DeleteOrder(newOrder.Target, null, newOrder.LockedObjects, user, false, true);
                        result.IsSuccessfully = false;

                        return Task.FromResult(result);
                    }
                }
            }
            catch (Exception e)
            {
                result.IsSuccessfully = false;
                actions.Add($"Error: {e.Message} {e}");
                _log.Error(e, $"Critical error while creating order {e}");
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Closes an existing order using its waiter, its first payment's type, the default cash
        /// register and the waiter's first cash drawer there. Closed orders are reported as success
        /// without any changes, and unknown ids give a failed result.
        /// </summary>
        public Task<FrontOrderProcessTaskResult> Pay(Guid iikoOrderId)
        {
            var entity = _frontEntitiesManager.TryGet<IBaseOrderEntity>(iikoOrderId);

            var result = CreateResponse(out var actions);
            if (entity != null)
            {
                if (entity.Status == OrderStatus.Closed)
                {
                    result.ForeignOrder = entity.Id;
                    actions.Add($"Order {entity.Id} already closed");
                    return Task.FromResult(result);
                }

                result.ForeignOrder = entity.Id;
                using (var newOrder = entity.GetNewLockSilent())
                {
                    var order = newOrder.Target;

                    var waiter = order.Waiter;
                    var paymentType = order.Payments.FirstOrDefault()?.Type;
                    var cashRegister = _devicesService.DefaultCashRegister;
                    // The drawer is null when the waiter has no drawer on the default register; it
                    // is passed on as null.
                    var cashDrawer = _cashDrawers.GetUserCashDrawers(cashRegister, waiter)?.FirstOrDefault()?.CashDrawer;
                    
                    try
                    {
                        // No message list is passed, so opening a personal session leaves no trace
                        // in the result. A null waiter throws here and is caught below.
                        TryProcessPersonalSession(waiter);

                        if (paymentType == null)
                            throw new ArgumentNullException(nameof(paymentType), "Cannot fetch payment type from order");

                        // Only orders in the New or Bill status may be paid; any other status
                        // fails with a message.
                        if (new[] { OrderStatus.New, OrderStatus.Bill }.Any(x => x == order.Status) == false)
                            throw new IllegalStateException("Cannot pay non NEW or BILL order.");
                    
                        // Success is taken directly from FastOrderClose's return value.
                        result.IsSuccessfully = _orderService.FastOrderClose(order.CreateBuilder(), waiter, null,
                            newOrder.LockedObjects,
                            cashDrawer,
                            cashRegister, null, false);
                    }
                    catch (Exception e)
                    {
                        result.IsSuccessfully = false;
                        actions.Add($"Error: {e.Message} {e}");
                        _log.Error(e, $"Critical error while pay order {iikoOrderId} {e}");
                    }
                }
            }
            else
            {
                result.IsSuccessfully = false;
                actions.Add($"Order with id: {iikoOrderId} not found");
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Builds return products from the stub and stornos them in the cafe session of the default
        /// cash register. Here every lookup is inside the try block, and the finally block sets
        /// result.Id to the stub's EvotorId whether or not the return succeeds.
        /// </summary>
        public Task<FrontOrderProcessTaskResult> PayBack(RemovalOrder stub)
        {
            var result = CreateResponse(out var actions);
            try
            {
                var user = _serverEntitiesManager.TryGet<IUser>(stub.Waiter);
                var section = stub.Section.HasValue ? _serverEntitiesManager.TryGet<IRestaurantSection>(stub.Section.Value) : null;
                var paymentType = _serverEntitiesManager.TryGet<IPaymentType>(stub.Payment);
                var orderType = _orderService.TryGetDefaultOrderType(null);
                var cashRegister = _devicesService.DefaultCashRegister;
                var auth = ServiceFactory.Instance.DataFactory.CreateAuthData(user);
                // The first configurable payment type whose document type is a cash receipt
                // becomes the fallback removal payment.
                var receiptPayment = _serverEntitiesManager.GetAllNotDeleted<IPaymentType>().OfType<IConfigurablePaymentType>().FirstOrDefault(p => p.DocumentType == global::Resto.CashServer.Services.Data.Documents.DocumentType.CashReceipt);
                var cafeSession = _cafeSessionService[cashRegister];

                // A missing removal type id throws immediately, before any of the other null
                // checks below.
                var removalType = _serverEntitiesManager.TryGet<IRemovalType>(stub.RemovalType ?? throw new ArgumentNullException(nameof(stub.RemovalType)));
                // Signs are dropped from quantity and discount, so a position with price 100,
                // quantity -2 and discount -20 gives quantity 2 and total 100 * 2 - 20 = 180.
                var returnProducts = (from position in stub.Positions
                                      let dish = ServiceFactory.Instance.ServerEntities.TryGet<IProduct>(position.Product)
                                      let price = dish.GetPrice()
                                      let quantity = Convert.ToDecimal(Math.Abs(position.Quantity))
                                      let discount = Convert.ToDecimal(Math.Abs(position.Discount))
                                      let total = price * quantity - discount
                                      select new ReturnProduct(dish, price, quantity, 0, total)).ToList();

                // A given removal payment id that does not resolve to a configurable payment type
                // leaves this null, and it is passed on without a check.
                var removalPayment = stub.RemovalPayment.HasValue ? _serverEntitiesManager.TryGet<IConfigurablePaymentType>(stub.RemovalPayment.Value) : receiptPayment;

                if (user == null) throw new ArgumentNullException(nameof(user));
                if (section == null) throw new ArgumentNullException(nameof(section));
                if (paymentType == null) throw new ArgumentNullException(nameof(paymentType));
                if (cashRegister == null) throw new ArgumentNullException(nameof(cashRegister));
                if (orderType == null) throw new ArgumentNullException(nameof(orderType));
                // This check reports the name "cashSession" rather than the variable's name.
                if (cafeSession == null) throw new ArgumentNullException("cashSession");
                if (auth == null) throw new ArgumentNullException(nameof(auth));
                if (removalType == null) throw new ArgumentNullException(nameof(removalType));

                var processResult = _cashRegisterService.StornoProducts(cafeSession, paymentType, section, returnProducts, user,
                    auth, removalType, orderType, null, removalPayment, TaxationSystem.COMMON);
                

                // Any message from the storno is added to the trace, whether the storno succeeded
                // or failed.
                if (processResult.Message != null)
                    actions.Add(processResult.Message);

                result.IsSuccessfully = processResult.Success;
            }
            catch (Exception e)
            {
                // Only the exception message is recorded here; unlike Create and Pay, nothing is
                // logged.
                actions.Add(e.Message);
                result.IsSuccessfully = false;
            }
            finally
            {
                result.Id = stub.EvotorId;
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Opens a personal session for the user if none exists yet, using the user's main role and
        /// the local terminal. A failed open is only noted in messages and is never thrown, so
        /// callers continue either way.
        /// </summary>
        private void TryProcessPersonalSession(IUser user, ICollection<string> messages = null)
        {
            if (user == null) throw new ArgumentNullException(nameof(user), "User cannot be null");

            if (_personalSessionsService.Has(user))
                return;

            messages?.Add($"Attempt to open personal session for user {user.Name}.");
            if (!_personalSessionsService.Open(user, DateTime.Now, user.MainRole, _devicesService.LocalTerminal))
                messages?.Add($"Opening personal session for user {user.Name} failed.");
        }

        /// <summary>
        /// The out list is the same instance as the result's Messages, so adding to it fills the
        /// response directly. The default initial state of true means a result counts as successful
        /// unless a step sets it to false.
        /// </summary>
        private static FrontOrderProcessTaskResult CreateResponse(out ICollection<string> messages, bool initialState = true)
        {
            messages = new List<string>();
            return new FrontOrderProcessTaskResult
            {
                IsSuccessfully = initialState,
                Messages = messages
            };
        }
    }
}
