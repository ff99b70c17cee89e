using System.Threading.Tasks;

namespace GalraLio.MyGym.Core.Legal
{
    /// <summary>
    /// The player's legal agreements: terms of use at startup and consent to process personal data.
    /// </summary>
    public interface IUserLegal
    {
        Task<bool> TryGetConsentToProcessPersonalDataAsync();

        Task<bool> PerformStartupCheck();

        bool HasGivenConsentToProcessPersonalData { get; }
    }
}
