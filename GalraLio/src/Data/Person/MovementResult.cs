namespace Data.Person
{
	/// <summary>
	/// The result of a movement operation applied to a person.
	/// </summary>
	public enum MovementResult
	{
		/// <summary>
		/// The movement operation has failed, the reason could be an invalid person, or destination
		/// </summary>
		Failed,

		/// <summary>
		/// Movement complete - context driven
		/// </summary>
		Complete,

		/// <summary>
		/// Someone stopped the movement
		/// </summary>
		Stopped,

		/// <summary>
		/// Destination changed midway
		/// </summary>
		UpdatedDestination
	}
}
