/*
 * Request-reply counterpart of IFrontOrderProcessingService: Create, Pay and PayBack wait for a
 * FrontOrderProcessTaskResult and return it. Pay takes one order Guid, where PayAsync takes two.
 */
using Oblano.Shared.Contracts.Data.Common;
using Oblano.Shared.Contracts.Data.Resto;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Resto {
	[ServiceContract]
	[ServiceKnownType(typeof(OrderOperationResult))]
	public interface IFrontOrderService {
		/// <summary>
		/// The withBill default applies only to C# callers; the value itself always travels in the
		/// message.
		/// </summary>
		[OperationContract]
		Task<FrontOrderProcessTaskResult> Create(FrontOrder order, bool withBill = false);
		[OperationContract]
		Task<FrontOrderProcessTaskResult> Pay(Guid iikoOrderId);
		[OperationContract]
		Task<FrontOrderProcessTaskResult> PayBack(RemovalOrder order);
	}

}
