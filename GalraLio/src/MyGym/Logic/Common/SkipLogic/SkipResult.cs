/*
 * Outcome of a skip attempt; SkippedPartly is an alias that shares TimeReduced's value.
 */
namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
	public enum SkipResult
	{
		Failed,
		Skipped,
		TimeReduced,
		SkippedPartly = TimeReduced
	}
}
