/*
 * Shows one pop-up that is reused for every confirmation, warning and reward prompt. Each public
 * On* method first calls DisableAll to wipe the previous content and callbacks. It then calls
 * Show, fills the header, description, icons, price and buttons, and records a ConfirmTypes value
 * in curType. Callers must assign OnConfirm and OnCancel after calling an On* method, because
 * DisableAll sets both to null. The buttons, the Escape key and hiding the window all go through
 * OnCancelClick, OnConfirmClick or the hide callback, and each clears the stored callback before
 * invoking it.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Components;
using GalraLio.MyGym.View.UI.Shop;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.View.UI
{
    public class ConfirmWnd : UIBaseView
    {
        /// <summary>
        /// Kind of prompt on screen. OnConfirmClick reads it to decide whether and when the window
        /// hides, and CurType exposes it to other code.
        /// </summary>
        public enum ConfirmTypes
        {
            Invalid,
            CannotExpand,
            ResourceNE,
            /// <summary>
            /// Paint (set by OnBuyWallFloorConfirm) keeps the window open after confirm.
            /// </summary>
            Paint,
            Sell,
            Buy,
            MoneyNE,
            Reward,
            StorageNE,
            Custom,
        }

        /// <summary>
        /// Reset to Invalid by DisableAll and set as the last step of each On* method.
        /// </summary>
        private ConfirmTypes curType = ConfirmTypes.Invalid;

        /// <summary>
        /// Item view created once in Awake from wallFloorPrefab under the wallFloorIcon element;
        /// OnBuyWallFloorConfirm makes that element visible.
        /// </summary>
        [HideInInspector]
        public ShopScrollViewItemWallFloor wallFloorHasPaint;

        /// <summary>
        /// Lists the price currencies; SetPrice fills it and DisableAll clears it.
        /// </summary>
        [EditorAssigned, SerializeField]
        protected CurrenciesListView currencies;
        
        public GameObject wallFloorPrefab;

        /// <summary>
        /// Assigned by the caller after an On* method. Both are set to null before either is
        /// invoked, so a second click or a later hide does not call them again.
        /// </summary>
        public System.Action OnCancel;
        public System.Action OnConfirm;

        /// <summary>
        /// Write-only wrappers that toggle or fill elements of the generic view by their alias.
        /// </summary>
        bool btnOkOn
        {
            set { genericView.SetActive("btnConfirm", value); }
        }
        bool btnCancelOn
        {
            set { genericView.SetActive("btnCancel", value); }
        }
        string btnConfirmText
        {
            set { genericView.SetText("btnConfirmText", value); }
        }
        string btnCancelText
        {
            set { genericView.SetText("btnCancelText", value); }
        }
        string header
        {
            set { genericView.SetText("header", value); }
        }
        string description
        {
            set { genericView.SetText("description", value); }
        }

        private bool bucksIcon
        {
            set { genericView.SetActive("BucksIcon", value); }
        }
        
        private string bucksText
        {
            set { genericView.SetText("Bucks_Text", value); }
        }
        
        private GameObject object3d
        {
            get { return genericView.GetGameObject("object3d"); }
        }

        public ConfirmTypes CurType
        {
            get { return curType;}
        }

        /// <summary>
        /// Creates the wall/floor preview and wires both buttons. wallFloorPrefab must be assigned,
        /// since the component is read from the new instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            var wallFloorParent = genericView.GetTransform("wallFloorIcon");
            var wallFloorObj = InstantiatePrefab(wallFloorPrefab, wallFloorParent, "WallFloor", 0.6f);
            wallFloorHasPaint = wallFloorObj.GetComponent<ShopScrollViewItemWallFloor>();

            genericView.SetButtonCallback("btnCancel", OnCancelClick);
            genericView.SetButtonCallback("btnConfirm", OnConfirmClick);

            // Hiding the window counts as cancelling. OnCancel is cleared before its call so it
            // runs at most once.
            OnHide_Callback = () =>
            {
                if(OnCancel!=null)
                {
                    var callback = OnCancel;
                    OnCancel = null;
                    callback();
                }
            };
        }

        /// <summary>
        /// Returns a new PopUp instance on each read.
        /// </summary>
        public override WindowType Type
        {
            get { return new PopUp(); }
        }

        /// <summary>
        /// Puts the window into a blank state. Every direct child is deactivated, then the header,
        /// description and icons containers are turned back on with the icons' children hidden.
        /// Texts and the price list are emptied, the cancel label returns to the localized default,
        /// callbacks are dropped and curType goes back to Invalid.
        /// </summary>
        void DisableAll()
        {
            for (int i = 0; i < transform.childCount; ++i)
			{
                transform.GetChild(i).gameObject.SetActive(false);
            }

            currencies.Clear();
            
            btnConfirmText = string.Empty;
            btnCancelOn = false;
            
            header = string.Empty;
            description = string.Empty;

            genericView.SetActive("header", true);
            genericView.SetActive("description", true);
            genericView.SetActive("icons", true);
            genericView.HideChildren("icons");

            genericView.SetActive("Bucks_Text", true);
            genericView.SetActive("levelInfo", false);
            
            btnCancelText = MyGym.Data.Loc.Get("idCancel");

            OnConfirm = null;
            OnCancel = null;

            curType = ConfirmTypes.Invalid;

            bucksIcon = false;
            bucksText = "";
        }

        public void OnCannotExpandConfirm(CannotExpandReason reason, int needLevel)
        {
            DisableAll();
            
            Show();

            header = MyGym.Data.Loc.Get("Expand.Unavailable.Header");
            // The message key is built from the enum name, so the reason AvailableAtLevel reads
            // the key "Expand.AvailableAtLevel.Message".
            description = MyGym.Data.Loc.Get(string.Format("Expand.{0}.Message", reason.ToString()));

            // Only this reason shows needLevel; any other reason hides the level badge.
            if(reason == CannotExpandReason.AvailableAtLevel)
            {
                genericView.SetText("levelInfoText", needLevel.ToString());
                genericView.SetActive("levelInfo", true);
            }
            else
            {
                genericView.SetActive("levelInfo", false);
            }

            genericView.SetActive("expandIcon", true);

            btnOkOn = true;
            btnConfirmText = MyGym.Data.Loc.Get("idClose");

            curType = ConfirmTypes.CannotExpand;
        }

        /// <summary>
        /// Fills up to four slots named res0 to res3, each made of an item, an icon and a text
        /// element, then shows a single OK button.
        /// </summary>
        public void OnNeedResources(ItemPrice price)
        {
            DisableAll();

            Show();

            header = MyGym.Data.Loc.Get("confirmNotEnoughRes");

            var view = genericView.IsolateSubView("needResources");
            view.HideItems();

            int resIndex = 0;

            // Coins, when present, always take slot res0 and push the resources one slot along.
            var coins = price.Coins();
            if (coins != null)
            {
                string itemName = "res" + resIndex;
                string iconName = "res" + resIndex + "_icon";
                string textName = "res" + resIndex + "_text";

                view.SetActive(itemName, true);
                view.SetActive(iconName, true);
                view.SetActive(textName, true);

                view.SetSprite(iconName, SingletonResource<GUICollections>.instance.GetSpriteCoins());
                view.SetText(textName, coins.Amount.ToString());
                resIndex++;
            }

            foreach (var res in price.Resources)
            {
                string itemName = "res" + resIndex;
                string iconName = "res" + resIndex + "_icon";
                string textName = "res" + resIndex + "_text";

                view.SetActive(itemName, true);
                view.SetActive(iconName, true);
                view.SetActive(textName, true);

                view.SetSprite(iconName, Storable.GetIcon(res.Type));
                view.SetText(textName, res.Amount.ToString());
                resIndex++;

                // Stops after slot res3. With coins plus five resources, the coins take res0,
                // three resources take res1 to res3, and the last two resources are not shown.
                if (resIndex >= 4)
                    break;
            }

            btnOkOn = true;
            btnConfirmText = MyGym.Data.Loc.Get("idOk");

            curType = ConfirmTypes.ResourceNE;
        }

        public void OnBuyWallFloorConfirm(InteriorShopItem item)
        {
            DisableAll();
            Show();

            header = MyGym.Data.Loc.Get("confirmDoYouLikeColors");
            description = MyGym.Data.Loc.Get("confirmletsPaintGym");

            genericView.SetActive("wallFloorIcon", true);

            // Shows the price and turns on both buttons.
            SetPrice(item.Price);

            // Paint makes OnConfirmClick skip both Hide calls.
            curType = ConfirmTypes.Paint;
        }

        public void OnSellConfirm(ICurrency price, string header, string message)
        {
            DisableAll();

            Show();

            this.header = header;
            description = message;
            genericView.SetActive("sellIcon", true);

            // Wraps the single currency in an ItemPrice for the price list. The Sell type makes
            // OnConfirmClick run the callback before hiding.
            SetPrice(new ItemPrice(price));

            curType = ConfirmTypes.Sell;
        }
        
        public void OnBuyConfirm(Cost price, string header, string message, Sprite customIcon = null)
        {
            DisableAll();
            
            Show();
            
            this.header = header;
            description = message;
            // A custom sprite takes priority over the cost type. Otherwise coins-only shows the
            // coin icon, bucks-only and resources-with-coins show the bucks icon, and any other
            // type logs an error and shows no icon, although the price is still set.
            if (customIcon != null)
            {
                genericView.SetActive("customIcon", true);
                genericView.GetComponent<Image>("customIcon").sprite = customIcon;
            } 
            else if (price.type == Cost.CostType.CoinsOnly)
            {
                genericView.SetActive("coinsIcon", true);
            }
            else if(price.type == Cost.CostType.BucksOnly || price.type == Cost.CostType.ResourcesAndCoins)
            {
                genericView.SetActive("bucksIcon", true);
            }
            else
            {
                Debug.LogError("Wrong price type "+price.type);
            }
            
            SetPrice(price.ToItemPrice());
            
            curType = ConfirmTypes.Buy;
        }

        /// <summary>
        /// Resources-only prices are handed to OnNeedResources, which sets its own type,
        /// ResourceNE. Otherwise a coins-only price uses the coin texts and any other mix uses the
        /// bucks texts.
        /// </summary>
        public void OnNeedMoney(ItemPrice price)
        {
            if(price.IsResourcesOnly())
            {
                OnNeedResources(price);
                return;
            }

            DisableAll();

            Show();
            
            if(price.IsCoinsOnly())
            {
                header = MyGym.Data.Loc.Get("confirmNotEnoughCoins");
                description = MyGym.Data.Loc.Get("confirmMoreCoins");
                genericView.SetActive("coinsIcon", true);
            }
            else
            {
                header = MyGym.Data.Loc.Get("confirmNotEnoughBucks");
                description = MyGym.Data.Loc.Get("confirmMoreBucks");
                genericView.SetActive("bucksIcon", true);
            }

            btnOkOn = true;
            btnCancelOn = true;
            btnConfirmText = MyGym.Data.Loc.Get("idAdd");

            curType = ConfirmTypes.MoneyNE;
        }

        /// <summary>
        /// Same layout as the bucks branch of OnNeedMoney, without needing a price.
        /// </summary>
        public void OnBucksNeeded()
        {
            DisableAll();

            Show();

            header = MyGym.Data.Loc.Get("confirmNotEnoughBucks");
            description = MyGym.Data.Loc.Get("confirmMoreBucks");
            genericView.SetActive("bucksIcon", true);

            btnOkOn = true;
            btnCancelOn = true;
            btnConfirmText = MyGym.Data.Loc.Get("idAdd");

            curType = ConfirmTypes.MoneyNE;
        }

        /// <summary>
        /// Turns both buttons on and lists the price currencies. The confirm label is emptied and
        /// the price list shows instead.
        /// </summary>
        void SetPrice(ItemPrice price)
        {
            btnOkOn = true;
            btnCancelOn = true;

            currencies.Show(price.Currencies);

            btnConfirmText = "";
        }

        /// <summary>
        /// count is shown in the bucks text next to the bucks icon; only the confirm button is on.
        /// </summary>
        public void OnAdReward(int count)
        {
            DisableAll();

            Show();
            
            genericView.SetActive("adIcon", true);
            
            header = MyGym.Data.Loc.Get("confirmThankYou");
            description = MyGym.Data.Loc.Get("confirmCollectReward");
            
            btnOkOn = true;
            bucksIcon = true;
            bucksText = count.ToString();
            btnConfirmText = MyGym.Data.Loc.Get("idCollect");

            curType = ConfirmTypes.Reward;
        }

        /// <summary>
        /// Both buttons are on, and confirm is labelled with the upgrade text.
        /// </summary>
        public void OnStorageNotEnough()
        {
            DisableAll();

            Show();

            genericView.SetActive("storageIcon", true);

            header = MyGym.Data.Loc.Get("confirmStorageFullHeader");
            description = MyGym.Data.Loc.Get("confirmStorageFullmsg");

            btnOkOn = true;
            btnConfirmText = MyGym.Data.Loc.Get("idUpgrade");
            btnCancelOn = true;

            curType = ConfirmTypes.StorageNE;
        }

        /// <summary>
        /// Builds a free-form prompt. A null or empty okButtonText becomes the localized OK text,
        /// and a null cancelButtonText keeps the default cancel label set by DisableAll. The level
        /// badge appears only when level is above zero, so the default of -1 hides it.
        /// </summary>
        public void OnCustom(string header, string text, string okButtonText = null, bool cancelOn = false, string cancelButtonText = null, int level = -1, Sprite customIcon = null)
        {
            if(string.IsNullOrEmpty(okButtonText))
                okButtonText = MyGym.Data.Loc.Get("idOk");

            DisableAll();

            Show();

            if (customIcon != null)
            {
                genericView.SetActive("customIcon", true);
                genericView.GetComponent<Image>("customIcon").sprite = customIcon;
            }
            else
            {
                genericView.SetActive("genericIcon", true);
            }

            if(level > 0)
            {
                genericView.SetActive("levelInfo", true);
                genericView.SetText("levelInfoText", level.ToString());
            }

            this.header = header;
            description = text;

            btnOkOn = true;
            btnConfirmText = okButtonText;

            if(cancelButtonText != null)
                btnCancelText = cancelButtonText;

            btnCancelOn = cancelOn;

            curType = ConfirmTypes.Custom;
        }

        /// <summary>
        /// Same as the text-only overload. SetPrice then adds the price list and turns the cancel
        /// button on, whatever cancelOn said.
        /// </summary>
        public void OnCustom(ItemPrice price, string header, string text, string okButtonText = null, bool cancelOn = false, string cancelButtonText = null, int level = -1)
        {
            OnCustom(header, text, okButtonText, cancelOn, cancelButtonText, level);

            SetPrice(price);
        }
        
        /// <summary>
        /// cancelText is a localization key, not a label, and defaults to "idKick".
        /// </summary>
        public void OnCannotAddSportsmen(string cancelText = "idKick")
        {
            OnCustom(
                MyGym.Data.Loc.Get("confirmCantAddPro"),
                MyGym.Data.Loc.Get("confirmBenchFull"),
                MyGym.Data.Loc.Get("idUpgrade"),
                true,
                MyGym.Data.Loc.Get(cancelText)
            );
            
            // Hides the children of icons and shows sportsmenCoins instead.
            genericView.HideChildren("icons");
            genericView.SetActive("sportsmenCoins", true);
        }

        /// <summary>
        /// Shared by the cancel button and Escape. Both callbacks are cleared before any call. When
        /// a cancel callback exists, the window is not hidden here and hiding is left to the
        /// callback; without one, the window just hides.
        /// </summary>
        void OnCancelClick()
        {
            var callback = OnCancel;
            OnCancel = null;
            OnConfirm = null;

            if(callback!=null)
            {
                callback();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// The order depends on curType. For Sell the callback runs first and the window hides
        /// afterwards; for Paint it never hides; for every other type it hides first and then calls
        /// the callback.
        /// </summary>
        void OnConfirmClick()
        {
            var callback = OnConfirm;
            // OnCancel is cleared before Hide, so the hide callback set in Awake does not treat a
            // confirm as a cancel.
            OnCancel = null;
            OnConfirm = null;

            bool hideOnCallbackFirst = curType == ConfirmTypes.Sell;
            bool keepOpened = curType == ConfirmTypes.Paint;

            if(!hideOnCallbackFirst && !keepOpened)
                Hide();

            if(callback != null)
            {
                callback();
            }

            if(hideOnCallbackFirst && !keepOpened)
                Hide();
        }
		
		#region UNITY_MONOBEHAVIOUR_METHODS
		
		/// <summary>
		/// Escape acts like the cancel button for as long as this component receives updates.
		/// </summary>
		void Update()
		{
			// GetKeyDown is true only on the frame the key goes down, so this fires once per press.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				OnCancelClick();
			}
		}
		
		#endregion
    }
}
