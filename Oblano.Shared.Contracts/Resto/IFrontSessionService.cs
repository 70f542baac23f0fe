/*
 * Session control for the front: checks whether a session can be opened or a device is open, finds
 * a device's session, opens and closes sessions with a RestoSessionOperationTask, and reports
 * session info.
 */
using Oblano.Shared.Contracts.Data.Resto;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Resto {
	[ServiceContract]
	public interface IFrontSessionService {
		[OperationContract]
		Task<IEnumerable<Guid>> GetCurrentlyActiveCaffeSessions();
		/// <summary>
		/// CanBeOpened takes the same task type as OpenCaffeSession, so the same input can be
		/// checked before opening.
		/// </summary>
		[OperationContract]
		Task<bool> CanBeOpened(RestoSessionOperationTask operationTask);
		[OperationContract]
		Task<bool> IsDeviceOpened(Guid device);
		[OperationContract]
		Task<bool> IsCurrentOpenedCaffeSession(Guid sessId);
		[OperationContract]
		Task<Guid> GetDeviceSession(Guid deviceId);
		[OperationContract]
		Task<RestoSessionOperationTaskResult> OpenCaffeSession(RestoSessionOperationTask operationTask);
		[OperationContract]
		Task<RestoSessionOperationTaskResult> CloseCaffeSession(RestoSessionOperationTask operationTask);
		[OperationContract]
		Task<FrontSessionInfoResult> GetCaffeSessionInfo(Guid? deviceId);
	}
}
