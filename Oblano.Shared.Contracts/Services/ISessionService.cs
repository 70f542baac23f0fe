/*
 * Session operations with optional arguments: the task and deviceId default to null, so C# callers
 * can omit them and the service then receives null.
 */
using Oblano.Shared.Contracts.Data.Resto;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Services {
	[ServiceContract]
	public interface ISessionService {
		[OperationContract]
		Task<RestoSessionOperationTaskResult> TryToOpenCaffeSession(RestoSessionOperationTask task = null);
		[OperationContract]
		Task<RestoSessionOperationTaskResult> TryToCloseCaffeSession(RestoSessionOperationTask task = null);
		[OperationContract]
		Task<FrontSessionInfoResult> GetCaffeSessionInfo(Guid? deviceId = default);
	}
}
