namespace Data.Person
{
	/// <summary>
	/// The mode of movement that the person must use to get where it is going
	/// </summary>
	public enum MovementMode
	{
		/// <summary>
		/// Moderate speed
		/// </summary>
		Walking,

		/// <summary>
		/// Quick walking
		/// </summary>
		WalkingFast,

		/// <summary>
		/// Running at a normal speed
		/// </summary>
		Running
	}
}
