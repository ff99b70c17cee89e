/*
 * A settings window that always opens on the General tab, with a view model that exposes sound
 * toggles, tab switching, language choice, legal texts, social links, a support mail and consent
 * revocation to UnityWeld bindings. LanguageItem wraps one supported language with its localized
 * name and icon, and passes a press on to a callback that the view model sets. Every tab change
 * goes through the Tab property, which raises SwitchPlate and the change notices for flags that
 * depend on the tab. Several actions call ReadyToClose first, so the owning window hides before
 * the follow-up work runs.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.General
{
	public class SettingsWindow : Window<SettingsWindowViewModel>
	{
		public enum Tab
		{
			General,
			Privacy,
			BeltatorTeam,
			Localization
		}

		public override WindowType Type => new GalraLio.MyGym.View.UI.WindowTypes.Settings();

		/// <summary>
		/// Resetting to General before base.Show means a reopened window starts on General,
		/// whatever tab was open last time.
		/// </summary>
		public override void Show(bool show)
		{
			if (show)
			{
				ViewModel.Tab = (int)Tab.General;
			}

			base.Show(show);
		}
	}

	[Binding]
	public class LanguageItem : System.ComponentModel.INotifyPropertyChanged
	{
		private Sprite _icon;
		private string _name;
		private Action<LocalizationLanguageItem> _onClick;
		private LocalizationLanguageItem config;

		[field: NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		[Binding]
		public Sprite Icon
		{
			get => _icon;
			set
			{
				if (Equals(_icon, value)) return;
				_icon = value;
				OnPropertyChanged(nameof(Icon));
			}
		}

		[Binding]
		public string Name
		{
			get => _name;
			set
			{
				if (string.Equals(_name, value, StringComparison.Ordinal)) return;
				_name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public Action<LocalizationLanguageItem> OnClick
		{
			get => _onClick;
			set
			{
				if (Equals(_onClick, value)) return;
				_onClick = value;
				OnPropertyChanged(nameof(OnClick));
			}
		}

		/// <summary>
		/// Name and Icon are set before any listener can subscribe, so their change notices reach
		/// no one. The icon path comes from config.iconId, and Resources.Load gives null when no
		/// sprite is at that path.
		/// </summary>
		public LanguageItem(LocalizationLanguageItem config)
		{
			this.config = config;
			Name = Loc.instance.GetLocalisationLanguageName(config);
			Icon = Resources.Load<Sprite>($"UI/LanguageIcons/{config.iconId}");
		}

		/// <summary>
		/// Hands the stored config to OnClick, and does nothing if no callback was set.
		/// </summary>
		[Binding]
		public void OnPress()
		{
			OnClick?.Invoke(config);
		}

		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}


	[Binding]
	public class SettingsWindowViewModel : WindowViewModel
	{
		[Inject]
		public LocallySavedData LocallySavedData { get; set; }

		[Inject]
		public ContactSupportRequest ContactSupportRequest { get; set; }

		[Inject]
		public ReloadGym ReloadGym { get; set; }

		[Inject]
		public AppSettings AppSettings { get; set; }

		[Inject]
		public IUserLegal UserLegal { get; set; }

		[Inject("DataTables")]
		public ILocalizationDataProvider LocalizationDataProvider { get; set; }

		[Inject]
		public LegalDataProvider LegalDataProvider { get; set; }

		[Inject]
		public IModalDialog ModalDialog { get; set; }

		[Inject]
		public QuitFromApp QuitFromApp { get; set; }

		[Inject]
		public IServerApi ServerApi { get; set; }

		[Binding]
		public event Action<string, string> LegalTextRequested;

		/// <summary>
		/// Reads and writes Sound.instance directly, so the view model keeps no copy of the
		/// setting. The change is raised only when the value actually differs.
		/// </summary>
		[Binding]
		public bool MusicOn
		{
			get => Sound.instance.MusicOn;
			set
			{
				if (MusicOn == value) return;
				Sound.instance.MusicOn = value;

				OnPropertyChanged(nameof(MusicOn));
			}
		}

		[Binding]
		public bool SoundOn
		{
			get => Sound.instance.SoundOn;
			set
			{
				if (SoundOn == value) return;
				Sound.instance.SoundOn = value;

				OnPropertyChanged(nameof(SoundOn));
			}
		}

		/// <summary>
		/// This setter has no equality check, so SwitchPlate and the Tab notice fire even when the
		/// value is unchanged. CurrentTab filters repeats itself, so its dependent notices fire
		/// only on a real change. For example, Tab = 3 makes CurrentTab Localization and sets
		/// ScrollCredits to false.
		/// </summary>
		[Binding]
		public int Tab
		{
			get { return (int)CurrentTab; }
			set
			{
				CurrentTab = (SettingsWindow.Tab)value;
				SwitchPlate?.Invoke(value);
				OnPropertyChanged(nameof(Tab));
			}
		}

		[Binding]
		public ObservableList<LanguageItem> Languages
		{
			get => _languages;
			private set
			{
				if (Equals(_languages, value)) return;
				_languages = value;
				OnPropertyChanged(nameof(Languages));
			}
		}

		[Binding]
		public event Action<int> SwitchPlate;

		[Binding]
		public string Version => $"v {Application.version}";

		[Binding]
		public string CurrentLanguage => Loc.instance.GetLocalisationLanguageName(CurrentLocalization);

		[Binding]
		public bool ScrollCredits => CurrentTab == SettingsWindow.Tab.BeltatorTeam;

		/// <summary>
		/// Reads CurrentLocalization.iconId, so it depends on Awake having set CurrentLocalization.
		/// </summary>
		[Binding]
		public Sprite CurrentLanguageFlag => Resources.Load<Sprite>($"UI/LanguageIcons/{CurrentLocalization.iconId}");

		/// <summary>
		/// Returns an empty string when there is no ProfileId; otherwise the id follows a "Player
		/// ID: " prefix.
		/// </summary>
		[Binding]
		public string PlayerId
		{
			get
			{
				var id = LocallySavedData.ProfileId;
				return id == null ? string.Empty : $"Player ID: {id}";
			}
		}

		[Binding]
		public bool IsCreditsShown => CurrentTab == SettingsWindow.Tab.BeltatorTeam;

		/// <summary>
		/// The setter raises Tab, ScrollCredits and IsCreditsShown because all three are derived
		/// from this value.
		/// </summary>
		private SettingsWindow.Tab CurrentTab
		{
			get => _currentTab;
			set
			{
				if (_currentTab == value) return;
				_currentTab = value;
				OnPropertyChanged(nameof(Tab));
				OnPropertyChanged(nameof(ScrollCredits));
				OnPropertyChanged(nameof(IsCreditsShown));
				OnPropertyChanged(nameof(CurrentTab));
			}
		}

		private LocalizationLanguageItem _currentLocalization;

		/// <summary>
		/// The setter raises CurrentLanguage and CurrentLanguageFlag because both are derived from
		/// this value.
		/// </summary>
		private LocalizationLanguageItem CurrentLocalization
		{
			get => _currentLocalization;
			set
			{
				if (Equals(_currentLocalization, value)) return;
				_currentLocalization = value;
				OnPropertyChanged(nameof(CurrentLanguage));
				OnPropertyChanged(nameof(CurrentLanguageFlag));
				OnPropertyChanged(nameof(CurrentLocalization));
			}
		}

		private ObservableList<LanguageItem> _languages = new ObservableList<LanguageItem>();
		private SettingsWindow.Tab _currentTab;

		/// <summary>
		/// Seeds the displayed language from the language Loc is currently using.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			CurrentLocalization = Loc.instance.currentLanguageInfo;
		}

		/// <summary>
		/// Closes the window first, then sends a support request whose topic uses the product name
		/// and whose greeting uses the company name.
		/// </summary>
		[Binding]
		public void OnMailToClick()
		{
			ReadyToClose();
			var topic = $"{Application.productName} improvements";
			var message = $"Hello {Application.companyName}!\n\n";
			ContactSupportRequest.Dispatch(new SupportRequest
			{
				Message = message,
				Topic = topic,
			});
		}

		/// <summary>
		/// ReadyToClose runs only after OpenAsync completes. If that call throws, the window stays
		/// open.
		/// </summary>
		[Binding]
		public async void OpenFacebookPage()
		{
			await AppOrWebsiteOpener.Facebook(AppSettings.Data.FacebookId).OpenAsync();
			ReadyToClose();
		}

		[Binding]
		public async void OpenFacebookHelpPage()
		{
			await AppOrWebsiteOpener.Facebook($"pg/{AppSettings.Data.FacebookId}/notes/").OpenAsync();
			ReadyToClose();
		}

		[Binding]
		public void OpenPrivacyPolicy()
		{
			LegalTextRequested?.Invoke("PrivacyPolicy", LegalDataProvider.PrivacyPolicy);
		}

		[Binding]
		public void OpenTermsOfUse()
		{
			LegalTextRequested?.Invoke("TermsOfUse", LegalDataProvider.TermsOfUse);
		}

		[Binding]
		public void OpenUserAgreement()
		{
		}

		[Binding]
		public async void OpenInstagramPage()
		{
			await AppOrWebsiteOpener.Instagram(AppSettings.Data.InstagramId).OpenAsync();
			ReadyToClose();
		}

		[Binding]
		public bool RevokeConsentAvailable => UserLegal.HasGivenConsentToProcessPersonalData;
		
		/// <summary>
		/// The window closes before the warning dialog is shown. The server call happens only if
		/// the user confirms, and QuitFromApp is dispatched only when the response is OK.
		/// Declining, or a failed response, leaves the app running with the window closed.
		/// </summary>
		[Binding]
		public async void RevokeConsentRequested()
		{
			ReadyToClose();
			
			var result = await ModalDialog.WarningAboutPersonalDataConsentRevoke();
			if (result)
			{
				var resp = await ServerApi.RevokePrivateDataCollectingConsent();
				if (resp.IsOk)
				{
					QuitFromApp.Dispatch(true);
				}
			}
		}
		
		/// <summary>
		/// Clearing before AddRange means repeated calls rebuild the list instead of duplicating
		/// entries. It then switches to the Localization tab to show the list.
		/// </summary>
		[Binding]
		public void ChooseLanguage()
		{
			Languages.Clear();
			Languages.AddRange(Loc.instance.allSupportedLanguages.Select(item => new LanguageItem(item)
			{
				OnClick = loc =>
				{
					// CurrentLocalization is updated first, so the General tab shows the new name
					// and flag. ReloadGym is dispatched only after SetLanguage has applied the new
					// language.
					CurrentLocalization = loc;
					Tab = (int)SettingsWindow.Tab.General;
					Loc.instance.SetLanguage(CurrentLocalization.localizationId, LocalizationDataProvider);
					ReloadGym.Dispatch();
				}
			}));

			Tab = (int)SettingsWindow.Tab.Localization;
		}

		[Binding]
		public void SwitchToGeneral()
		{
			Tab = (int)SettingsWindow.Tab.General;
		}

		[Binding]
		public void OpenGalraLioPage()
		{
			Application.OpenURL("http://gamestudio.example/");
		}
	}
}
