// Stand-in of the POS front's devices, sessions, orders and storno operations (the host program of the plug-in,
// not rebuilt here): the plain work of each call that the plug-in makes, on the in-memory model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Resto.CashServer.Services.Data;
using Resto.CashServer.Services.Data.Discounts;
using Resto.CashServer.Services.Data.LockInfo;
using Resto.CashServer.Services.Data.OperationalCash;
using Resto.CashServer.Services.Data.Orders;
using Resto.CashServer.Services.Payments;
using Resto.Data;

namespace Resto.CashServer.Services
{
    public partial class ServiceFactory
    {
        private readonly HashSet<ICashRegister> _managed = new HashSet<ICashRegister>();

        // Devices

        public IEnumerable<ICashRegister> CashRegisters => Model.CashRegisters.Where(x => !x.Deleted);

        public ICashRegister DefaultCashRegister => Model.CashRegisters.FirstOrDefault(x => x.Default && !x.Deleted);

        public ITerminal LocalTerminal { get; } = new Terminal { Name = Environment.MachineName };

        /// <summary>
        /// Succeeds for any non-null device without touching hardware, whereas the front opens the
        /// session on the register itself.
        /// </summary>
        public AgentPostResult OpenSession(ICashRegister device) => new AgentPostResult(device != null);

        /// <summary>
        /// Only appends the report to Model.Printed and always reports success, whereas the front
        /// sends the X report to the register to be printed.
        /// </summary>
        public AgentPostResult PrintXReport(ICashRegister device, XElement report, IUser user)
        {
            Model.Printed.Add(report);
            return new AgentPostResult(true);
        }

        // Personal sessions

        public bool Has(IUser user) => Model.PersonalSessions.Contains(user.Id);

        /// <summary>
        /// Ignores time, role and terminal and always returns true; the stub only remembers the
        /// user's id, which Has then finds.
        /// </summary>
        public bool Open(IUser user, DateTime time, string role, ITerminal terminal)
        {
            Model.PersonalSessions.Add(user.Id);
            return true;
        }

        // Cafe sessions

        public ICafeSession this[ICashRegister device] => device == null ? null : Model.Sessions.LastOrDefault(x => x.CashRegister.Id == device.Id);

        public IEnumerable<ICafeSession> ActiveCafeSessions => Model.Sessions.Where(x => !x.IsClosed).ToList();

        public bool IsAllCafeSessionsOpen => CashRegisters.All(IsCafeSessionOpen);

        public bool IsCafeSessionOpen(ICashRegister device) => this[device]?.IsClosed == false;

        public bool IsOperationalDayExplicit() => Model.ExplicitOperationalDay;

        public void OpenOperationalDay(IUser user) => Model.OperationalDayOpened = DateTime.Now;

        public IDisposable TryManageCafeSession(ICashRegister device, bool checkOpening)
        {
            lock (_managed)
                return _managed.Add(device) ? new Releaser(() => { lock (_managed) _managed.Remove(device); }) : null;
        }

        public void OpenCafeSession(ICashRegister device, IUser user, IUser manager, ILockedObjectsToken lockedObjects)
        {
            Model.Sessions.Add(new CafeSession
            {
                Number = Model.Sessions.Count(x => x.CashRegister.Id == device.Id) + 1,
                OpenDate = DateTime.Now,
                CashRegister = device,
                ResponsibleManager = manager
            });
        }

        public CafeSessionRelatedEntities CollectCafeSessionRelatedEntities(ICafeSession session)
            => new CafeSessionRelatedEntities { Orders = Model.Orders.Where(x => x.Session == session).ToList() };

        public ISessionCloseParameters GetSessionCloseParameters(decimal payOut, decimal cashLeft, decimal cash, IAuthData auth, IUser user, bool print)
            => new SessionCloseParameters { PayOut = payOut, CashLeft = cashLeft };

        public bool CloseActiveCafeSession(ISessionCloseParameters parameters, ICashRegister device, XElement xReport, out string message)
        {
            var session = this[device] as CafeSession;
            message = session == null || session.IsClosed ? "No open cafe session" : null;
            if (message != null) return false;
            session.IsClosed = true;
            Model.Printed.Add(xReport);
            return true;
        }

        public void RemoveCafeSessionRelatedData(ICafeSession session, CafeSessionRelatedEntities entities, ILockedObjectsToken lockedObjects)
        {
            lock (Model.Orders) Model.Orders.RemoveAll(x => entities.Orders.Contains(x) && x.Status == OrderStatus.Closed);
        }

        // Orders

        public ITable GetDefaultTable() => Model.Sections.Where(x => !x.Deleted).SelectMany(x => x.Tables).FirstOrDefault();

        public IOrderType TryGetDefaultOrderType(IRestaurantSection section) => GetAllNotDeleted<IOrderType>().FirstOrDefault();

        public ILockHolder<IOrder> GetNewOrder(IUser waiter, TablesList tables, IOrderType orderType)
        {
            var order = new Order { Waiter = waiter, Tables = tables, OrderType = orderType, OpenTime = DateTime.Now, Session = this[DefaultCashRegister] };
            return new LockHolder<IOrder>(order, order);
        }

        public IGuest AddGuest(IOrder order, string name)
        {
            var guest = new Guest { Id = Guid.NewGuid(), Name = name };
            ((Order)order).Guests.Add(guest);
            return guest;
        }

        public IProductItem GetNewProductOrderItem(Guid id, IProduct product, IRestaurantSection section, IProductItem parent, IUser author, bool isModifier)
            => new ProductItem { Id = id, Product = product, Section = section, Amount = 1, Price = GetPrice(product, section, null, author, null, false) };

        public void AddItem(IOrder order, IProductItem item) => ((Order)order).OrderItems.Add(item);

        public void AddOrderDiscountItem(IOrder order, IDiscountItem item, bool recalculate) => ((Order)order).Discounts.Add(item);

        public IPaymentItem CreatePaymentItem(IPaymentType paymentType, IOrder order) => new PaymentItem { Type = paymentType };

        public decimal GetResultSum(IOrder order, IEnumerable<IProductItem> items, IPaymentItem except) => ((Order)order).ResultSum;

        public void DeleteOrder(IOrder order, string reason, ILockedObjectsToken lockedObjects, IUser user, bool print, bool force)
        {
            ((Order)order).Status = OrderStatus.Deleted;
            lock (Model.Orders) Model.Orders.Remove((Order)order);
        }

        public IEnumerable<IUserCashDrawer> GetUserCashDrawers(ICashRegister cashRegister, IUser user)
            => cashRegister == null ? Enumerable.Empty<IUserCashDrawer>() : new[] { new UserCashDrawer { CashDrawer = new CashDrawer { CashRegister = cashRegister } } };

        /// <summary>Closes the order with its payments; cash payments go into the register's open session.</summary>
        public bool FastOrderClose(IOrderBuilder builder, IUser user, IAuthData auth, ILockedObjectsToken lockedObjects, ICashDrawer cashDrawer, ICashRegister cashRegister, string comment, bool print)
        {
            var order = (Order)builder.Source;
            if (!(this[cashRegister] is CafeSession session) || session.IsClosed) return false;
            order.Status = OrderStatus.Closed;
            order.Session = session;
            session.Cash += order.Payments.Where(x => (x.Type as PaymentType)?.Cash == true).Sum(x => x.Sum);
            return true;
        }

        public AgentPostResult StornoProducts(ICafeSession session, IPaymentType paymentType, IRestaurantSection section, IEnumerable<IReturnProductData> products,
            IUser user, IAuthData auth, IRemovalType removalType, IOrderType orderType, string comment, IPaymentType removalPayment, TaxationSystem taxation)
        {
            if (session.IsClosed) return new AgentPostResult(false, "Cafe session is closed");
            var storno = new Storno { Session = session, PaymentType = paymentType, RemovalType = removalType, RemovalPayment = removalPayment, Products = products.ToList() };
            Model.Stornos.Add(storno);
            if ((paymentType as PaymentType)?.Cash == true) ((CafeSession)session).Cash -= storno.Sum;
            return new AgentPostResult(true, $"Storno of {storno.Products.Count} products, sum {storno.Sum}");
        }

        private class Releaser : IDisposable
        {
            private Action _release;
            public Releaser(Action release) { _release = release; }
            public void Dispose() { _release?.Invoke(); _release = null; }
        }

        private class CashDrawer : ICashDrawer { public ICashRegister CashRegister { get; set; } }

        private class UserCashDrawer : IUserCashDrawer { public ICashDrawer CashDrawer { get; set; } }
    }
}
