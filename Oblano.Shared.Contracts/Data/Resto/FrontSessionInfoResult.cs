/*
 * Session status returned by GetCaffeSessionInfo: whether a session is open, its number, the
 * register and opener names, and the opening time.
 */
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	[DataContract]
	public class FrontSessionInfoResult {
		[DataMember]
		public bool IsOpened { get; set; }
		[DataMember]
		public int Number { get; set; }
		[DataMember]
		public string CashRegisterName { get; set; }
		[DataMember]
		public string OpenMemberName { get; set; }
		/// <summary>
		/// Opened is non-nullable, so a result with no open session still carries a DateTime value.
		/// </summary>
		[DataMember]
		public DateTime Opened { get; set; }
	}
}
