/*
 * Save-pipeline signals: a save requested by SaveType or by Transaction, game state switches, save
 * behaviour changes paired with a blocking context, unblocking, and notices that save data is
 * ready with its transaction, loaded, or created, or that the game started with a bool flag.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using Logic.Core;
    using Logic.Core.Saves;
    using Logic.Shop.Facade;
    using Logic.Serialization;
    using Data;
    using strange.extensions.signal.impl;
    using Logic.Core.Saves.Data;

    public class SaveRequested : Signal<SaveType>
    {
    }
    
    public class TransactionalSaveRequested : Signal<Transaction>
    {
    }

    public class SwitchGameState : Signal<GameState>
    {
    }
    
    public class ChangeSaveBehaviour : Signal<SaveBehaviour, SaveBlockingContext>
    {
    }

    public class UnblockSaves : Signal
    {
    }
    
    public class SaveReady : Signal<SaveData, Transaction>
    {
    }

    public class SaveLoaded : Signal<SaveData>
    {
    }

    public class SaveCreated : Signal
    {
    }
    
    public class GameStarted : Signal<bool>
    {
    }
}
