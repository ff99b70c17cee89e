using System;

namespace GalraLio
{
	/// <summary>
	/// Mirrors DateTime.Now, DateTime.UtcNow, DateTime.MinValue and DateTime.MaxValue, so the
	/// current time can be supplied by an implementation.
	/// </summary>
	public interface IDateTime
	{
		DateTime Now { get; }
		DateTime UtcNow { get; }
		DateTime MinValue { get; }
		DateTime MaxValue { get; }
	}
}
