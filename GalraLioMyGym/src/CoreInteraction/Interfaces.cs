using UnityEngine.EventSystems;

namespace GalraLio.MyGym.CoreInteraction
{
    /// <summary>
    /// Kind of selectable object; the selector keeps one selected object per kind.
    /// </summary>
    public interface ISelectableType
    {
    }

    /// <summary>
    /// An object the selector can select; it is told when it gains or loses the selection.
    /// </summary>
    public interface ISelectable
    {
        ISelectableType Type { get; }

        void OnChangeSelection(bool selected);
    }

    /// <summary>
    /// Selecting and deselecting objects, one per ISelectableType (see Selector).
    /// </summary>
    public interface ISelector
    {
        void Select(ISelectable selectable);
        void Deselect(ISelectable selectable);
        void Deselect(ISelectableType type);
        void DeselectAll();
        T GetSelected<T>() where T : class, ISelectable;
        ISelectable GetSelectedObjectOf(ISelectableType type);
        void AllowSelection();
        void ForbidSelection();
        bool IsSelected(ISelectable selectable);
        bool IsSelected(ISelectableType selectableType);
    }

    /// <summary>
    /// Registers the kinds of selectable objects with the selector.
    /// </summary>
    public interface ISelectorConfigurator
    {
        void AddSelectorType(ISelectableType type, ISelectable nullObject = null);
    }

    /// <summary>
    /// A user interaction sent to the interaction hub.
    /// </summary>
    public interface IInteractionEvent
    {
    }

    /// <summary>
    /// A user interaction on a view of type TView, with the pointer data that caused it.
    /// </summary>
    public interface IInteractionEvent<TView> : IInteractionEvent
    {
        PointerEventData EventData { get; }

        TView View { get; }
    }

    /// <summary>
    /// Receives the interaction events of the views.
    /// </summary>
    public interface IInteractionHubReceiver
    {
        void ReceiveEvent<TView>(IInteractionEvent<TView> e);

        void ReceiveEvent(IInteractionEvent e);
    }

    /// <summary>
    /// A handler registered in the hub; the hub runs higher priorities first, and a handler that
    /// returns false from Process stops the ones after it.
    /// </summary>
    public interface IHandler
    {
        int Priority { get; }

        bool Process(IInteractionEvent e);
    }

    /// <summary>
    /// A chain of interaction handlers for one view type (see InteractionChainFor).
    /// </summary>
    public interface IInteractionChain
    {
    }

    /// <summary>
    /// A step of an interaction chain; returning false stops the chain.
    /// </summary>
    public interface IInteractionHandler
    {
        bool Process();
    }

    /// <summary>
    /// A step of an interaction chain that gets the event of its view type.
    /// </summary>
    public interface IInteractionHandler<TView> : IInteractionHandler
    {
        bool Process(IInteractionEvent<TView> interactionEvent);
    }
}
