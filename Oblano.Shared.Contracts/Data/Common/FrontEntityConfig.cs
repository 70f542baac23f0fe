/*
 * Groups a set of configuration options under one Member id; IConfigService.GetConfig returns it
 * for an entity id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Common {
	[DataContract]
	public class FrontEntityConfig {
		[DataMember]
		public Guid Member { get; set; }

		[DataMember]
		public IEnumerable<FrontEntityConfigOption> Configuration { get; set; }
	}
}
