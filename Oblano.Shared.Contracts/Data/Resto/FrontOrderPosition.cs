/*
 * One order line: the product Guid, a float quantity and a float discount.
 */
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	[DataContract]
	public class FrontOrderPosition {

		[DataMember]

		public Guid Product { get; set; }
		[DataMember]
		public float Quantity { get; set; }
		[DataMember]
		public float Discount { get; set; }
	}
}
