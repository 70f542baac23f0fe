using System;

namespace Oblano.Shared.Data.Common.Configs {
	/// <summary>
	/// The front settings a cloud device's receipts are sent with; a null value is not set.
	/// </summary>
	public interface IDeviceConfiguration {
		Guid? Device { get; set; }
		Guid? Member { get; set; }
		Guid? CashPaymentType { get; set; }
		Guid? CashLessPaymentType { get; set; }
		Guid? DiscountType { get; set; }
		Guid? RemovalType { get; set; }
		Guid? RemovalPaymentType { get; set; }
		string GuestName { get; set; }
		Guid? DefaultCloseTable { get; set; }
		Guid? SelectedSection { get; set; }
	}
}
