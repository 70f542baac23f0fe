/*
 * An empty interface that declares no members of its own.
 */
namespace Oblano.Shared.Data.Common {
	public interface IOrderOperationResult {
	}
}
