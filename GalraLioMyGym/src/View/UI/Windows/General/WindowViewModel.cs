/*
 * Base view model for windows. It raises PropertyChanged for bindings, tracks network status to
 * set InternetUnavailable, and tells its window to close. Start subscribes to NetworkStatusChanged
 * and OnDestroy unsubscribes, while CheckNetwork feeds the checker's cached status through the
 * same handler. ReadyToClose raises Close, which the owning Window<TViewModel> handles by hiding,
 * and then marks IsClosed.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.View.UI.Windows.General
{
	public class WindowViewModel : strange.extensions.mediation.impl.View, INotifyPropertyChanged
	{
		private INetworkStatusChecker _networkStatusChecker;
		private NetworkStatusChanged _networkStatusChanged;
		private bool _internetUnavailable;
		private bool _isClosed;
		/// <summary>
		/// Starting at OK means the first non-OK status counts as a drop.
		/// </summary>
		private GenericNetworkStatus _currentStatus = GenericNetworkStatus.OK;

		[Inject]
		public INetworkStatusChecker NetworkStatusChecker
		{
			get => _networkStatusChecker;
			set
			{
				if (Equals(_networkStatusChecker, value)) return;
				_networkStatusChecker = value;
				OnPropertyChanged(nameof(NetworkStatusChecker));
			}
		}

		[Inject]
		public NetworkStatusChanged NetworkStatusChanged
		{
			get => _networkStatusChanged;
			set
			{
				if (Equals(_networkStatusChanged, value)) return;
				_networkStatusChanged = value;
				OnPropertyChanged(nameof(NetworkStatusChanged));
			}
		}

		[UnityWeld.Binding.BindingAttribute]
		public bool InternetUnavailable
		{
			get => _internetUnavailable;
			set
			{
				if (_internetUnavailable == value) return;
				_internetUnavailable = value;
				OnPropertyChanged(nameof(InternetUnavailable));
			}
		}

		/// <summary>
		/// The empty initial delegate lets ReadyToClose invoke Close without a null check, even
		/// when no window has subscribed.
		/// </summary>
		public event Action Close = () => { };

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool IsClosed
		{
			get => _isClosed;
			set
			{
				if (_isClosed == value) return;
				_isClosed = value;
				OnPropertyChanged(nameof(IsClosed));
			}
		}

		public void CheckNetwork()
		{
			OnStatusChanged(NetworkStatusChecker.CachedStatus);
		}

		protected override void Start()
		{
			base.Start();
			NetworkStatusChanged?.AddListener(OnStatusChanged);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			NetworkStatusChanged?.RemoveListener(OnStatusChanged);
		}

		/// <summary>
		/// Only a change between OK and non-OK triggers the hooks. A move from OK to X sets
		/// InternetUnavailable and calls OnNetworkDisabled. A move from X to another non-OK status
		/// Y only records Y. A move from Y back to OK clears the flag and calls OnNetworkEnabled.
		/// </summary>
		private void OnStatusChanged(GenericNetworkStatus status)
		{
			if (_currentStatus == GenericNetworkStatus.OK && status != GenericNetworkStatus.OK)
			{
				InternetUnavailable = true;
				OnNetworkDisabled();
			}
			else if (_currentStatus != GenericNetworkStatus.OK && status == GenericNetworkStatus.OK)
			{
				InternetUnavailable = false;
				OnNetworkEnabled();
			}

			_currentStatus = status;
		}

		protected virtual void OnNetworkDisabled()
		{
		}

		protected virtual void OnNetworkEnabled()
		{
		}
		
		/// <summary>
		/// Close handlers run before IsClosed is set, so they still see it as false.
		/// </summary>
		protected void ReadyToClose()
		{
			Close();
			IsClosed = true;
		}

		/// <summary>
		/// When no name is passed, CallerMemberName fills in the calling member's name.
		/// </summary>
		public virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
    }
}
