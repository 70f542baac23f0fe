/*
 * Plain session record pairing an Id with a waiter string.
 */
using System;

namespace Oblano.Shared.Contracts.Data.Service {
	public class CaffeSession {


		public Guid Id { get; set; }
		public string Waiter { get; set; }
	}
}
