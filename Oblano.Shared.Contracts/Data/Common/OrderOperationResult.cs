/*
 * Outcome of an order operation as a success flag plus an Exception; IFrontOrderService registers
 * it as a known type.
 */
using Oblano.Shared.Data.Common;
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Common {
	[DataContract]
	public class OrderOperationResult : IOrderOperationResult {

		[DataMember]
		public bool Sucessfuly { get; set; }
		[DataMember]
		public Exception Exception { get; set; }

		
	}
}
