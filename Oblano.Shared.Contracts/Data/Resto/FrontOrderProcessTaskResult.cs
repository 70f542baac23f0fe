/*
 * Result of an order create, pay or pay-back step, returned directly by IFrontOrderService and
 * passed to the IFrontOrderNotifier callbacks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	[DataContract]
	public class FrontOrderProcessTaskResult {

		[DataMember]
		public Guid? Id { get; set; }

		[DataMember]
		public bool IsSuccessfully { get; set; }

		[DataMember]
		public Guid? ForeignOrder { get; set; }

		[DataMember]
		public IEnumerable<string> Messages { get; set; }
	}
}
