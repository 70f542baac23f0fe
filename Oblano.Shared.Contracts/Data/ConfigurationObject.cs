/*
 * Plain settings holder with no DataContract attributes; unlike ServiceDeviceConfig, its Guid
 * fields are non-nullable and cannot mark a setting as absent.
 */
using System;

namespace Oblano.Shared.Contracts.Data {
	public class ConfigurationObject {

		public Guid Discount { get; set; }
		public Guid CashPayment { get; set; }
		public Guid CashLessPayment { get; set; }
		public Guid DefaultDevice { get; set; }
		public string GuestName { get; set; }

	}
}
