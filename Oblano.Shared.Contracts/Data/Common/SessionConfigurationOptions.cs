/*
 * Settings for opening and closing sessions automatically, read and written through
 * IConfigService.GetSessionConfig and SetSessionConfig.
 */
using System;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Common {
	[DataContract]
	public class SessionConfigurationOptions {

		[DataMember]
		public bool AutoOpen { get; set; }
		[DataMember]
		public bool AutoClose { get; set; }
		/// <summary>
		/// Hours and minutes are plain shorts, and nothing in this type limits them to clock
		/// ranges.
		/// </summary>
		[DataMember]
		public short OpenHour { get; set; }
		[DataMember]
		public short OpenMinutes { get; set; }
		[DataMember]
		public short CloseHour { get; set; }
		[DataMember]
		public short CloseMinutes { get; set; }

		[DataMember]
		public Guid Member { get; set; }
	}
}
