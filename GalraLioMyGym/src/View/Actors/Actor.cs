/*
 * Base for scene objects that stand for a game entity with an id of type IDType, parented under
 * the room object of a RoomConductor. Awake finds the parent RoomConductor and an optional shadow
 * sprite. A subclass then calls Init with the id, data provider, conductor and display mode. The
 * actor holds at most one overhead icon at a time. Pointer down, up and click input is either
 * forwarded to a redirection target or raised as id-tagged events, which are created lazily when
 * first requested through IActor.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace GalraLio.MyGym.View.Actors {
	[SelectionBase]
	public abstract class Actor<IDType> : MonoBehaviour, IActor<IDType>, IPointerClickHandler, IPointerDownHandler,IPointerUpHandler {

		/// <summary>
		/// Set only by Init, and passed as the first argument of every pointer event the actor
		/// raises.
		/// </summary>
		protected IDType id;

		[UsedImplicitly]
		IDType IActor<IDType>.id {
			get { return id; }
		}

		[UsedImplicitly]
		GameObject IActor<IDType>.gameObject {
			get { return gameObject; }
		}

		protected OverheadUIIcon currentOverheadUIIcon;

		/// <summary>
		/// Decides what RemoveOverheadUIIcon does with the current icon: true hides it for reuse,
		/// false destroys its object.
		/// </summary>
		protected bool persistentOverheadUIIcon;

		[UsedImplicitly]
		OverheadUIIcon IActor<IDType>.overheadUIIcon {
			get { return currentOverheadUIIcon; }
		}

		[NotNull] protected RoomConductor roomConductor;

		[UsedImplicitly]
		RoomConductor IActor<IDType>.roomConductor {
			get { return roomConductor; }
		}
		
		public Vector3 position { 
			get { return transform.position; }
		}

		[UsedImplicitly]
		Quaternion IActor<IDType>.rotation {
			get { return transform.rotation; }
		}
		
		public Vector3 localPosition {
			get { return transform.localPosition; }
		}

		public Quaternion localRotation {
			get { return transform.localRotation; }
		}

		public DisplayMode displayMode { get; set; }
		
		protected IActorSharedDataProvider sharedDataProvider { get; private set; }

		protected virtual void Awake() {
			// A first guess from the hierarchy; Init overwrites it with the conductor it is given.
			roomConductor = gameObject.GetComponentInParent<RoomConductor>();
			
			// The shadow child is optional, so shadowRenderer stays null on actors without one.
			var tr = transform.Find("shadow");
			if (tr != null) {
				shadowRenderer = tr.GetComponent<SpriteRenderer>();
			}
		}

		protected void Init
			(IActorSharedDataProvider sharedDataProvider, IDType id,
 			 [NotNull] RoomConductor roomConductor,
			 DisplayMode displayMode, bool worldPositionStays) {

			this.id = id;
			this.sharedDataProvider = sharedDataProvider;
			
			this.roomConductor = roomConductor;

			// Fetched here rather than in Awake, so SetDisplayMode called before Init only records
			// the mode and toggles nothing.
			worldPositionProvider = gameObject.GetComponent<IWorldPositionProvider>();
			
			// Reparents only when the actor is not already a direct child of the room object;
			// worldPositionStays chooses between keeping the world pose and keeping the local
			// offsets.
			if (transform.parent == null || transform.parent.GetInstanceID() != roomConductor.roomObject.transform.GetInstanceID())
				transform.SetParent(roomConductor.roomObject.transform, worldPositionStays);

			// Runs last so the provider fetched above gets enabled or disabled to match the mode.
			SetDisplayMode(displayMode);

		}

		public virtual void Destroy() {
			pointerClickEvent?.RemoveAllListeners();
			pointerDownEvent?.RemoveAllListeners();
			pointerUpEvent?.RemoveAllListeners();
			
			RemoveOverheadUIIcon();
			// Unity destroys objects at the end of the frame, so detaching first takes the actor
			// out of the room hierarchy at once.
			transform.SetParent(null);
			// Resolves to UnityEngine.Object.Destroy, not to this parameterless method.
			Destroy(gameObject);

			pointerClickEvent = null;
		}

		public virtual void SetDisplayMode(DisplayMode displayMode) {
			this.displayMode = displayMode;
			// Any mode other than Full turns the provider off.
			if (worldPositionProvider != null)
				worldPositionProvider.enabled = displayMode == DisplayMode.Full;
		}

		public virtual void SetOverheadUIIcon
			(OverheadUIIcon icon, bool useActorWorldPositionProvider,
			 bool persistent) {
			
			// Replacing an icon first releases the old one, following its own persistent flag.
			if (currentOverheadUIIcon != null) {
				RemoveOverheadUIIcon();
			}

			if (useActorWorldPositionProvider) {
				icon.worldPositionProvider = worldPositionProvider;
			}

			icon.Owner = this;

			icon.gameObject.SetActive(true);
			currentOverheadUIIcon = icon;
			persistentOverheadUIIcon = persistent;
		}

		public virtual void SetOverheadUIIcon<TIconView>
		(OverheadIconInstanceHolder<TIconView> iconInstanceHolder, bool useActorWorldPositionProvider)
			where TIconView : Component {
			
			if (currentOverheadUIIcon != null) {
				RemoveOverheadUIIcon();
			}

			// Unlike the other overload, this one leaves the icon's own provider in place when the
			// actor has none.
			if (useActorWorldPositionProvider && worldPositionProvider != null) {
				iconInstanceHolder.icon.worldPositionProvider = worldPositionProvider;
			}

			iconInstanceHolder.icon.Owner = this;
			
			iconInstanceHolder.icon.gameObject.SetActive(true);
			currentOverheadUIIcon = iconInstanceHolder.icon;
			persistentOverheadUIIcon = iconInstanceHolder.persistent;
		}

		public virtual void RemoveOverheadUIIcon() {
			
			if (currentOverheadUIIcon != null) {
				// Non-persistent icons are destroyed. Persistent ones are only deactivated, so
				// their holder can show them again later.
				if (!persistentOverheadUIIcon) {
					Destroy(currentOverheadUIIcon.gameObject);
				} else {
					currentOverheadUIIcon.gameObject.SetActive(false);
				}
				currentOverheadUIIcon = null;
			}
		}

		public abstract void SetSelection(bool selected);

		public void AssignChildObject(Transform objTransform, bool worldPositionStays) {
			if (objTransform != null)
				objTransform.SetParent(transform, worldPositionStays);
		}

		protected ActorPointerClickEvent<IDType> pointerClickEvent;
		protected ActorPointerDownEvent<IDType> pointerDownEvent;
		protected ActorPointerUpEvent<IDType> pointerUpEvent;

		protected IWorldPositionProvider worldPositionProvider;
		protected SpriteRenderer shadowRenderer;

		[UsedImplicitly]
		ActorPointerClickEvent<IDType> IActor<IDType>.pointerClickEvent {
			get {
				// Created on first access so listeners can subscribe. Until then, pointer input
				// that is not redirected raises nothing.
				if (pointerClickEvent == null) { pointerClickEvent = new ActorPointerClickEvent<IDType>(); }
				return pointerClickEvent;
			}
		}

		[UsedImplicitly]
		ActorPointerDownEvent<IDType> IActor<IDType>.pointerDownEvent {
			get {
				if (pointerDownEvent == null) { pointerDownEvent = new ActorPointerDownEvent<IDType>(); }
				return pointerDownEvent;
			}
		}

		[UsedImplicitly]
		ActorPointerUpEvent<IDType> IActor<IDType>.pointerUpEvent {
			get {
				if (pointerUpEvent == null) { pointerUpEvent = new ActorPointerUpEvent<IDType>(); }
				return pointerUpEvent;
			}
		}

		[UsedImplicitly]
		IWorldPositionProvider IActor<IDType>.defaultWorldPositionProvider {
			get { return worldPositionProvider; }
		}

		protected GameObject eventRedirectionTarget;

		[UsedImplicitly]
		GameObject IActor<IDType>.eventRedirectionTarget {
			get { return eventRedirectionTarget; }
			set { eventRedirectionTarget = value; }
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
			// A redirection target without a matching handler does not swallow the event; it falls
			// through to this actor's own event.
			if (eventRedirectionTarget != null) {
				var targetClickHandler = eventRedirectionTarget.GetComponent<IPointerClickHandler>();
				if (targetClickHandler != null) {
					ExecuteEvents.pointerClickHandler.Invoke(targetClickHandler, eventData);
					return;
				}
			}
			// The null-conditional makes this a no-op when nobody has requested the event yet.
			pointerClickEvent?.Invoke(id, eventData);
		}

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
			if (eventRedirectionTarget != null) {
				var targetPointerDownHandler = eventRedirectionTarget.GetComponent<IPointerDownHandler>();
				if (targetPointerDownHandler != null) {
					ExecuteEvents.pointerDownHandler.Invoke(targetPointerDownHandler, eventData);
					return;
				}
			}
			
			pointerDownEvent?.Invoke(id, eventData);
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
			if (eventRedirectionTarget != null) {
				var targetPointerUpHandler = eventRedirectionTarget.GetComponent<IPointerUpHandler>();
				if (targetPointerUpHandler != null) {
					ExecuteEvents.pointerUpHandler.Invoke(targetPointerUpHandler, eventData);
					return;
				}
			}
			
			pointerUpEvent?.Invoke(id, eventData);
		}
		
	}
}
