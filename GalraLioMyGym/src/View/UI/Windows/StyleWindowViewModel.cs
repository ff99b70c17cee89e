/*
 * Fills a style summary window for the club room with data from the room, equipment, shop and
 * player-profile managers. Start runs the base start, then Refresh, then decides whether decor can
 * be offered. Refresh reads the club's style points and level, its size, its expansion style
 * points, and the count and style sum of idle decor items, and writes them to bindable properties.
 * ShowDecor opens the shop on its Decor category. ShowExpand closes this window and starts
 * expanding the club room.
 */
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
	[Binding]
	public class StyleWindowViewModel : WindowViewModel
	{
		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }

		[Inject]
		public Logic.PlayerProfile.IPlayerProfileManager PlayerProfile 
		{ 
			get => _playerProfile;
			set
			{
				if (Equals(_playerProfile, value))
				{
					return;
				}

				_playerProfile = value;
				OnPropertyChanged("PlayerProfile");
			}
		}
		[Inject]
		public Logic.Rooms.Facade.IRoomManager RoomManager { get; set; }

		[Inject]
		public Logic.Estate.Facade.IEquipmentManager EquipmentManager { get; set; }

		[Inject]
		public Logic.Shop.Facade.ShoppingProvider Shop { get; set; }

		/// <summary>
		/// Private setter: it is written only in Start, from shop data and the player's level.
		/// </summary>
		[Binding]
		public bool IsDecorAvailable
		{
			get
			{
				return _isDecorAvailable;
			}

			private set
			{
				if (_isDecorAvailable == value)
				{
					return;
				}

				_isDecorAvailable = value;
				OnPropertyChanged("IsDecorAvailable");
			}
		}
		[Binding]
		public int StyleLevel
		{
			get
			{
				return _styleLevel;
			}

			set
			{
				if (_styleLevel == value)
				{
					return;
				}

				_styleLevel = value;
				OnPropertyChanged("StyleLevel");
			}
		}

		/// <summary>
		/// Fraction of normal style points earned toward the maximum, as set by Refresh. For
		/// example, 30 of 120 gives 0.25.
		/// </summary>
		[Binding]
		public float StyleSlider
		{
			get
			{
				return _styleSlider;
			}

			set
			{
				if (_styleSlider == value)
				{
					return;
				}

				_styleSlider = value;
				OnPropertyChanged("StyleSlider");
			}
		}
		[Binding]
		public string StyleValue
		{
			get
			{
				return _styleValue;
			}

			set
			{
				if (string.Equals(_styleValue, value))
				{
					return;
				}

				_styleValue = value;
				OnPropertyChanged("StyleValue");
			}
		}
		[Binding]
		public string GymSizeText
		{
			get
			{
				return _gymSizeText;
			}

			set
			{
				if (string.Equals(_gymSizeText, value))
				{
					return;
				}

				_gymSizeText = value;
				OnPropertyChanged("GymSizeText");
			}
		}
		[Binding]
		public int GymSizeStylePoints
		{
			get
			{
				return _gymSizeStylePoints;
			}

			set
			{
				if (_gymSizeStylePoints == value)
				{
					return;
				}

				_gymSizeStylePoints = value;
				OnPropertyChanged("GymSizeStylePoints");
			}
		}
		[Binding]
		public string DecorsCountText
		{
			get
			{
				return _decorsCountText;
			}

			set
			{
				if (string.Equals(_decorsCountText, value))
				{
					return;
				}

				_decorsCountText = value;
				OnPropertyChanged("DecorsCountText");
			}
		}
		[Binding]
		public int DecorPoints
		{
			get
			{
				return _decorPoints;
			}

			set
			{
				if (_decorPoints == value)
				{
					return;
				}

				_decorPoints = value;
				OnPropertyChanged("DecorPoints");
			}
		}

		/// <summary>
		/// Opens the shop window through the options request, with the decor category preselected.
		/// </summary>
		[Binding]
		public void ShowDecor()
		{
			WindowWithOptionsRequest.Dispatch(new WindowTypes.XShop(),new ShopWindowOptions()
			{
				Category = ShopItemType.Decor
			});
		}

		/// <summary>
		/// Hides the current window before starting the expansion. The expansion needs a
		/// BasePresenter in the scene that carries an IClubInteractionProvider component on the
		/// same GameObject; if there is none, the chained calls throw.
		/// </summary>
		[Binding]
		public void ShowExpand()
		{
			WindowHideRequest.Dispatch();
			var clubInteractionProvider = UnityEngine.GameObject.FindObjectOfType<GalraLio.MyGym.Presentation.Base.BasePresenter>().GetComponent<GalraLio.MyGym.Presentation.Providers.IClubInteractionProvider>();
			clubInteractionProvider.GetRoomOfType(MyGym.Data.Room.RoomType.Club).StartExpand();
		}

		/// <summary>
		/// Refresh runs first and IsDecorAvailable is computed afterwards. Decor counts as
		/// available when the lowest level requirement among the default shop's decor items is at
		/// most the player's level; for example, a lowest requirement of 5 at level 4 gives false.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			Refresh();
			IsDecorAvailable = Shop.DefaultShop.GetItems<Logic.Shop.Items.DecorShopItem>().Min(item => item.Estate.levelRequirement) <= PlayerProfile.level;
		}

		/// <summary>
		/// Recomputes every style property from the current manager state and can be called again
		/// whenever that state changes.
		/// </summary>
		public void Refresh()
		{
			var roomCapacity = RoomManager.RoomCapacity;

			var clubStyleExp = roomCapacity
				.GetNormalStylePoints(RoomType.Club);
			var clubStyleExpMax = roomCapacity
				.GetNormalStylePointsMax(RoomType.Club);

			var isMaxStyle = roomCapacity
				.IsMaxStyleLevel(RoomType.Club);

			// The level comes from total style points, while the slider and text below use normal
			// style points only.
			var styleLevel = roomCapacity.GetStyleLevel(roomCapacity.GetTotalStylePoints(RoomType.Club));
			StyleLevel = styleLevel;
			// Multiplying by 1f makes this a float division. A zero maximum gives NaN or Infinity
			// instead of an exception.
			StyleSlider = (clubStyleExp * 1f) / clubStyleExpMax;
			if (isMaxStyle)
			{
				// At the maximum level the text shows "MAX" in place of a count; otherwise it
				// shows something like "30/120".
				StyleValue = "MAX";
			}
			else
			{
				StyleValue = $"{clubStyleExp}/{clubStyleExpMax}";
			}

			var clubSize = RoomManager.Get<ClubRoom>().SizeInCells;
			GymSizeText = MyGym.Data.Loc.Get("styleWindowCurrentGymSize", clubSize);

			var clubExpandPoints = roomCapacity.GetTotalExpandStylePoints(RoomType.Club);
			GymSizeStylePoints = clubExpandPoints;


			// Counts only decor items whose state is Idle. The next statement uses the same
			// filter, so two idle decors with style 5 and 10 give a count of 2 and 15 points.
			var decorCount = EquipmentManager.Equipments.Count(i => i.Value.estateType.itemType == MyGym.Data.Estate.EstateType.Subtype.Decor && i.Value.state == MyGym.Data.Estate.EquipmentState.Idle);
			DecorsCountText = MyGym.Data.Loc.Get("styleWindowCurrentDecors", decorCount);

			var decorPoints = EquipmentManager.Equipments.Where(i => i.Value.estateType.itemType == MyGym.Data.Estate.EstateType.Subtype.Decor && i.Value.state == MyGym.Data.Estate.EquipmentState.Idle).Sum(i => i.Value.estateType.style);
			DecorPoints = decorPoints;

		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Logic.PlayerProfile.IPlayerProfileManager _playerProfile;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _isDecorAvailable;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _styleLevel;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private float _styleSlider;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _styleValue;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _gymSizeText;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _gymSizeStylePoints;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _decorsCountText;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int _decorPoints;
	}
}
