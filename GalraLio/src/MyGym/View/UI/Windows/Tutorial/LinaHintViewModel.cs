/*
 * View models and a pop-up window for hint text, bound through UnityWeld. Every setter returns
 * early on an unchanged value and otherwise raises OnPropertyChanged, so bound views update only
 * on real changes. LinaModalHintWindow copies its options into the modal view model, looking up
 * header and message ids once, while LinaHintViewModel looks its message up on every read.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
	[Binding]
	public class LinaHintViewModel : WindowViewModel
	{
		[Binding]
		public string Message
		{
			// Message is computed, not stored: a null id yields the three-dot placeholder,
			// otherwise the id is looked up on each read, which is why the MessageLocId setter
			// also raises a change for Message.
			get { return MessageLocId != null ? Loc.Get(MessageLocId) : "..."; }
		}

		private bool rightAlignment;

		[Binding]
		public bool RightAlignment
		{
			get { return rightAlignment; }

			set
			{
				if (rightAlignment == value)
					return;

				this.rightAlignment = value;
				OnPropertyChanged("RightAlignment");
			}
		}

		private string messageLocId;

		public string MessageLocId
		{
			get { return messageLocId; }

			set
			{
				// Equal ids, including both being null, return early and raise no notification.
				if (String.Equals(messageLocId, value, StringComparison.InvariantCulture))
					return;

				this.messageLocId = value;
				OnPropertyChanged("Message");
				OnPropertyChanged("MessageLocId");
			}
		}
	}

	[Binding]
	public class LinaModalHintViewModel : WindowViewModel
	{
		/// <summary>
		/// Header and message show the placeholder until ParseOptions assigns them.
		/// </summary>
		private string header = "...";

		[Binding]
		public string Header
		{
			get { return header; }

			set
			{
				if (String.Equals(header, value, StringComparison.InvariantCulture))
					return;

				this.header = value;
				OnPropertyChanged("Header");
			}
		}

		private string message = "...";

		[Binding]
		public string Message
		{
			get { return message; }

			set
			{
				if (String.Equals(message, value, StringComparison.InvariantCulture))
					return;

				this.message = value;
				OnPropertyChanged("Message");
			}
		}

		private bool showOkButton;
		
		[Binding]
		public bool ShowOkButton
		{
			get { return showOkButton; }
			
			set
			{
				if (showOkButton == value)
					return;
				
				showOkButton = value;
				OnPropertyChanged("ShowOkButton");
			}
		}
	}

	public class LinaModalHintWindow : Window<LinaModalHintViewModel, LinaModalHintWindowOptions>
	{
		public override WindowType Type
		{
			// A new WindowTypes.LinaModalHint instance is returned on each read.
			get { return new WindowTypes.LinaModalHint(); }
		}

		public override bool IsPopUp
		{
			get { return true; }
		}

		protected override LinaModalHintWindowOptions DefaultOptions
		{
			get
			{
				// Defaults leave every option false or null: no modal mode, no OK button and null
				// ids.
				return new LinaModalHintWindowOptions();
			}
		}

		protected override void ParseOptions(LinaModalHintWindowOptions options)
		{
			if (options.ModalMode)
			{
				// Modal mode is only switched on here; a false option leaves the HUD flag as it
				// already was.
				guiRoot.hud.modalMode = true;
			}
			
			// Values go through the view model setters, so reopening with identical text raises no
			// notifications.
			ViewModel.Header = Loc.Get(options.HeaderLocId);
			ViewModel.Message = Loc.Get(options.MessageLocId);
			ViewModel.ShowOkButton = options.ShowOkButton;
		}
	}

	public class LinaModalHintWindowOptions : IWindowOptions
	{
		public bool ModalMode { get; set; }
		public string HeaderLocId { get; set; }
		public string MessageLocId { get; set; }
		public bool ShowOkButton { get; set; }
	}
}
