using System;

namespace Oblano.Shared.Data {
	/// <summary>
	/// Anything kept or sent under its own id.
	/// </summary>
	public interface IEntity {
		Guid Id { get; }
	}
}
