/*
 * Device entry, nested under ServiceStore.Devices and also returned as a flat list by
 * IEntityService.GetDevices; StoreId refers back to its store.
 */
using Oblano.Shared.Data;
using Oblano.Shared.Data.Organization;
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Service {
	[DataContract]
	public class ServiceDevice: IDevice {
		[DataMember]
		public Guid StoreId { get; set; }

		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public bool Removed { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool Active { get; set; }

		[DataMember]
		public long? Offset { get; set; }
	}
}
