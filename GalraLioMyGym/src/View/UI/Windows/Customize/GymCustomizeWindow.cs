/*
 * Sets up the gym customization window and the base class for its customization modes. When
 * opened, the window copies the room and the starting tab from its options into the view model. On
 * Start it switches the HUD into customize mode and turns off selections. BeforeClose puts the HUD
 * back to its previous mode and turns selections on again, so these two changes last only while
 * the window is open.
 */
using System;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.Windows.General;
using Logger = GalraLio.Debug;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
    public class GymCustomizeWindow : Window<GymCustomizeViewModel, GymCustomizeWindowOptions>
    {
        private static int delay;

        public override WindowType Type => new GymCustomize();

        public override LeanTweenType? TweenType => LeanTweenType.notUsed;

        protected override bool NeedInitDealy => true;

        /// <summary>
        /// When no options are given, the window opens on floor painting and leaves Room at its
        /// default value.
        /// </summary>
        protected override GymCustomizeWindowOptions DefaultOptions => new GymCustomizeWindowOptions
        {
            Type = GymCustomizationType.FloorPainting
        };

        protected override void ParseOptions(GymCustomizeWindowOptions opts)
        {
            ViewModel.Room = opts.Room;
            // The customization type is stored as its underlying integer, so the tab index follows
            // the numeric values of the enum members.
            ViewModel.CurrentTab = (int) opts.Type;
        }

        protected override void Start()
        {
            base.Start();
            // This runs after base.Start, so the HUD change and the selection lock are applied
            // once the base window has started.
            guiRoot.hud.ModeSelectStrategy.TryToBlatanlySetHudModeTo(HUDMode.Customize);
            ViewModel.SetSelectionsAllowedTo(false);
        }

        public override void BeforeClose()
        {
            // Reverses both changes made in Start, restoring whatever HUD mode was active before
            // the window opened.
            guiRoot.hud.ModeSelectStrategy.SetPreviousMode();
            ViewModel.SetSelectionsAllowedTo(true);
        }
    }

    public class GymCustomizeWindowOptions : IWindowOptions
    {
        public GymCustomizationType Type { get; set; }
        public RoomType Room { get; set; }
    }

    /// <summary>
    /// Subclasses supply Type and override the hooks they need. The base Start only logs the type,
    /// and OnScreenTap and CleanUp do nothing unless overridden. The view model comes from the
    /// constructor, and the services are filled in through the Inject attribute.
    /// </summary>
    public abstract class GymCustomizationMode
    {
        protected GymCustomizeViewModel ViewModel;
        protected Room Room;
        protected IRoomView RoomView;

        public abstract GymCustomizationType Type { get; }

        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IResourcesProvider ResourcesProvider { get; set; }

        /// <summary>
        /// Both flags are false unless a subclass overrides them.
        /// </summary>
        public virtual bool IsCustomizingWalls => false;
        public virtual bool IsCustomizingFloors => false;

        protected GymCustomizationMode(GymCustomizeViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public virtual void Start()
        {
            Logger.Log($"Starting {Type}");
        }

        public virtual void OnScreenTap(Gesture gesture)
        {
        }

        public virtual void CleanUp()
        {
        }
    }
}
