/*
 * Implements IUserLegal without any UI: every member answers false, so consent is never reported
 * and the startup check never passes.
 */
using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Legal
{
    public class UserLegalStub : IUserLegal
    {
        public Task<bool> TryGetConsentToProcessPersonalDataAsync()
        {
            return Task.FromResult(false);
        }

        public async Task<bool> PerformStartupCheck()
        {
            return false;
        }

        public bool HasGivenConsentToProcessPersonalData => false;
    }
}
