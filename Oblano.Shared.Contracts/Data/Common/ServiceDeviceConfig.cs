/*
 * Per-device settings sent to IConfigService.SetDeviceConfig, which returns them typed as
 * IDeviceConfiguration. IConfigService registers this class with ServiceKnownType so the
 * serializer can rebuild that interface-typed value as this class. Every Guid here is nullable, so
 * each setting can be absent.
 */
using Oblano.Shared.Data.Common.Configs;
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Common {
	[DataContract]
	public class ServiceDeviceConfig: IDeviceConfiguration {
		
		[DataMember]
		public Guid? Device { get; set; }
		[DataMember]
		public Guid? Member { get; set; }
		[DataMember]
		public Guid? CashPaymentType { get; set; }
		[DataMember]
		public Guid? CashLessPaymentType { get; set; }
		[DataMember]
		public Guid? DiscountType { get; set; }
		[DataMember]
		public Guid? RemovalType { get; set; }
		[DataMember]
		public Guid? RemovalPaymentType { get; set; }
		[DataMember]
		public string GuestName { get; set; }
		[DataMember]
		public Guid? DefaultCloseTable { get; set; }
		[DataMember]
		public Guid? SelectedSection { get; set; }
	}
}
