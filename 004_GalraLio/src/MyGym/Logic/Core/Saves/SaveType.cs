namespace GalraLio.MyGym.Logic.Core.Saves
{
	/// <summary>
	/// OnThisFrame is 0 and is the default save timing.
	/// </summary>
	public enum SaveType
	{
		OnThisFrame,
		Soon,
		Immediate,
		/// <summary>Part of a series of changes; written with the next frame check like Soon.</summary>
		InBatch
	}
}
