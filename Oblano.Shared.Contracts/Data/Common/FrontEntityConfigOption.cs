/*
 * One configuration entry sent to IConfigService.SetConfig: its own Id, a Ref Guid, an integer
 * Option code, and Source and Value strings.
 */
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Common {
	[DataContract]
	public class FrontEntityConfigOption {
		[DataMember]
		public Guid Ref { get; set; }
		[DataMember]
		public int Option { get; set; }

		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Source { get; set; }

		[DataMember]
		public string Value { get; set; }
	}
}
