/*
 * Order contract passed to order creation in IFrontOrderService and IFrontOrderProcessingService,
 * and the base class of RemovalOrder. Waiter, Device and Payment are required Guids, while table,
 * discount, creation time and section are nullable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	[DataContract]
	public class FrontOrder {
		[DataMember]
		public Guid? EvotorId { get; set; }

		[DataMember]
		public Guid? Table { get; set; }

		[DataMember]
		public Guid Waiter { get; set; }

		[DataMember]
		public Guid Device { get; set; }

		[DataMember]
		public Guid Payment { get; set; }

		[DataMember]
		public Guid? Discount { get; set; }

		[DataMember]
		public DateTime? Created { get; set; }

		[DataMember]
		public string GuestName { get; set; }

		[DataMember]
		public Guid? Section { get; set; }

		/// <summary>
		/// Sum is sent as its own value; nothing in this type derives it from Positions.
		/// </summary>
		[DataMember]
		public float Sum { get; set; }

		[DataMember]
		public IEnumerable<FrontOrderPosition> Positions { get; set; }
	}
}
