// Stand-in of the POS front's Resto.* order, lock and cafe session objects (the host program of the plug-in,
// not rebuilt here): only what the plug-in calls, kept in the in-memory model of Model.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.CashServer.Services;
using Resto.CashServer.Services.Data;
using Resto.CashServer.Services.Data.Discounts;
using Resto.CashServer.Services.Data.LockInfo;
using Resto.CashServer.Services.Data.OperationalCash;

namespace Resto.CashServer
{
    public class AgentPostResult
    {
        public AgentPostResult(bool success, string message = null) { Success = success; Message = message; }
        public bool Success { get; }
        public string Message { get; }
    }
}

namespace Resto.CashServer.Services.Payments
{
    public interface IAuthData { IUser User { get; } }

    public class AuthData : IAuthData { public IUser User { get; set; } }
}

namespace Resto.CashServer.Services.Data.LockInfo
{
    public interface ILockedObjectsToken { IEnumerable<object> Objects { get; } }

    public interface ILockHolder : IDisposable
    {
        bool IsSuccessLock { get; }
        ILockedObjectsToken LockedObjects { get; }
    }

    public interface ILockHolder<out T> : ILockHolder { T Target { get; } }

    public static class LockedObjectsTokenExtensions
    {
        public static ILockedObjectsToken Empty { get; } = new LockedObjectsToken(new object[0]);
    }

    public class LockedObjectsToken : ILockedObjectsToken
    {
        public LockedObjectsToken(IEnumerable<object> objects) { Objects = objects.ToList(); }
        public IEnumerable<object> Objects { get; }
    }

    /// <summary>Holds objects locked until disposed; a lock fails when another holder has one of them.</summary>
    public class LockHolder<T> : ILockHolder<T>
    {
        private static readonly HashSet<object> Locked = new HashSet<object>();
        private readonly object[] _objects;

        public LockHolder(T target, params object[] objects)
        {
            Target = target;
            lock (Locked)
            {
                IsSuccessLock = !objects.Any(Locked.Contains);
                _objects = IsSuccessLock ? objects : new object[0];
                foreach (var o in _objects) Locked.Add(o);
            }
            LockedObjects = new LockedObjectsToken(_objects);
        }

        public T Target { get; }
        public bool IsSuccessLock { get; }
        public ILockedObjectsToken LockedObjects { get; }

        public void Dispose()
        {
            lock (Locked) foreach (var o in _objects) Locked.Remove(o);
        }
    }
}

namespace Resto.CashServer.Services.Data.Orders
{
    public enum OrderStatus { New, Bill, PaymentStarted, PaymentConfirmed, Closed, Deleted }

    public class TablesList : List<ITable>
    {
        public TablesList(params ITable[] tables) : base(tables) { }
    }

    public interface IGuest { Guid Id { get; } string Name { get; } }

    public interface IProductItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        Guid GuestId { get; set; }
        decimal Amount { get; set; }
        decimal Price { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        decimal Sum { get; set; }
    }

    public interface IOrder
    {
        Guid Id { get; }
        DateTime OpenTime { get; set; }
        IUser Waiter { get; }
        OrderStatus Status { get; }
        ICollection<IPaymentItem> Payments { get; }
    }

    public interface IBaseOrderEntity
    {
        Guid Id { get; }
        OrderStatus Status { get; }
        IEnumerable<IProductItem> Items { get; }
        void Save(ILockedObjectsToken lockedObjects);
    }

    public interface IOrderBuilder { IOrder Source { get; } }

    public class Guest : IGuest { public Guid Id { get; set; } public string Name { get; set; } }

    public class ProductItem : IProductItem
    {
        public Guid Id { get; set; }
        public IProduct Product { get; set; }
        public IRestaurantSection Section { get; set; }
        public Guid GuestId { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }
        public decimal Sum { get; set; }
    }

    /// <summary>An order of the front: kept in the model's orders once saved.</summary>
    public class Order : IOrder, IBaseOrderEntity, IOrderBuilder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public DateTime OpenTime { get; set; }
        public IUser Waiter { get; set; }
        public IOrderType OrderType { get; set; }
        public List<ITable> Tables { get; set; }
        public OrderStatus Status { get; set; }
        public ICafeSession Session { get; set; }
        public List<IGuest> Guests { get; } = new List<IGuest>();
        public List<IProductItem> OrderItems { get; } = new List<IProductItem>();
        public IEnumerable<IProductItem> Items => OrderItems;
        public List<IDiscountItem> Discounts { get; } = new List<IDiscountItem>();
        public ICollection<IPaymentItem> Payments { get; } = new List<IPaymentItem>();
        public IOrder Source => this;

        public decimal ResultSum => OrderItems.Sum(x => x.Price * x.Amount) - Discounts.Sum(x => x.Sum);

        public void Save(ILockedObjectsToken lockedObjects)
        {
            lock (ServiceFactory.Model.Orders)
                if (!ServiceFactory.Model.Orders.Contains(this)) ServiceFactory.Model.Orders.Add(this);
        }
    }

    /// <summary>A storno of returned products, kept in the model.</summary>
    public class Storno
    {
        public ICafeSession Session { get; set; }
        public IPaymentType PaymentType { get; set; }
        public IRemovalType RemovalType { get; set; }
        public IPaymentType RemovalPayment { get; set; }
        public List<IReturnProductData> Products { get; set; }
        public decimal Sum => Products.Sum(x => x.Sum);
    }
}

namespace Resto.CashServer.Services.Data.OperationalCash
{
    using Resto.CashServer.Services.Data.Orders;

    public interface ICafeSession
    {
        Guid Id { get; }
        int Number { get; }
        bool IsClosed { get; }
        DateTime OpenDate { get; }
        ICashRegister CashRegister { get; }
        IUser ResponsibleManager { get; }
        AgentPostResult DoPayOutOnClose(Payments.IAuthData auth, IUser user, ref decimal sum, bool zeroCashOnClose, bool print);
        void CompletePayOutOnClose(Payments.IAuthData auth, IUser user, decimal sum);
    }

    public interface ISessionCloseParameters
    {
        decimal PayOut { get; }
        decimal CashLeft { get; }
    }

    public class SessionCloseParameters : ISessionCloseParameters
    {
        public decimal PayOut { get; set; }
        public decimal CashLeft { get; set; }
    }

    public class CafeSessionRelatedEntities
    {
        public List<Order> Orders { get; set; }
    }

    /// <summary>A cafe session of one cash register; Cash is what its cash payments brought in.</summary>
    public class CafeSession : ICafeSession
    {
        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public bool IsClosed { get; set; }
        public DateTime OpenDate { get; set; }
        public ICashRegister CashRegister { get; set; }
        public IUser ResponsibleManager { get; set; }
        public decimal Cash { get; set; }
        public decimal PaidOut { get; set; }

        public AgentPostResult DoPayOutOnClose(Payments.IAuthData auth, IUser user, ref decimal sum, bool zeroCashOnClose, bool print)
        {
            if (!zeroCashOnClose) sum = 0;
            return new AgentPostResult(true);
        }

        public void CompletePayOutOnClose(Payments.IAuthData auth, IUser user, decimal sum)
        {
            PaidOut += sum;
            Cash -= sum;
        }
    }
}
