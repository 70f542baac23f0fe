/*
 * Top of the subscription, store and device hierarchy returned by IEntityService.GetSubscriptions,
 * carrying a Token Guid and Active and Removed flags; IConfigService.AddSubscription and
 * UpdateSubscription also take a token Guid.
 */
using Oblano.Shared.Data;
using Oblano.Shared.Data.Organization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Service {
	[DataContract]
	public class ServiceSubscription: ISubscription {
		[DataMember]
		public bool Active { get; set; }

		[DataMember]
		public Guid Token { get; set; }

		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool Removed { get; set; }

		[DataMember]
		public IEnumerable<ServiceStore> Stores { get; set; }
	}
}
