/*
 * Serves the cash server's reference lists to remote clients, mostly as pairs of id and display
 * name: devices, employees, payment, discount and removal types, and sections with their tables.
 * Each method reads from ServiceFactory.Instance and wraps the result in an already finished Task,
 * so nothing awaits. The LINQ projections are deferred and only run when the returned sequence is
 * enumerated. The methods share no state and can be called in any order.
 */
namespace Oblano.Resto.Proxy.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;

    using global::Resto.CashServer.Services;
    using global::Resto.CashServer.Services.Data;
    using global::Resto.CashServer.Services.Extensions;

    using Shared.Contracts.Data.Resto;
    using Shared.Contracts.Resto;

    /// <summary>
    /// PerSession gives each client session its own instance, and exception details are kept out of
    /// the faults sent back to clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = false)]
    public class FrontEntitiesService : IFrontCommonService
    {
        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetRestoDevices()
        {
            // Unlike the entity lists below, registers come from the local device list with no
            // deleted filter.
            return Task.FromResult(ServiceFactory.Instance.LocalDevices.CashRegisters
                                          .Select(x => new KeyValuePair<Guid, string>(x.Id, x.Name)));
        }

        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetWaiters()
        {
            // Only users whose IsEmployee is true are returned.
            return Task.FromResult(ServiceFactory.Instance.Users.SearchUserToAuthorize(x => x.IsEmployee)
                                                 .Select(x => new KeyValuePair<Guid, string>(x.Id, x.Name)));
        }

        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetPayments()
        {
            return Task.FromResult(ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<IPaymentType>()
                                                 .Where(p => p.IsPayOnWaiterAllowed())
                                                 .Select(x => new KeyValuePair<Guid, string>(x.Id, x.Name)));
        }

        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetPaybackPayments()
        {
            // This reads the same source as GetPayments but without the waiter-payment filter, so
            // for the same entities it returns a superset of that list.
            return Task.FromResult(ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<IPaymentType>()
                                                 .Select(x => new KeyValuePair<Guid, string>(x.Id, x.Name)));
        }

        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetDiscounts()
        {
            return Task.FromResult(ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<IBaseDiscountType>()
                                                 .Select(x => new KeyValuePair<Guid, string>(x.Id, x.Name)));
        }

        public Task<IEnumerable<KeyValuePair<Guid, string>>> GetRemovalTypes()
        {
            return Task.FromResult(ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<IRemovalType>()
                                                 .Select(x => new KeyValuePair<Guid, string>(x.Id, x.Name)));
        }

        /// <summary>
        /// Each section's Tables maps table id to table number. For example, a section with tables
        /// numbered 1 and 2 and a deleted table 3 yields two pairs, with the numbers 1 and 2.
        /// </summary>
        public Task<IEnumerable<FrontSection>> GetSections()
        {
            // Deleted sections and deleted tables are left out, as in the other lists.
            return Task.FromResult(ServiceFactory.Instance.ServerEntities.GetAllNotDeleted<IRestaurantSection>()
                                                 .Select(x => new FrontSection
                                                                  {
                                                                      Id = x.Id,

                                                                      Name = x.Name,

                                                                      Tables = x.Tables.Where(t => !t.Deleted).Select(t => new KeyValuePair<Guid, int>(t.Id, t.Num))
                                                                  }));
        }
    }
}
