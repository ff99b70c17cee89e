namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
	/// <summary>
	/// Disabled is 0 and is the default. Advertisement is a separate mode from paying a cost.
	/// </summary>
	public enum SkipMode
	{
		Disabled,
		CostOrFree,
		Advertisement
	}
}
