/*
 * Three empty interfaces that add nothing to IEntity's Guid Id.
 */
namespace Oblano.Shared.Data.Organization {
	public interface ISubscription : IEntity {
	}

	public interface IStore : IEntity {
	}

	public interface IDevice : IEntity {
	}
}
