/*
 * Outcome of opening or closing a session. The class has no DataContract attribute, so the
 * serializer writes all its public properties regardless of DataMember.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	public class RestoSessionOperationTaskResult {
		[DataMember]
		public bool IsSuccessfully { get; set; }
		[DataMember]
		public Guid? ForeignSession { get; set; }
		[DataMember]
		public IEnumerable<string> Messages { get; set; }
	}
}
