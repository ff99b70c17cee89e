/*
 * Drives one reusable pop-up for many confirmation cases: missing resources, sportsmen, coins or
 * bucks, buying, selling, painting, rewards, full storage and free-form messages. Each public On*
 * method first calls DisableAll, then shows the window and turns on only the elements its case
 * needs. DisableAll hides every direct child, clears texts and both callbacks, and resets the
 * current type. Callers therefore have to assign OnConfirm and OnCancel after calling an On*
 * method, or DisableAll wipes them. The confirm, cancel and Escape paths, and the hide callback,
 * each clear callbacks before running one, so a single action does not fire a callback twice.
 */
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Shop;
using GalraLio.MyGym.View.Worlds;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
	[AddComponentMenu("Kingdom/View/UI/Confirm Window")]
	public class ConfirmWnd : UIBaseView 
	{
		/// <summary>
		/// Exposed through CurType. Each On* method sets one value at its end, except
		/// On3dObjectConfirm, which keeps the Invalid set by DisableAll. OnConfirmClick reads it to
		/// decide when to hide.
		/// </summary>
		public enum ConfirmTypes
		{
			Invalid = 0,
			CantExpand,
			ResourceNE,
			Paint,
			Sell,
			Buy,
			MoneyNE,
			Reward,
			StorageNE,
			Custom
		}

		/// <summary>
		/// Component of the preview built in Awake under wallFloorIcon. OnBuyWallFloorConfirm only
		/// activates that element and does not change what the preview shows.
		/// </summary>
		[HideInInspector]
		public ShopScrollViewItemWallFloor wallFloorHasPaint;

		public GameObject wallFloorPrefab;

		/// <summary>
		/// Both callbacks are cleared by DisableAll, and each click handler clears both before
		/// invoking its own.
		/// </summary>
		public System.Action OnCancel = null;
		public System.Action OnConfirm = null;

		ConfirmTypes curType = ConfirmTypes.Invalid;

        /// <summary>
        /// Write-only shortcuts that forward to genericView elements by string name, so these names
        /// have to match the elements in the window.
        /// </summary>
        bool btnOkOn { set { this.genericView.SetActive("btnConfirm", value); } }
		bool btnCancelOn { set { this.genericView.SetActive("btnCancel", value); } }
		bool btnCoinsOn { set { this.genericView.SetActive("btnCoins", value); } }
		bool btnBucksOn { set { this.genericView.SetActive("btnBucks", value); } }
		string btnConfirmText { set { this.genericView.SetText("btnConfirmText", value); } }
		string btnCancelText { set { this.genericView.SetText("btnCancelText", value); } }
		string header { set { this.genericView.SetText("header", value); } }
		string description { set { this.genericView.SetText("description", value); } }
		bool bucksIcon { set { this.genericView.SetActive("BucksIcon", value); } }
		string bucksText { set { this.genericView.SetText("Bucks_Text", value); } }

        /// <summary>
        /// Looked up by name on every access.
        /// </summary>
        GameObject object3d { get { return this.genericView.GetGameObject("object3d"); } }

		public ConfirmTypes CurType { get { return curType; } }

		protected void Awake()
		{
			// Runs the base Awake before the genericView lookups below.
			base.Awake();

			Transform wallFloorIcon = this.genericView.GetTransform("wallFloorIcon");
			GameObject wallFloorObject = UIBaseView.InstantiatePrefab(wallFloorPrefab, wallFloorIcon, "WallFloor", 0.6f);
			wallFloorHasPaint = wallFloorObject.GetComponent<ShopScrollViewItemWallFloor>();

            this.genericView.SetButtonCallback("btnCancel", this.OnCancelClick);
            this.genericView.SetButtonCallback("btnConfirm", this.OnConfirmClick);

			// Hiding the window in any other way counts as a cancel. The callback is cleared before
			// it runs, so it fires at most once per showing.
			OnHide_Callback = ()=>{
				if(OnCancel != null)
				{
					System.Action cached = OnCancel;
					OnCancel = null;
					cached();
				}
			};
		}

		public override WindowTypes Type
		{
			get { return WindowTypes.PopUp; }
		}

		/// <summary>
		/// Resets the window to a blank state shared by all On* methods. Every direct child is
		/// deactivated, then header, description, the icons container (with its children hidden)
		/// and Bucks_Text are switched back on. levelInfo stays off, the cancel text returns to the
		/// localized idCancel, and both callbacks and curType are cleared.
		/// </summary>
		void DisableAll()
		{
			for(int i = 0;i < transform.childCount;++i)
				transform.GetChild(i).gameObject.SetActive(false);

			btnCoinsOn = false;
			btnBucksOn = false;
			btnConfirmText = string.Empty;
			btnCancelOn = false;
			header = string.Empty;
			description = string.Empty;

            this.genericView.SetActive("header", true);
            this.genericView.SetActive("description", true);

            this.genericView.SetActive("icons", true);
            this.genericView.HideChildren("icons");

            this.genericView.SetActive("Bucks_Text", true);
            this.genericView.SetActive("levelInfo", false);

			btnCancelText = Data.Loc.Get("idCancel");
			OnConfirm = null;
			OnCancel = null;
			curType = ConfirmTypes.Invalid;

			bucksIcon = false;
			bucksText = string.Empty;
		}

		public void OnCantExpandConfirm(int needLevel)
		{
			DisableAll();
			this.Show();

			header = Data.Loc.Get("expandUnavailableHeader");

			// A level above zero picks the unlock-at-level message, and zero or less picks the
			// max-expansion message. levelInfoText still shows the number in both cases, so 0
			// shows "0".
			if (needLevel > 0)
				description = Data.Loc.Get("expandAvailableAtLevelMessage");
			else
				description = Data.Loc.Get("expandAtMaxExpandLevelMessage");

            this.genericView.SetActive("levelInfo", true);

            this.genericView.SetText("levelInfoText", needLevel.ToString());

            this.genericView.SetActive("expandIcon", true);
			// Only a close button is shown; there is no cancel button.
			this.btnOkOn = true;
			this.btnConfirmText = Data.Loc.Get("idClose");

			this.curType = ConfirmTypes.CantExpand;
		}

		/// <summary>
		/// Wraps one sportsman of the given type as a one-element list with count 1 and reuses the
		/// list overload.
		/// </summary>
		public void OnNeedSportsmen(Data.Person.SportsmanType type, int bucksPrice)
		{
			GalraLio.MyGym.Data.Sport.SportsmanCostUnit[] members = new GalraLio.MyGym.Data.Sport.SportsmanCostUnit[1];
			members[0].sportsmanType = type;
			members[0].count = 1;
			OnNeedSportsmen(members, bucksPrice);
		}

		public void OnNeedSportsmen(GalraLio.MyGym.Data.Sport.SportsmanCostUnit[] members, int bucksPrice)
		{
			DisableAll();
			this.Show();

			this.header = Data.Loc.Get("laneQuestNotEnoughSportsmans");

			// Slots res0 to res3 of the needResources sub-view are hidden first, then one slot is
			// filled per entry; entries past the fourth are dropped.
			UIGenericView needResources = this.genericView.IsolateSubView("needResources");
			needResources.HideItems();

			SportsmenIconsList icons = SingletonResource<GUICollections>.instance.sportsmenIcons;

			int count = 0;
			foreach(GalraLio.MyGym.Data.Sport.SportsmanCostUnit item in members)
			{
				string resbaseName			= "res" + count.ToString();
				string resIconName			= "res" + count.ToString() + "_icon";
				string resTextName			= "res" + count.ToString() + "_text";

				needResources.SetActive(resbaseName, true);
				needResources.SetActive(resIconName, true);
				needResources.SetActive(resTextName, true);

				// The icon list is indexed by the enum's numeric value, so its order has to follow
				// SportsmanType.
				needResources.SetSprite(resIconName, icons.items[(int)item.sportsmanType].sprite);
				needResources.SetText(resTextName, item.count.ToString());

				if(++count >= 4)
					break;
			}

			btnOkOn = true;
			btnBucksOn = true;
			btnCancelOn = true;
			// The confirm button shows bucksPrice next to the bucks icon, alongside a cancel
			// button.
			btnConfirmText = bucksPrice.ToString();

			curType = ConfirmTypes.ResourceNE;
		}

		/// <summary>
		/// Builds the same layout as OnNeedResources, then switches the confirm button to a bucks
		/// amount and adds cancel. It has to come after OnNeedResources, because that call resets
		/// the buttons.
		/// </summary>
		public void OnNeedResources2(Data.Cost cost, int bucksExtra)
		{
			OnNeedResources(cost);

			btnBucksOn = true;
			btnCancelOn = true;
			btnConfirmText = bucksExtra.ToString();
		}

		public void OnNeedResources(Data.Cost price)
		{
			DisableAll();
			this.Show();

			header = Data.Loc.Get("confirmNotEnoughRes");

			UIGenericView needResources = this.genericView.IsolateSubView("needResources");
			needResources.HideItems();

			StorageIconsList icons = SingletonResource<GUICollections>.instance.storageIcons;

			int count = 0;
			// When the cost has coins, they take slot res0, leaving three slots for resources. For
			// example, coins plus five resources puts coins in res0 and the first three resources
			// in res1 to res3, then the loop breaks at a count of 4.
			if (price.type == Cost.CostType.ResourcesAndCoins || price.type == Cost.CostType.CoinsOnly)
			{
				string resbaseName			= "res" + count.ToString();
				string resIconName			= "res" + count.ToString() + "_icon";
				string resTextName			= "res" + count.ToString() + "_text";

				needResources.SetActive(resbaseName, true);
				needResources.SetActive(resIconName, true);
				needResources.SetActive(resTextName, true);

				needResources.SetSprite(resIconName, SingletonResource<GUICollections>.instance.GetSpriteCoins());
				needResources.SetText(resTextName, price.value.ToString());
				++count;
			}

			foreach(var item in price.resources)
			{
				string resbaseName			= "res" + count.ToString();
				string resIconName			= "res" + count.ToString() + "_icon";
				string resTextName			= "res" + count.ToString() + "_text";

				needResources.SetActive(resbaseName, true);
				needResources.SetActive(resIconName, true);
				needResources.SetActive(resTextName, true);

				// Resource icons are indexed by the key's numeric value.
				needResources.SetSprite(resIconName, icons.items[(int)item.Key].sprite);
				needResources.SetText(resTextName, item.Value.ToString());

				if(++count >= 4)
					break;
			}

			btnOkOn = true;
			btnConfirmText = Data.Loc.Get("idOk");

			curType = ConfirmTypes.ResourceNE;
		}

		public void OnBuyWallFloorConfirm(InteriorShopItem item)
		{
			DisableAll();
			this.Show();

			btnOkOn = true;
			btnCancelOn = true;

			header = Data.Loc.Get("confirmDoYouLikeColors");
			description = Data.Loc.Get("confirmletsPaintGym");

			// Reveals the wall/floor preview instantiated in Awake.
			this.genericView.SetActive("wallFloorIcon", true);

			SetPrice(item.Cost);

			curType = ConfirmTypes.Paint;
		}

		/// <summary>
		/// Parents the given object under object3d after detaching any earlier children.
		/// DetachChildren only unparents those children and leaves them in the scene. curType stays
		/// Invalid for this case.
		/// </summary>
		public void On3dObjectConfirm(string header, string message, GameObject go)
		{
			DisableAll();
			this.Show();

			btnOkOn = true;
			btnCancelOn = true;
			btnConfirmText = Data.Loc.Get("idOk");
			this.header = header;
			this.description = message;

			this.genericView.SetActive("3d", true);
			object3d.transform.DetachChildren();
			go.transform.parent = object3d.transform;
		}

		public void OnSellConfirm(Cost price, string header, string message)
		{
			DisableAll();
			this.Show();

			this.header = header;
			this.description = message;

			this.genericView.SetActive("sellIcon", true);

			SetPrice(price);

			curType = ConfirmTypes.Sell;
		}

		public void OnBuyConfirm(Cost price, string header, string message, Sprite customIcon=null)
		{
			DisableAll();
			this.Show();

			this.header = header;
			this.description = message;

			// Icon priority is a custom sprite first, else coins for CoinsOnly, else bucks for
			// BucksOnly or ResourcesAndCoins. Any other type logs an error and shows no icon,
			// though SetPrice still runs.
			if (customIcon != null)
			{
				this.genericView.SetActive("customIcon", true);
				this.genericView.GetComponent<Image>("customIcon").sprite = customIcon;
			}
			else if (price.type == Cost.CostType.CoinsOnly)
			{
				this.genericView.SetActive("coinsIcon", true);
			}
			else if (price.type == Cost.CostType.BucksOnly || price.type == Cost.CostType.ResourcesAndCoins)
			{
				this.genericView.SetActive("bucksIcon", true);
			}
			else
				Debug.LogError("Wrong price type " + price.type);

			SetPrice(price);

			curType = ConfirmTypes.Buy;
		}

		public void OnNeedMoney(Cost price)
		{
			// A resources-only cost is handed to OnNeedResources unchanged, so the window ends up
			// as ResourceNE rather than MoneyNE.
			if (price.type == Cost.CostType.ResourcesOnly)
			{
				OnNeedResources(price);
				return;
			}

			DisableAll();
			this.Show();

			if (price.type == Cost.CostType.CoinsOnly)
			{
				header = Data.Loc.Get("confirmNotEnoughCoins");
				description = Data.Loc.Get("confirmMoreCoins");
                
                this.genericView.SetActive("coinsIcon", true);
            }
			else if (price.type == Cost.CostType.BucksOnly || price.type == Cost.CostType.ResourcesAndCoins)
			{
				header = Data.Loc.Get("confirmNotEnoughBucks");
				description = Data.Loc.Get("confirmMoreBucks");

                this.genericView.SetActive("bucksIcon", true);
            }
			else
				Debug.LogError("Wrong price type " + price.type);

			btnOkOn = true;
			btnCancelOn = true;
			btnConfirmText = Data.Loc.Get("idAdd");

			curType = ConfirmTypes.MoneyNE;
		}

		/// <summary>
		/// Shows both buttons and puts the price value on confirm. The coin icon appears only for
		/// CoinsOnly and the bucks icon only for BucksOnly, so other cost types show the bare
		/// number.
		/// </summary>
		void SetPrice(Cost price)
		{
			btnOkOn = true;
			btnCancelOn = true;

			btnCoinsOn = price.type == Cost.CostType.CoinsOnly;
			btnBucksOn = price.type == Cost.CostType.BucksOnly;

			btnConfirmText = price.value.ToString();
		}

		/// <summary>
		/// The reward amount appears next to the bucks icon in the body, and there is no cancel
		/// button.
		/// </summary>
		public void OnAdReward(int count)
		{
			DisableAll();
			this.Show();

			this.genericView.SetActive("adIcon", true);
			header = Data.Loc.Get("confirmThankYou");
			description = Data.Loc.Get("confirmCollectReward");
			btnOkOn = true;

			bucksIcon = true;
			bucksText = count.ToString();
			
			btnConfirmText = Data.Loc.Get("idCollect");

			curType = ConfirmTypes.Reward;
		}

		public void OnStorageNotEnough()
		{
			DisableAll();

			Show();

			this.genericView.SetActive("storageIcon", true);

			header = Data.Loc.Get("confirmStorageFullHeader");
			description = Data.Loc.Get("confirmStorageFullmsg");
			btnOkOn = true;

			btnConfirmText = Data.Loc.Get("idUpgrade");
			btnCancelOn = true;

			curType = ConfirmTypes.StorageNE;
		}

		public void OnCustom(string header, string text, string okButtonText = null, bool cancelOn = false, string cancelButtonText = null, int level=-1, Sprite customIcon = null)
		{
			// A null or empty okButtonText falls back to the localized idOk. A null
			// cancelButtonText keeps the idCancel set by DisableAll, and a level above zero shows
			// levelInfo.
			if (string.IsNullOrEmpty(okButtonText))
				okButtonText = Data.Loc.Get("idOk");

			DisableAll();
			this.Show();

			if (customIcon != null)
			{
				this.genericView.SetActive("customIcon", true);
				this.genericView.GetComponent<Image>("customIcon").sprite = customIcon;
			}
			else
				this.genericView.SetActive("genericIcon", true);

			if (level > 0)
			{
                this.genericView.SetActive("levelInfo", true);
                this.genericView.SetText("levelInfoText", level.ToString());
            }

			this.header = header;
			this.description = text;
			btnOkOn = true;
			btnConfirmText = okButtonText;
			if (cancelButtonText != null)
				btnCancelText = cancelButtonText;
			btnCancelOn = cancelOn;

			curType = ConfirmTypes.Custom;
		}

		/// <summary>
		/// SetPrice runs after OnCustom, so it replaces okButtonText with the cost value and shows
		/// the cancel button whatever cancelOn says.
		/// </summary>
		public void OnCustom(Cost cost, string header, string text, string okButtonText = null, bool cancelOn = false, string cancelButtonText = null, int level=-1)
		{
			OnCustom(header, text, okButtonText, cancelOn, cancelButtonText, level, null);
			SetPrice(cost);
		}

		/// <summary>
		/// cancelText is a localization key, looked up before use.
		/// </summary>
		public void OnCannotAddSportsmen(string cancelText = "idKick")
		{
			this.OnCustom(Data.Loc.Get("confirmCantAddPro"), Data.Loc.Get("confirmBenchFull"), Data.Loc.Get("idUpgrade"), true, Data.Loc.Get(cancelText));

            // Hides the children of icons that OnCustom may have turned on, then shows
            // sportsmenCoins instead.
            this.genericView.HideChildren("icons");

            this.genericView.SetActive("sportsmenCoins", true);
        }

        /// <summary>
        /// Both callbacks are cleared before anything runs, so the Hide below does not trigger the
        /// hide-as-cancel callback. When a cancel callback is set, only that callback runs and this
        /// method does not hide the window.
        /// </summary>
        void OnCancelClick()
		{
			System.Action cached = OnCancel;
			OnCancel = null;
			OnConfirm = null;

			if(cached != null)
				cached();
			else
				Hide();
		}

		/// <summary>
		/// OnCancel is cleared before Hide so that hiding on confirm is not treated as a cancel.
		/// Most types hide before the callback, so a callback that reopens this window is not
		/// closed straight after. Sell hides after the callback, and Paint is not hidden by this
		/// method.
		/// </summary>
		void OnConfirmClick()
		{
			System.Action cached = OnConfirm;
			OnCancel = null;
			OnConfirm = null;
			bool isSell = curType == ConfirmTypes.Sell;
			bool isPaint = curType == ConfirmTypes.Paint;

			if(!isSell && !isPaint)
				Hide();

			if(cached != null)
				cached();

			if(isSell && !isPaint)
				Hide();
		}

		/// <summary>
		/// Escape takes the same path as the cancel button.
		/// </summary>
		void Update()
		{
			// GetKeyDown is true only on the frame the key goes down, so this fires once per press.
			if(Input.GetKeyDown(KeyCode.Escape))
				OnCancelClick();
		}
	}
}
