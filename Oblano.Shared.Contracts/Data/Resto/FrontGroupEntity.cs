/*
 * Node of the catalog tree that GetCatalogStructure returns. Each group holds its child groups in
 * Groups and its own products in Products, and both are serialized recursively with it.
 */
using Oblano.Shared.Data.Assortment;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Oblano.Shared.Contracts.Data.Resto {
	[DataContract]
	public class FrontGroupEntity : IGroup{
		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public bool Exportable { get; set; }

		[DataMember]
		public IEnumerable<FrontGroupEntity> Groups { get; set; }

		[DataMember]
		public IEnumerable<FrontProductEntity> Products { get; set; }

		[DataMember]
		public bool Removed { get; set; }
	}
}
