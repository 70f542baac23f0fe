using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	/// <summary>
	/// A data contract like its base FrontOrder, with the refund's own fields.
	/// </summary>
	[DataContract]
	public class RemovalOrder : FrontOrder {
		[DataMember]
		public Guid? RemovalPayment { get; set; }
		[DataMember]
		public Guid? RemovalType { get; set; }
		[DataMember]
		public Guid? BaseOrder { get; set; }
	}
}
