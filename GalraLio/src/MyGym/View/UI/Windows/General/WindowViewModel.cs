/*
 * Base view model for windows: a Strange view that also implements INotifyPropertyChanged for
 * UnityWeld bindings. It listens to the injected network-change signal from Start to OnDestroy and
 * turns status reports into the bindable InternetUnavailable flag. On each change it calls
 * OnNetworkDisabled or OnNetworkEnabled so subclasses can react. CheckNetwork pushes the checker's
 * cached status through the same path, and Window<TViewModel, TOptions> calls it after parsing
 * options and waiting one frame.
 */
using System.ComponentModel;
using System.Diagnostics;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityWeld.Binding;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    /// <summary>
    /// Implements window behavior of basic type: ViewModel / Controller of generic window.
    /// MVVM technic used. 
    /// Tracks network availability and notifies derived windows about its changes.
    /// </summary>    
    public class WindowViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
    {
        [Inject]
        public INetworkStatusChecker NetworkStatusChecker
        {
            get
            {
                return networkStatusChecker;
            }

            set
            {
                if (Equals(networkStatusChecker, value))
                {
                    return;
                }

                networkStatusChecker = value;
                OnPropertyChanged(nameof(NetworkStatusChecker));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private INetworkStatusChecker networkStatusChecker;

        [Inject]
        public NetworkStatusChanged NetworkStatusChanged
        {
            get
            {
                return networkStatusChanged;
            }

            set
            {
                if (Equals(networkStatusChanged, value))
                {
                    return;
                }

                networkStatusChanged = value;
                OnPropertyChanged(nameof(NetworkStatusChanged));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private NetworkStatusChanged networkStatusChanged;

        /// <summary>
        /// Last status seen; starting at OK means the first non-OK report counts as a loss, while
        /// an OK report at the start changes nothing.
        /// </summary>
        private GenericNetworkStatus currentStatus = GenericNetworkStatus.OK;

        /// <summary>
        /// Gets ans sets InternetUnavailable value of model.
        /// Binded to UI.
        /// Used when network status checker reports connecion loss.
        /// </summary>
        [Binding]
        public bool InternetUnavailable
        {
            //Binded to UI
            get
            {
                return internetUnavailable;
            }

            set
            {
                if (internetUnavailable == value)
                {
                    return;
                }

                internetUnavailable = value;
                OnPropertyChanged(nameof(InternetUnavailable));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool internetUnavailable;

        /// <summary>
        /// Forces checking.
        /// </summary>
        public void CheckNetwork()
        {
            // Uses the cached status rather than a fresh check, so the result is only as recent as
            // the checker's last report.
            OnStatusChanged(NetworkStatusChecker.CachedStatus);
        }

        protected override void Start()
        {
            base.Start();
            // Null-conditional: if the signal was not injected, no listener is added and only
            // CheckNetwork can update the flag.
            NetworkStatusChanged?.AddListener(OnStatusChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the same method added in Start, so the signal stops calling this view once
            // it is destroyed.
            NetworkStatusChanged?.RemoveListener(OnStatusChanged);
        }

        void OnStatusChanged(GenericNetworkStatus status)
        {
            // Acts on transitions only. Example: OK followed by a non-OK status sets the flag and
            // calls OnNetworkDisabled once; a second non-OK status of another kind does nothing; a
            // later OK clears the flag and calls OnNetworkEnabled.
            if (currentStatus == GenericNetworkStatus.OK && status != GenericNetworkStatus.OK)
            {
                // The flag is set before the hook runs, so overrides read the new value.
                InternetUnavailable = true;             
                OnNetworkDisabled();
            }
            else if (currentStatus != GenericNetworkStatus.OK && status == GenericNetworkStatus.OK)
            {
                InternetUnavailable = false;             
                OnNetworkEnabled();
            }

            // Stored after the checks, so each call compares against the previous status.
            currentStatus = status;
        }

        /// <summary>
        /// Empty hooks for derived windows to override; they run only on a change between OK and a
        /// non-OK status.
        /// </summary>
        protected virtual void OnNetworkDisabled()
        {

        }

        protected virtual void OnNetworkEnabled()
        {

        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
