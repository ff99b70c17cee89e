namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
	/// <summary>
	/// Disabled is 0 and is the default. Advertisement is a separate mode from paying a cost.
	/// </summary>
	public enum SkipMode
	{
		Disabled,
		CostOrFree,
		Advertisement,
		/// <summary>Nothing to wait for, so nothing to skip.</summary>
		Immediate,
		None = Disabled,
		OFF = Disabled,
		Unable = Disabled
	}
}
