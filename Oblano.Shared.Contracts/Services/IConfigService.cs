/*
 * Configuration endpoint covering generic entity options, subscription setup, exportable flags,
 * per-device configuration and session timing. Device config is sent as ServiceDeviceConfig and
 * returned as IDeviceConfiguration, which the ServiceKnownType attribute lets the serializer
 * resolve.
 */
using Oblano.Shared.Contracts.Data;
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Data.Common.Configs;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Services {
	[ServiceContract]
	[ServiceKnownType(typeof(ServiceDeviceConfig))]
	public interface IConfigService {

		[OperationContract]
		Task<FrontEntityConfig> GetConfig(Guid entityId);

		[OperationContract]
		Task<Guid> SetConfig(FrontEntityConfigOption option);

		[OperationContract]
		Task AddSubscription(Guid token);

		[OperationContract]
		Task RefreshSubscription(Guid subsId);

		[OperationContract]
		Task SetDeviceExportable(Guid id, bool exportable = true);

		/// <summary>
		/// Calls to this operation compile with an Obsolete warning pointing to UpdateSubscription.
		/// </summary>
		[OperationContract]
		[Obsolete("Use UpdateSubscription method")]
		Task SetSubscriptionExportable(Guid id, bool exportable = true);

		/// <summary>
		/// Every optional parameter defaults to null, so a C# caller names only the ones it sets,
		/// and the service receives null for the rest.
		/// </summary>
		[OperationContract]
		Task UpdateSubscription(Guid id, Guid? token = default, bool? enabled = default, string name = default);

		[OperationContract]
		Task<IDeviceConfiguration> SetDeviceConfig(Guid deviceId, ServiceDeviceConfig serviceDeviceConfig);

		[OperationContract]
		Task<IDeviceConfiguration> GetDeviceConfig(Guid deviceId);

		[OperationContract]
		Task<SessionConfigurationOptions> GetSessionConfig();
		[OperationContract]
		Task SetSessionConfig(SessionConfigurationOptions options);
	}
}
