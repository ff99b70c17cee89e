/*
 * Plugs the juice bar addon into the app and game contexts. The app-level installer registers the
 * juice bar config so it can be configured. The game-level installer registers a constructor for
 * the juice cafe room type with the room factory and adds the juice bar shop to the shopping
 * provider. The addon object serves as its own logic initializer, with AddonRooms priority and a
 * Prepare step that does nothing.
 */
using strange.extensions.command.api;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Modules.JuiceBar.Shopping;
using GalraLio.MyGym.Modules.JuiceBar.UI.Windows;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.Modules.JuiceBar
{
    public class Installer : MonoBehaviour
    {
    }

    public class JuiceBarInstaller : IAddonInstaller, ILogicComponentInitializer
    {
        private class AppInstaller : AppContextInstaller
        {
            protected override void ExecuteAfterBind()
            {
                RegisterObjectToConfigure<global::GalraLio.MyGym.Modules.Xmas.JuiceBarConfig>();
            }
        }

        private class GameInstaller : GameContextInstaller
        {
            [Inject]
            public IRoomFactory RoomFactory { get; set; }

            [Inject]
            public ShoppingProvider ShoppingProvider { get; set; }

            protected override void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
            {
                // Each call of this lambda builds a new room, passing the setup info and saved
                // data straight to the constructor.
                RoomFactory.Register(RoomType.JuiceCafe, (info, data) => new JuiceCafeRoom(info, data));
                ShoppingProvider.RegisterShop(new JuiceBarShop());
            }
        }

        /// <summary>
        /// Each read of these properties creates a fresh installer instance rather than returning a
        /// shared one.
        /// </summary>
        public IContextInstaller AppContextInstaller => new AppInstaller();

        public GameContextInstaller GameContextInstaller => new GameInstaller();

        public ILogicComponentInitializer LogicInitializer => this;

        public Logic.Serialization.Priority Priority => Logic.Serialization.Priority.AddonRooms;

        public string Name => "JuiceBar";

        public void Prepare()
        {
        }
    }
}
