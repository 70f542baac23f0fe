/*
 * Serves the front session contract, letting remote callers query cafe session state per cash
 * register and open or close a cafe session. Every operation resolves its cash register from an
 * optional id, falling back to the default register, and most resolve the user by id or else by
 * PIN code. Collaborating services are taken from ServiceFactory.Instance when an instance is
 * created. All results come back as already-completed tasks. Open and close report failures
 * through the result's IsSuccessfully flag and message list rather than by throwing to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Linq;
using Oblano.Resto.Proxy.Data.Orders;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Contracts.Resto;
using NLog;
using Resto.CashServer;
using Resto.CashServer.Services;
using Resto.CashServer.Services.Data;
using Resto.CashServer.Services.Data.LockInfo;
using Resto.CashServer.Services.Data.OperationalCash;
using Resto.CashServer.Services.Data.Orders;
using Resto.CashServer.Services.Data.RestaurantSettings;
using Resto.CashServer.Services.Extensions;
using Resto.CashServer.Services.Extensions.Verification;
using Resto.CashServer.Services.MainCash;
using Resto.CashServer.Services.Payments;
using Resto.Data;
using Resto.Framework.Common;
using ILogger = NLog.ILogger;

namespace Oblano.Resto.Proxy.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = false)]
    internal class SessionsService : IFrontSessionService
    {
        private readonly IServiceFactory _serviceFactory = ServiceFactory.Instance;
        private readonly ICafeSessionService _cafeSessionService = ServiceFactory.Instance.CafeSessions;
        private readonly IPersonalSessionsService _personalSessionsService = ServiceFactory.Instance.PersonalSessions;
        private readonly IUserService _userService = ServiceFactory.Instance.Users;
        private readonly ILocalDevicesService _devicesService = ServiceFactory.Instance.LocalDevices;
        private readonly IMainCashService _mainCashService = ServiceFactory.Instance.MainCash;
        private readonly IFrontEntitiesManager _frontEntities = ServiceFactory.Instance.FrontEntities;
        private readonly ILockService _lockService = ServiceFactory.Instance.Locks;

        /// <summary>
        /// When the indexer returns no session for the resolved register, only IsOpened = false is
        /// filled in and the name, number and dates stay at their defaults.
        /// </summary>
        public Task<FrontSessionInfoResult> GetCaffeSessionInfo(Guid? deviceId)
        {
            var device = deviceId != null
                ? _devicesService.CashRegisters.FirstOrDefault(x => x.Id == deviceId)
                : _devicesService.DefaultCashRegister;
            var session = _cafeSessionService[device];
            if (session != null)
                return Task.FromResult(new FrontSessionInfoResult
                {
                    IsOpened = !session.IsClosed,
                    CashRegisterName = session.CashRegister.Name,                    
                    Number = session.Number,
                    Opened = session.OpenDate,
                    OpenMemberName = session.ResponsibleManager.Name
                });
            return Task.FromResult(new FrontSessionInfoResult {IsOpened = false});
        }

        /// <summary>
        /// Only checks that both the register and the user can be resolved; the current session
        /// state is not consulted. A user id takes priority over the PIN code.
        /// </summary>
        public Task<bool> CanBeOpened(RestoSessionOperationTask operationTask)
        {
            var device = operationTask.Device != null
                ? _devicesService.CashRegisters.FirstOrDefault(x => x.Id == operationTask.Device)
                : _devicesService.DefaultCashRegister;
            var user = operationTask.User != null
                ? _userService.SearchUserToAuthorize(x => x.Id == operationTask.User).FirstOrDefault()
                : _userService.SearchUserToAuthorize(x => x.Pin == operationTask.Pincode).FirstOrDefault();
            if (user == null)
                return Task.FromResult(false);
            if (device == null)
                return Task.FromResult(false);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns Guid.Empty when the register has no session.
        /// </summary>
        public async Task<Guid> GetDeviceSession(Guid deviceId)
        {
            ICashRegister device = _devicesService.CashRegisters.FirstOrDefault(x => x.Id == deviceId);
            return await Task.FromResult(_cafeSessionService[device]?.Id ?? Guid.Empty);
        }

        /// <summary>
        /// The answer depends only on whether the indexer returns a session object, not on that
        /// session's IsClosed flag.
        /// </summary>
        public async Task<bool> IsDeviceOpened(Guid deviceId)
        {
            ICashRegister device = _devicesService.CashRegisters.FirstOrDefault(x => x.Id == deviceId);
            return await Task.FromResult(_cafeSessionService[device] != null);
        }

        public async Task<IEnumerable<Guid>> GetCurrentlyActiveCaffeSessions()
        {
            return await Task.FromResult(_cafeSessionService.ActiveCafeSessions.Select(x => x.Id));
        }

        public async Task<bool> IsCurrentOpenedCaffeSession(Guid sessId)
        {
            return await Task.FromResult(_cafeSessionService.ActiveCafeSessions.Any(x => x.Id == sessId));
        }

        /// <summary>
        /// The messages list is the same object that the result references, so messages added in
        /// the catch block appear in the returned result.
        /// </summary>
        public Task<RestoSessionOperationTaskResult> CloseCaffeSession(RestoSessionOperationTask operationTask)
        {
            var messages = new List<string>();
            var result = new RestoSessionOperationTaskResult
            {
                IsSuccessfully = true,
                Messages = messages
            };
            ICashRegister device = operationTask.Device != null
                ? _devicesService.CashRegisters.FirstOrDefault(x => x.Id == operationTask.Device)
                : _devicesService.DefaultCashRegister;
            IUser user = operationTask.User != null
                ? _userService.SearchUserToAuthorize(x => x.Id == operationTask.User).FirstOrDefault()
                : _userService.SearchUserToAuthorize(x => x.Pin == operationTask.Pincode).FirstOrDefault();
            try
            {
                // The register is checked before the user here, the reverse of the order used in
                // OpenCaffeSession.
                if (device == null)
                    throw new Exception($"Device with id {operationTask.Device} not found");
                if (user == null)
                    throw new Exception($"User with id {operationTask.User} not found");
                CloseCafeSession(user, device);                
                // After a successful close this reports whatever session the indexer now yields
                // for the register, which can be null.
                result.ForeignSession = _cafeSessionService[device]?.Id;
            }
            catch (Exception ex)
            {
                result.IsSuccessfully = false;
                messages.Add(ex.Message);
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Opening an already open session is not an error: the existing session id is returned
        /// with IsSuccessfully still true.
        /// </summary>
        public Task<RestoSessionOperationTaskResult> OpenCaffeSession(RestoSessionOperationTask operationTask)
        {
            var messages = new List<string>();
            var result = new RestoSessionOperationTaskResult
            {
                IsSuccessfully = true,
                Messages = messages
            };
            ICashRegister device = operationTask.Device != null
                ? _devicesService.CashRegisters.FirstOrDefault(x => x.Id == operationTask.Device)
                : _devicesService.DefaultCashRegister;
            IUser user = operationTask.User != null
                ? _userService.SearchUserToAuthorize(x => x.Id == operationTask.User).FirstOrDefault()
                : _userService.SearchUserToAuthorize(x => x.Pin == operationTask.Pincode).FirstOrDefault();
            try
            {
                if (user == null)
                    throw new Exception($"User with guid {operationTask.User} not found");
                if (device == null)
                    throw new Exception($"Device with guid {operationTask.Device} not found");
                if (!_cafeSessionService.IsCafeSessionOpen(device))
                {
                    // A personal session for the user is opened first, stamped with local
                    // DateTime.Now and the user's main role, but only if the user has none yet.
                    if (!_personalSessionsService.Has(user))
                        _personalSessionsService.Open(user, DateTime.Now, user.MainRole, _devicesService.LocalTerminal);
                    if (_cafeSessionService.IsOperationalDayExplicit())
                        _cafeSessionService.OpenOperationalDay(user);

                    // The returned object guards the session change for the duration of the using
                    // block; a null value means other cash operations hold the register, so
                    // opening stops.
                    using (IDisposable isOpen = _cafeSessionService.TryManageCafeSession(device, checkOpening: false))
                    {
                        if (isOpen == null)
                            throw new Exception("Cannot starting cafe session opening because some cash operations are blocking " +
                                                "the cash register “" + device.FriendlyName + "”.");

                        // The order matters: the register's own session is opened first, then an
                        // X-report is generated and printed, listeners are notified, and only then
                        // is the cafe session opened and its id read.
                        AgentPostResult openResult = _devicesService.OpenSession(device);
                        if (!openResult.Success)
                            throw new Exception("Failed to open session: " + openResult.Message);
                        
                        XElement xReport = _serviceFactory.Reports.GetAndExecuteXReport(false, device).GetMarkup();
                        AgentPostResult printResult = _devicesService.PrintXReport(device, xReport, user);
                        if (!printResult.Success)
                            throw new Exception("Failed to print X-Report: " + printResult.Message);

                        _serviceFactory.FrontEvents.FireXReportPrinted();
                        _serviceFactory.ApiExtensions.CafeSessionStateChanging(true, device, (_) => { } );
                        // Any exception thrown earlier in this block stops the sequence at that
                        // step, and this method does not reverse the steps that already ran, such
                        // as opening the personal session or the operational day.
                        _serviceFactory.CafeSessions.OpenCafeSession(device, user, user, LockedObjectsTokenExtensions.Empty);
                        result.ForeignSession = _cafeSessionService[device].Id;
                    }
                }
                else
                    result.ForeignSession = _cafeSessionService[device]?.Id;
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the exception itself is not rethrown.
                messages.Add(ex.Message);
                result.IsSuccessfully = false;
            }

            return Task.FromResult(result);
        }


        /// <summary>
        /// Performs the close through a chain of guards, each throwing with its own message: the
        /// node must be the main cash, the register must be present and virtual, and its cafe
        /// session must be open.
        /// </summary>
        private void CloseCafeSession(IUser user, ICashRegister device = null)
        {
            ICashRegister cashRegister = device ?? _devicesService.DefaultCashRegister;
            if (!_mainCashService.IsMainCash)
                throw new Exception("Cafe session closing is supported for main cash only.");
            else if (cashRegister == null)
                throw new Exception("Default cash register is not configured.");
            else if (!cashRegister.IsVirtual())
                throw new Exception("Cafe session closing is supported for a virtual cash register only.");
            else if (!_cafeSessionService.IsCafeSessionOpen(cashRegister))
                throw new Exception("Cafe session is already close on cash register " + cashRegister.FriendlyName);
            else
            {
                // Unlike opening, this passes checkOpening: true; a null guard means other cash
                // operations block the register.
                using (IDisposable isOpen = _cafeSessionService.TryManageCafeSession(cashRegister, checkOpening: true))
                {
                    if (isOpen == null)
                        throw new Exception("Cannot starting cafe session closing because some cash operations are blocking the cash register “" + cashRegister.FriendlyName + "”.");
                    else
                    {
                        // Closing is refused while any order is in the PaymentConfirmed or
                        // PaymentStarted state.
                        IEnumerable<IBaseOrderEntity> all = _frontEntities.GetAll<IBaseOrderEntity>(e => e.Status == OrderStatus.PaymentConfirmed || e.Status == OrderStatus.PaymentStarted) ;
                        if (all.Any())
                            throw new Exception("Cannot close cafe session. Orders with payment in process are found. To reset orders to a consistent state and be able to close the cafe session, restart iikoFront.");
                        else
                        {
                            ICafeSession cashSession = _cafeSessionService[cashRegister];
                            CafeSessionRelatedEntities entities = _cafeSessionService.CollectCafeSessionRelatedEntities(cashSession);
                            var lockables = entities.GetLockables().ToArray();
                            // A lock is requested only when the session has lockable related
                            // entities, so lockHolder may be null and the next check allows for
                            // that.
                            using (ILockHolder lockHolder = lockables.Length != 0 ? _lockService.GetLock(LockedObjectsTokenExtensions.Empty, lockables) : null)
                            {
                                if (lockHolder != null && !lockHolder.IsSuccessLock)
                                    throw new Exception("One or more objects used in edit session are already in use.");
                                else
                                {
                                    _serviceFactory.ApiExtensions.CafeSessionStateChanging(false, cashRegister, (_) => { });
                                    Decimal cash = cashSession.GetCash();
                                    // payOut starts equal to the session cash and is passed by
                                    // ref, so DoPayOutOnClose may change it. The close parameters
                                    // then receive payOut, the difference cash - payOut and cash;
                                    // for example, cash 500 with payOut changed to 300 gives a
                                    // difference of 200.
                                    Decimal payOut = cash;
                                    XElement xreport = _serviceFactory.Reports.GetAndExecuteXReport(true, cashRegister).GetMarkup();
                                    IAuthData auth = _serviceFactory.DataFactory.CreateAuthData(user);
                                    AgentPostResult result = cashSession.DoPayOutOnClose(auth, user, ref payOut, cashSession.CashRegister.GetZeroCashOnClose(), true);
                                    if (!result.Success)
                                        throw new Exception("Failed execute pay out: " + result.Message);
                                    else
                                    {
                                        ISessionCloseParameters parameters = _cafeSessionService.GetSessionCloseParameters(payOut, cash - payOut, cash, auth, user, false);
                                        if (!_cafeSessionService.CloseActiveCafeSession(parameters, cashRegister, xreport, out String message))
                                            throw new Exception("Failed to close cafe session: " + message);
                                        else
                                        {
                                            // The pay out is completed only after the session has
                                            // closed successfully, and the related data is then
                                            // removed under the acquired locks, or under the empty
                                            // token when no lock was taken.
                                            cashSession.CompletePayOutOnClose(auth, user, payOut);
                                            _cafeSessionService.RemoveCafeSessionRelatedData(cashSession, entities, lockHolder?.LockedObjects ?? LockedObjectsTokenExtensions.Empty);
                                        }
                                            
                                    }
                                    
                                }
                            }
                        }
                    }

                }
            }
        }

    }
}
