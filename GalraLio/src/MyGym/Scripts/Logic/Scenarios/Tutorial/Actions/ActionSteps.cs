/*
 * PlayMaker tutorial steps that drive the game UI. Most of them set options on a HUD element or
 * dispatch a window request in OnEnter, then call Finish at once so the state machine can move on.
 * Steps that change stored HUD options put the defaults back in OnExit, so the change lasts only
 * until the FSM leaves that state.
 */
using System.Linq;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    using HutongGames.PlayMaker;

    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Logic.Scenarios.Tutorial;
    using GalraLio.MyGym.Logic.Shop.Items;
    using GalraLio.MyGym.View.UI;
    using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
    using GalraLio.MyGym.View.UI.Windows;
    using GalraLio.MyGym.View.UI.Windows.Friends;
    using GalraLio.MyGym.View.UI.Windows.Tutorial;

    /// <summary>
    /// Configures the HUD currency button so the bank window it opens shows a free amount; OnExit
    /// restores plain options for that currency.
    /// </summary>
    public class AddGiftToBankStep : TutorialStep
    {
        public CurrencyType Currency;

        public FsmInt FreeAmount;

        private CurrencyHudButton currencyHudButton;

        public override void OnEnter()
        {
            base.OnEnter();
            // First throws if the HUD has no CurrencyHudButton for this currency.
            currencyHudButton = Presenter.gui.hud.GetAll<CurrencyHudButton>().First(button => button.Currency == Currency);
            // FreeAmount is read once here, so later changes to the FsmInt do not update these
            // options.
            currencyHudButton.Options = new BankWindowOptions { Currency = Currency, FreeAmount =  FreeAmount.Value};
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            // The new options omit FreeAmount, which leaves it at its default value.
            currencyHudButton.Options = new BankWindowOptions { Currency = Currency};
        }
    }

    /// <summary>
    /// Locks scrolling in the friends window and activates the friends button while its state is
    /// active; OnExit unlocks scrolling and deactivates the button.
    /// </summary>
    public class BlockFriendsScrollStep : TutorialStep
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions { LockScroll = true };
            Presenter.SetFriendsButtonActive(true);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Presenter.gui.hud.Get<FriendsHudButton>().Options = new FriendWindowOptions { LockScroll = false };
            // Deactivates the friends button whatever its state was before the step.
            Presenter.SetFriendsButtonActive(false);
        }
    }

    /// <summary>
    /// Forces the XShop window opener to open at Category, optionally with scrolling locked.
    /// </summary>
    public class ForceShopCategoryToOpenStep : TutorialStep
    {
        public ShopItemType Category;
        public bool LockScroll;

        public override void OnEnter()
        {
            base.OnEnter();
            Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).Options = new ShopWindowOptions { Category = Category, ScrollLocked = LockScroll};
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            // Setting the options to null removes the forced category.
            Presenter.gui.hud.GetWindowOpener(WindowTypes.XShop).Options = null;
        }
    }

    /// <summary>
    /// Opens the bank window immediately with the given currency and free amount, whereas
    /// AddGiftToBankStep only configures the HUD button. Nothing is closed on exit.
    /// </summary>
    public class ShowBankWindowStep : TutorialStep
    {
        public CurrencyType Currency;

        public FsmInt FreeAmount;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            WindowWithOptionsRequest.Dispatch(WindowTypes.Bank, new BankWindowOptions { Currency = Currency, FreeAmount = FreeAmount.Value });
            Finish();
        }
    }

    /// <summary>
    /// Shows a hint either as an overlay through the presenter or as a LinaHint window. OnExit
    /// hides it through the same route unless DoNotHideOnExit is set.
    /// </summary>
    public class ShowLinaHintStep : TutorialStep
    {
        public string MessageLocId;

        public bool RightAlignment;

        public bool DoNotHideOnExit;

        public bool Overlay;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            if (Overlay)
            {
                // The overlay path localises the text here, while the window path passes the loc
                // id. The presenter receives the inverse of RightAlignment.
                Presenter.ShowTextHintMessage(Data.Loc.Get(MessageLocId), !RightAlignment);
            }
            else
            {
                WindowWithOptionsRequest.Dispatch(WindowTypes.LinaHint, new LinaHintWindowOptions { LocId = MessageLocId, RightAlignment = RightAlignment});
            }

            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            if (!DoNotHideOnExit)
            {
                if (Overlay)
                {
                    Presenter.gui.tutorialMsg.HideTextHint();
                }
                else
                {
                    // The hide request carries no window type.
                    WindowHideRequest.Dispatch();
                }
            }
        }
    }

    /// <summary>
    /// Opens the LinaModal window with a header, a message and an optional OK button. Nothing is
    /// hidden on exit.
    /// </summary>
    public class ShowLinaModalHintStep : TutorialStep
    {
        public string MessageLocId;
        public string HeaderLocId;
        public bool ShowOkButton;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            WindowWithOptionsRequest.Dispatch(WindowTypes.LinaModal, new LinaModalHintWindowOptions { HeaderLocId = HeaderLocId, MessageLocId = MessageLocId, ShowOkButton = ShowOkButton });
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }

    /// <summary>
    /// Requests the TypeToOpen window without options, then finishes.
    /// </summary>
    public class ShowWindowStep : TutorialStep
    {
        public WindowTypes TypeToOpen;

        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            WindowRequestSignal.Dispatch(TypeToOpen);
            Finish();
        }
    }

    /// <summary>
    /// Opens LinaFullWindow with the given flags and message id and leaves it open on exit.
    /// </summary>
    public class ShowFullLinaWindowStep : TutorialStep
    {
        public string MessageLocId;

        public bool IsWelcomeWindow;

        public bool ShowCloseButton;

        public bool ShowBackground;

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            WindowWithOptionsRequest.Dispatch(WindowTypes.LinaFullWindow, new FullLinaWindowOptions
                                                                              {
                                                                                  IsWelcomeWindow = IsWelcomeWindow,
                                                                                  TextLocId = MessageLocId,
                                                                                  ShowCloseButton = ShowCloseButton,
                                                                                  ShowBackground = ShowBackground,
                                                                              });
            Finish();
        }
    }
}
