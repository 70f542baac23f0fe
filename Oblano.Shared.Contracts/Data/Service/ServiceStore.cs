/*
 * Store level of the subscription hierarchy: a ServiceSubscription holds stores, and each store
 * holds its devices in Devices, serialized nested with it.
 */
using Oblano.Shared.Data;
using Oblano.Shared.Data.Organization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Service {
	[DataContract]
	public class ServiceStore: IStore{
		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Address { get; set; }

		[DataMember]
		public bool Removed { get; set; }

		[DataMember]
		public IEnumerable<ServiceDevice> Devices { get; set; }
	}
}
