/*
 * Minimal result contract holding only a completion flag, false by default.
 */
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Common {
	[DataContract]
	public class TaskResult {
		[DataMember]
		public bool Complete { get; set; }
	}
}
