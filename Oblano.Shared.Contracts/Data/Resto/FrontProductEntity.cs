/*
 * Product record of the front catalog, listed inside FrontGroupEntity and returned by the
 * assortment services, with its price, tax, type and barcodes.
 */
using Oblano.Shared.Data.Assortment;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {

	/// <summary>
	/// KnownType registers the FrontProductEntityType enum with the serializer alongside this
	/// contract.
	/// </summary>
	[DataContract]
	[KnownType(typeof(FrontProductEntityType))]
	public class FrontProductEntity: IProduct {
		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public float Price { get; set; }

		[DataMember]
		public bool Removed { get; set; }

		[DataMember]
		public bool Exportable { get; set; }

		[DataMember]
		public string Measure { get; set; }

		[DataMember]
		public float Quantity { get; set; }

		[DataMember]
		public bool Allowed { get; set; }

		[DataMember]
		public string Description { get; set; }

		/// <summary>
		/// Tax is decimal while Price and Quantity are float, so any arithmetic that mixes them
		/// needs an explicit conversion.
		/// </summary>
		[DataMember]
		public decimal Tax { get; set; }

		/// <summary>
		/// This property has no DataMember attribute, so it is not serialized and receivers see
		/// null.
		/// </summary>
		public string Article { get; set; }

		[DataMember]
		public FrontProductEntityType Type { get; set; }

		[DataMember]
		public IEnumerable<string> Barcodes { get; set; }
	}
}
