using System;

namespace GalraLio
{
	/// <summary>
	/// Mirrors DateTime.Now and DateTime.UtcNow, so the current time can be supplied by an
	/// implementation.
	/// </summary>
	public interface IDateTime
	{
		DateTime Now { get; }
		DateTime UtcNow { get; }
	}
}
