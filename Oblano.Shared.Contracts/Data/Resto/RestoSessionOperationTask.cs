/*
 * Request for session operations, naming an optional device and an optional user plus a pincode
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	[DataContract]
	public class RestoSessionOperationTask {
		[DataMember]
		public Guid? Device { get; set; }
		[DataMember]
		public Guid? User { get; set; }
		[DataMember]
		public string Pincode { get; set; }
	}
}
