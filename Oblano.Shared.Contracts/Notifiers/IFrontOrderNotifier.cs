/*
 * Callback contract of IFrontOrderProcessingService: a duplex client implements it to receive
 * FrontOrderProcessTaskResult values for create, pay and pay-back.
 */
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Data.Common;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Notifiers {
	[ServiceContract]
	public interface IFrontOrderNotifier {

		/// <summary>
		/// These operations are one-way, so the service does not wait for the client to handle the
		/// result.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		Task OnOrderCreateExecute(FrontOrderProcessTaskResult result);

		[OperationContract(IsOneWay = true)]
		Task OnOrderPayExecute(FrontOrderProcessTaskResult result);

		[OperationContract(IsOneWay = true)]
		Task OnOrderPayBackExecute(FrontOrderProcessTaskResult result);
	}
}
