/*
 * Listing queries: all devices, subscriptions with their nested stores and devices, and payment
 * and discount lists as Guid and string pairs.
 */
using Oblano.Shared.Contracts.Data.Service;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Services {
	[ServiceContract]
	public interface IEntityService {
		[OperationContract]
		Task<IEnumerable<ServiceDevice>> GetDevices();

		[OperationContract]
		Task<IEnumerable<ServiceSubscription>> GetSubscriptions();

		[OperationContract]
		Task<IEnumerable<KeyValuePair<System.Guid, string>>> GetPayments();

		[OperationContract]
		Task<IEnumerable<KeyValuePair<System.Guid, string>>> GetDiscounts();
	}
}
