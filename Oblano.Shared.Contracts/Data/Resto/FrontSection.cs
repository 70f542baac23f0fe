/*
 * A section with its name and its tables as Guid-to-int pairs, declared as a plain, unattributed
 * class.
 */
using System;
using System.Collections.Generic;

namespace Oblano.Shared.Contracts.Data.Resto {
	public class FrontSection {
		public Guid Id { get; set; }
		public string Name { get; set; }
		public IEnumerable<KeyValuePair<Guid, int>> Tables { get; set; }
	}
}
