/*
 * Fire-and-forget order processing: each call is one-way, so the caller gets no reply and no
 * fault. Outcomes arrive through the IFrontOrderNotifier callback contract, which requires a
 * duplex binding.
 */
using Oblano.Shared.Contracts.Data.Resto;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Resto {
	[ServiceContract(CallbackContract = typeof(Notifiers.IFrontOrderNotifier))]
	public interface IFrontOrderProcessingService {
		[OperationContract(IsOneWay = true)]
		Task CreateAsync(FrontOrder order, bool withBill = false);
		[OperationContract(IsOneWay = true)]
		Task PayAsync(Guid iikoOrderId, Guid internalOrderId);
		[OperationContract(IsOneWay = true)]
		Task PayBackAsync(RemovalOrder order);
	}
}
