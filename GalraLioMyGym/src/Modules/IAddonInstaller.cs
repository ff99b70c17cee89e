/*
 * Declares what an add-on module contributes: an app context installer that works on the Strange
 * injection and command binders, a game context installer, a logic initializer with Prepare, a
 * priority and a name.
 */
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Modules
{
    public interface IContextInstaller
    {
        void ExecuteAfterBind(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.command.api.ICommandBinder commandBinder);
    }

    public interface ILogicComponentInitializer
    {
        void Prepare();
    }
    
    public interface IAddonInstaller
    {
        IContextInstaller AppContextInstaller { get; }
        GameContextInstaller GameContextInstaller { get; }
        ILogicComponentInitializer LogicInitializer { get; }
        
        /// <summary>
        /// Uses the serialization Priority enum, where AddonRooms ranks above WheelOfFortune.
        /// </summary>
        Priority Priority { get; }
        string Name { get; }
    }
}
