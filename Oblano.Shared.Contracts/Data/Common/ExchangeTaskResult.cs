/*
 * Result of an exchange run: the Store it concerns, the messages gathered and whether it finished.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Common {
	[DataContract]
	public class ExchangeTaskResult {
		[DataMember]
		public Guid Store { get; set; }

		/// <summary>
		/// New instances start with an empty list to add to; DataContractSerializer builds objects
		/// without running initializers, so a deserialized instance holds only what the message
		/// carried.
		/// </summary>
		[DataMember]
		public ICollection<string> Messages { get; set; } = new List<string>();
		[DataMember]
		public bool IsCompleted { get; set; }
	}
}
