/*
 * Strategy that takes the skip settings and time left on each call to report the skip mode and the
 * cost, and to attempt the skip asynchronously; only the attempt also takes a context tag.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Strategies
{
	public interface ISkipStrategy
	{
		Task<SkipResult> TrySkipAsync(ISkipSettings skipSettings, float timeLeft, string contextTag);
		SkipMode GetSkipMode(ISkipSettings skipSettings, float timeLeft);
		ItemPrice GetSkipCost(ISkipSettings skipSettings, float timeLeft);
	}
}
