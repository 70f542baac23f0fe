/*
 * Product kinds; EnumMember makes the serializer write member names, so renaming a member breaks
 * existing messages.
 */
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	[DataContract]
	public enum FrontProductEntityType {
		[EnumMember]
		Good = 0,
		/// <summary>
		/// Implicit values continue from Good = 0: Dish is 1, Service 2, Modifier 3.
		/// </summary>
		[EnumMember]
		Dish,
		[EnumMember]
		Service,
		[EnumMember]
		Modifier,
	}
}
