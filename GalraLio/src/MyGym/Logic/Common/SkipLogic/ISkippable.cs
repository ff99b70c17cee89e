/*
 * A timed process that can be skipped: it exposes a context tag, the current skip mode, the
 * settings and the cost, plus TrySkipAsync, whose optional settings argument defaults to null.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;

namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
	public interface ISkippable : ITimedProcess
	{
		string SkipContextTag { get; }
		SkipMode SkipMode { get; }
		ISkipSettings SkipSettings { get; set; }
		ItemPrice SkipCost { get; }

		Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null);
	}
}
