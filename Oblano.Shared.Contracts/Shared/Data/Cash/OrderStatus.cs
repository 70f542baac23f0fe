namespace Oblano.Shared.Data.Cash {
	/// <summary>
	/// Where a kept document stands on its way to the front: New until the front answers.
	/// </summary>
	public enum OrderStatus {
		New = 0,
		Created,
		NotCreated,
		Paid,
	}
}
