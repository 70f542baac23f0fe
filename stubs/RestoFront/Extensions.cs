// Stand-in of the POS front's Resto.CashServer.Services extension methods (the host program of the plug-in,
// not rebuilt here): the ones that the plug-in calls.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Resto.CashServer.Services.Data;
using Resto.CashServer.Services.Data.LockInfo;
using Resto.CashServer.Services.Data.OperationalCash;
using Resto.CashServer.Services.Data.Orders;

namespace Resto.CashServer.Services.Extensions
{
    public static class FrontExtensions
    {
        public static bool IsPayOnWaiterAllowed(this IPaymentType paymentType) => (paymentType as PaymentType)?.PayOnWaiter == true;

        public static IBaseOrderEntity ToBaseOrder(this IOrder order) => (IBaseOrderEntity)order;

        public static IOrderBuilder CreateBuilder(this IOrder order) => (IOrderBuilder)order;

        /// <summary>Locks the order for editing; the holder's lock may fail when another one has it.</summary>
        public static ILockHolder<IOrder> GetNewLockSilent(this IBaseOrderEntity order) => new LockHolder<IOrder>((IOrder)order, order);

        public static decimal GetCash(this ICafeSession session) => (session as CafeSession)?.Cash ?? 0M;

        public static IEnumerable<object> GetLockables(this CafeSessionRelatedEntities entities) => entities.Orders.Where(x => x.Status != OrderStatus.Closed);

        public static XElement GetMarkup(this IXReport report) => new XElement("xreport",
            new XAttribute("closing", report.Closing),
            new XAttribute("session", report.Session?.Number ?? 0),
            new XAttribute("cash", report.Session.GetCash()));
    }
}

namespace Resto.CashServer.Services.Extensions.Verification
{
    public static class VerificationExtensions
    {
        public static bool IsVirtual(this ICashRegister cashRegister) => (cashRegister as CashRegister)?.Virtual == true;
    }
}

namespace Resto.CashServer.Services.Data.RestaurantSettings
{
    public static class RestaurantSettingsExtensions
    {
        /// <summary>Whether the whole cash is paid out when the register's session closes.</summary>
        public static bool GetZeroCashOnClose(this ICashRegister cashRegister) => (cashRegister as CashRegister)?.ZeroCashOnClose == true;
    }
}
