namespace GalraLio.MyGym.Logic.FacadesBase
{
    /// <summary>
    /// Marks a logic facade (see LogicComponent).
    /// </summary>
    public interface ILogic
    {
    }

    /// <summary>
    /// Logic facade paired with its presenter: the presenter hands itself over in Prepare and
    /// tells the logic when it is destroyed.
    /// </summary>
    public interface ILogic<TLogic, TPresenter> : ILogic
    {
        void Prepare(TPresenter presenter);

        void OnPresenterDestroyed(TPresenter presenter);
    }

    /// <summary>
    /// Presenter side of the pair: the logic subscribes and unsubscribes it.
    /// </summary>
    public interface IPresenter<TLogic, TPresenter>
    {
        void Subscribe(TLogic logic);

        void Unsubscribe(TLogic logic);
    }
}
