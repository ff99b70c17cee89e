/*
 * Defines the shape shared by actors in a room, generic over the id type: character and equipment
 * actors use int, fruit trees use string. Besides transform data, an actor holds its room
 * conductor, its pointer events typed by the same id and its overhead icon handling.
 */
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// What presenters see of an actor in a room: its id, its object, its overhead icon and its
    /// pointer events.
    /// </summary>
    public interface IActor<IDType>
    {
        IDType id { get; }
        GameObject gameObject { get; }
        Vector3 position { get; }
        OverheadUIIcon overheadUIIcon { get; }
        RoomConductor roomConductor { get; }
        Quaternion rotation { get; }
        ActorPointerClickEvent<IDType> pointerClickEvent { get; }
        ActorPointerDownEvent<IDType> pointerDownEvent { get; }
        ActorPointerUpEvent<IDType> pointerUpEvent { get; }
        IWorldPositionProvider defaultWorldPositionProvider { get; }
        GameObject eventRedirectionTarget { get; set; }
        Vector3 localPosition { get; }
        /// <summary>
        /// The display mode can be changed both through this setter and through SetDisplayMode.
        /// </summary>
        DisplayMode displayMode { get; set; }
        void Destroy();
        void SetDisplayMode(DisplayMode displayMode);
        /// <summary>
        /// There are two overloads. One takes a ready icon. The other takes an instance holder
        /// typed by its icon view component, such as EquipmentPlacementIcon.Holder.
        /// </summary>
        void SetOverheadUIIcon(OverheadUIIcon icon, bool useActorWorldPositionProvider, bool persistent);
        void SetOverheadUIIcon<TIconView>(OverheadIconInstanceHolder<TIconView> iconInstanceHolder, bool useActorWorldPositionProvider) where TIconView : Component;
        void RemoveOverheadUIIcon();
        void SetSelection(bool selected);
    }
}
