/*
 * Empty interfaces that give two entity kinds nothing beyond IEntity's Guid Id.
 */
namespace Oblano.Shared.Data.Assortment {
	public interface IGroup : IEntity {
	}

	public interface IProduct : IEntity {
	}
}
