// Stand-in of the POS front's Resto.CashServer.Services API (the host program of the plug-in, not rebuilt here):
// ServiceFactory.Instance and each service that the plug-in calls, doing their plain work on the in-memory model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Resto.CashServer.Services.Data;
using Resto.CashServer.Services.Data.Discounts;
using Resto.CashServer.Services.Data.LockInfo;
using Resto.CashServer.Services.Data.OperationalCash;
using Resto.CashServer.Services.Data.Orders;
using Resto.CashServer.Services.MainCash;
using Resto.CashServer.Services.Payments;
using Resto.Data;

namespace Resto.CashServer.Services.MainCash
{
    public interface IMainCashService { bool IsMainCash { get; } }
}

namespace Resto.CashServer.Services
{
    public interface IServerEntitiesManager
    {
        T TryGet<T>(Guid id) where T : class;
        IEnumerable<T> GetAll<T>();
        IEnumerable<T> GetAllNotDeleted<T>() where T : IEntity;
    }

    public interface IFrontEntitiesManager
    {
        T TryGet<T>(Guid id) where T : class;
        IEnumerable<T> GetAll<T>(Func<T, bool> predicate);
    }

    public interface IPriceListService
    {
        decimal GetPrice(IProduct product, IRestaurantSection section = null, IOrderType orderType = null, IUser user = null, DateTime? moment = null, bool ignoreSchedule = false);
    }

    public interface IStopListEntry { decimal Amount { get; } }

    public interface IStopListService { IEnumerable<KeyValuePair<IProduct, IStopListEntry>> GetStopList(); }

    public interface IUserService { IEnumerable<IUser> SearchUserToAuthorize(Func<IUser, bool> predicate); }

    public interface ILocalDevicesService
    {
        IEnumerable<ICashRegister> CashRegisters { get; }
        ICashRegister DefaultCashRegister { get; }
        ITerminal LocalTerminal { get; }
        AgentPostResult OpenSession(ICashRegister device);
        AgentPostResult PrintXReport(ICashRegister device, XElement report, IUser user);
    }

    public interface IPersonalSessionsService
    {
        bool Has(IUser user);
        bool Open(IUser user, DateTime time, string role, ITerminal terminal);
    }

    public interface ICafeSessionService
    {
        ICafeSession this[ICashRegister device] { get; }
        IEnumerable<ICafeSession> ActiveCafeSessions { get; }
        bool IsAllCafeSessionsOpen { get; }
        bool IsCafeSessionOpen(ICashRegister device);
        bool IsOperationalDayExplicit();
        void OpenOperationalDay(IUser user);
        IDisposable TryManageCafeSession(ICashRegister device, bool checkOpening);
        void OpenCafeSession(ICashRegister device, IUser user, IUser manager, ILockedObjectsToken lockedObjects);
        CafeSessionRelatedEntities CollectCafeSessionRelatedEntities(ICafeSession session);
        ISessionCloseParameters GetSessionCloseParameters(decimal payOut, decimal cashLeft, decimal cash, IAuthData auth, IUser user, bool print);
        bool CloseActiveCafeSession(ISessionCloseParameters parameters, ICashRegister device, XElement xReport, out string message);
        void RemoveCafeSessionRelatedData(ICafeSession session, CafeSessionRelatedEntities entities, ILockedObjectsToken lockedObjects);
    }

    public interface IOrderService
    {
        ITable GetDefaultTable();
        IOrderType TryGetDefaultOrderType(IRestaurantSection section);
        ILockHolder<IOrder> GetNewOrder(IUser waiter, TablesList tables, IOrderType orderType);
        IGuest AddGuest(IOrder order, string name);
        IProductItem GetNewProductOrderItem(Guid id, IProduct product, IRestaurantSection section, IProductItem parent, IUser author, bool isModifier);
        void AddItem(IOrder order, IProductItem item);
        IPaymentItem CreatePaymentItem(IPaymentType paymentType, IOrder order);
        decimal GetResultSum(IOrder order, IEnumerable<IProductItem> items, IPaymentItem except);
        void DeleteOrder(IOrder order, string reason, ILockedObjectsToken lockedObjects, IUser user, bool print, bool force);
        bool FastOrderClose(IOrderBuilder order, IUser user, IAuthData auth, ILockedObjectsToken lockedObjects, ICashDrawer cashDrawer, ICashRegister cashRegister, string comment, bool print);
    }

    public interface IDiscountService { void AddOrderDiscountItem(IOrder order, IDiscountItem item, bool recalculate); }

    public interface ICashDrawer { ICashRegister CashRegister { get; } }

    public interface IUserCashDrawer { ICashDrawer CashDrawer { get; } }

    public interface ICashDrawersService { IEnumerable<IUserCashDrawer> GetUserCashDrawers(ICashRegister cashRegister, IUser user); }

    public interface ICashRegisterService
    {
        AgentPostResult StornoProducts(ICafeSession session, IPaymentType paymentType, IRestaurantSection section, IEnumerable<IReturnProductData> products,
            IUser user, IAuthData auth, IRemovalType removalType, IOrderType orderType, string comment, IPaymentType removalPayment, TaxationSystem taxation);
    }

    public interface ILockService { ILockHolder GetLock(ILockedObjectsToken current, IEnumerable<object> lockables); }

    public interface IXReport { ICafeSession Session { get; } bool Closing { get; } }

    public interface IReportsService { IXReport GetAndExecuteXReport(bool closing, ICashRegister device); }

    public interface IFrontEventsService { void FireXReportPrinted(); }

    public interface IApiExtensionsService { void CafeSessionStateChanging(bool opening, ICashRegister device, Action<bool> callback); }

    public interface IDataFactory { IAuthData CreateAuthData(IUser user); }

    public interface IServiceFactory
    {
        IServerEntitiesManager ServerEntities { get; }
        IFrontEntitiesManager FrontEntities { get; }
        IPriceListService PriceList { get; }
        IStopListService StopList { get; }
        IUserService Users { get; }
        ILocalDevicesService LocalDevices { get; }
        IPersonalSessionsService PersonalSessions { get; }
        ICafeSessionService CafeSessions { get; }
        IOrderService Orders { get; }
        IDiscountService Discounts { get; }
        ICashDrawersService CashDrawers { get; }
        ICashRegisterService CashRegister { get; }
        IMainCashService MainCash { get; }
        ILockService Locks { get; }
        IReportsService Reports { get; }
        IFrontEventsService FrontEvents { get; }
        IApiExtensionsService ApiExtensions { get; }
        IDataFactory DataFactory { get; }
    }

    /// <summary>
    /// The front's services, all served by one object over the model that Load read.
    /// </summary>
    public partial class ServiceFactory : IServiceFactory, IServerEntitiesManager, IFrontEntitiesManager, IPriceListService, IStopListService,
        IUserService, ILocalDevicesService, IPersonalSessionsService, ICafeSessionService, IOrderService, IDiscountService, ICashDrawersService,
        ICashRegisterService, IMainCashService, ILockService, IReportsService, IFrontEventsService, IApiExtensionsService, IDataFactory
    {
        public static IServiceFactory Instance { get; } = new ServiceFactory();

        public static FrontModel Model { get; private set; } = new FrontModel();

        public static void Load(string path) => Model = FrontModel.Read(path);

        public IServerEntitiesManager ServerEntities => this;
        public IFrontEntitiesManager FrontEntities => this;
        public IPriceListService PriceList => this;
        public IStopListService StopList => this;
        public IUserService Users => this;
        public ILocalDevicesService LocalDevices => this;
        public IPersonalSessionsService PersonalSessions => this;
        public ICafeSessionService CafeSessions => this;
        public IOrderService Orders => this;
        public IDiscountService Discounts => this;
        public ICashDrawersService CashDrawers => this;
        public ICashRegisterService CashRegister => this;
        public IMainCashService MainCash => this;
        public ILockService Locks => this;
        public IReportsService Reports => this;
        public IFrontEventsService FrontEvents => this;
        public IApiExtensionsService ApiExtensions => this;
        public IDataFactory DataFactory => this;

        T IServerEntitiesManager.TryGet<T>(Guid id) => Model.Get<T>(id);
        public IEnumerable<T> GetAll<T>() => Model.Entities.OfType<T>();
        public IEnumerable<T> GetAllNotDeleted<T>() where T : IEntity => GetAll<T>().Where(x => !x.Deleted);

        T IFrontEntitiesManager.TryGet<T>(Guid id) => Model.Orders.OfType<T>().FirstOrDefault(x => ((IBaseOrderEntity)x).Id == id);
        public IEnumerable<T> GetAll<T>(Func<T, bool> predicate) => Model.Orders.OfType<T>().Where(predicate).ToList();

        public decimal GetPrice(IProduct product, IRestaurantSection section, IOrderType orderType, IUser user, DateTime? moment, bool ignoreSchedule)
            => (product as Product)?.Price ?? 0M;

        public IEnumerable<KeyValuePair<IProduct, IStopListEntry>> GetStopList()
            => Model.Products.Where(x => x.Stop != null).Select(x => new KeyValuePair<IProduct, IStopListEntry>(x, new StopListEntry { Amount = x.Stop.Value }));

        public IEnumerable<IUser> SearchUserToAuthorize(Func<IUser, bool> predicate) => Model.Users.Where(x => !x.Deleted).Where(predicate);

        public bool IsMainCash => Model.MainCash;

        public IAuthData CreateAuthData(IUser user) => user == null ? null : new AuthData { User = user };

        public void FireXReportPrinted() => Model.XReportsPrinted++;

        public void CafeSessionStateChanging(bool opening, ICashRegister device, Action<bool> callback) => callback?.Invoke(opening);

        public IXReport GetAndExecuteXReport(bool closing, ICashRegister device) => new XReport { Session = this[device], Closing = closing };

        public ILockHolder GetLock(ILockedObjectsToken current, IEnumerable<object> lockables) => new LockHolder<object>(null, lockables.ToArray());

        private class StopListEntry : IStopListEntry { public decimal Amount { get; set; } }

        private class XReport : IXReport { public ICafeSession Session { get; set; } public bool Closing { get; set; } }
    }
}
