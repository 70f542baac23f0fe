namespace Oblano.Shared.Services {
	/// <summary>
	/// A service of the collector, kept once in its services registry.
	/// </summary>
	public interface IService {
	}
}
