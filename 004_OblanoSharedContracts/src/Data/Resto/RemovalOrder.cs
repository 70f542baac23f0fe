using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	/// <summary>
	/// Base FrontOrder is a DataContract but this subclass is not marked; its DataMember fields
	/// rely on that and on KnownType registration to be sent.
	/// </summary>
	public class RemovalOrder : FrontOrder {
		[DataMember]
		public Guid? RemovalPayment { get; set; }
		[DataMember]
		public Guid? RemovalType { get; set; }
		[DataMember]
		public Guid? BaseOrder { get; set; }
	}
}
