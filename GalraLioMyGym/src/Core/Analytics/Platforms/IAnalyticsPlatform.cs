/*
 * Backend that the manager discovers by reflection; an InitAsync result of false leaves it out.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Strange;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public interface IAnalyticsPlatform
    {
        Task<bool> InitAsync();
    }
}
