/*
 * Lookup lists for the front: devices, waiters, payment types, pay-back payments, discounts and
 * removal types, each as Guid and string pairs, plus sections with their tables.
 */
using Oblano.Shared.Contracts.Data.Resto;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Resto {
	[ServiceContract]
	public interface IFrontCommonService {

		[OperationContract]
		Task<IEnumerable<KeyValuePair<Guid, string>>> GetRestoDevices();


		[OperationContract]
		Task<IEnumerable<KeyValuePair<Guid, string>>> GetWaiters();


		[OperationContract]
		Task<IEnumerable<KeyValuePair<Guid, string>>> GetPayments();

		[OperationContract]
		Task<IEnumerable<KeyValuePair<Guid, string>>> GetPaybackPayments();


		[OperationContract]
		Task<IEnumerable<KeyValuePair<Guid, string>>> GetDiscounts();

		[OperationContract]
		Task<IEnumerable<KeyValuePair<Guid, string>>> GetRemovalTypes();

		/// <summary>
		/// FrontSection is unattributed, so every one of its public properties goes over the wire.
		/// </summary>
		[OperationContract]
		Task<IEnumerable<FrontSection>> GetSections();
	}
}
