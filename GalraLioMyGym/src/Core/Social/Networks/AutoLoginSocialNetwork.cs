/*
 * Base for networks that log in at startup. It keeps two PlayerPrefs entries per network type:
 * whether a login has ever succeeded, and how many forced startup attempts remain. TryLoginAsync
 * wraps the subclass login and chooses silent mode after an earlier success. It then records the
 * success or spends one attempt, and SignOut refills the attempts.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
    public abstract class AutoLoginSocialNetwork : SocialNetwork
    {
        /// <summary>
        /// The keys include the network type, such as "GooglePlayWasConnected", so each network
        /// keeps its own entries.
        /// </summary>
        private string WasConnectedKey => $"{Type}WasConnected";
        private string ConnectionAttemptKey => $"{Type}Attempts";

        protected virtual int ConnectionAttemptsCount => 3;

        /// <summary>
        /// With the default count of 3, three failed logins without any earlier success turn
        /// auto-login off until SignOut resets the count.
        /// </summary>
        public sealed override bool AutoLogin => WasConnected || ForceStartUpLoginsAttempts > 0;
        public override bool LoginAsynchronously => WasConnected;

        private bool WasConnected
        {
            get => PlayerPrefs.GetString(WasConnectedKey) == bool.TrueString;
            set => PlayerPrefs.SetString(WasConnectedKey, value.ToString());
        }

        private int ForceStartUpLoginsAttempts
        {
            get
            {
                if (!PlayerPrefs.HasKey(ConnectionAttemptKey))
                {
                    return ConnectionAttemptsCount;
                }

                return PlayerPrefs.GetInt(ConnectionAttemptKey);
            }
            set => PlayerPrefs.SetInt(ConnectionAttemptKey, value);
        }

        protected sealed override async Task<bool> TryLoginAsync()
        {
            var silentLogin = WasConnected;

            var result = await TryLoginAsyncInternal(silentLogin);

            if (result)
            {
                WasConnected = true;
            }
            else
            {
                ForceStartUpLoginsAttempts--;
            }

            return result;
        }

        protected abstract Task<bool> TryLoginAsyncInternal(bool silentLogin);

        public override void SignOut()
        {
            base.SignOut();
            ForceStartUpLoginsAttempts = ConnectionAttemptsCount;
        }
    }
}
