/*
 * Tutorial presenter that switches the HUD between its normal state and a tutorial state, shows
 * hint text and highlight rects through the tutorial message UI, and points at targets with
 * arrows. It has two kinds of arrow, both keyed by an arbitrary owner object. Overhead arrows
 * follow a world position provider and are only deactivated when hidden, so they are reused.
 * Prefab arrows are parented to a transform and are destroyed on hide. Both ShowArrow overloads
 * call HideArrow first, so an owner never shows an old arrow next to a new one. It also locks the
 * camera and looks up rooms, actors and edit mode for tutorial steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Presentation.Facades
{
    public class PresentationTutorial : BasePresenter<PresentationTutorial, LogicTutorial>
    {
        /// <summary>
        /// Instantiated once per owner by GetUiArrow for the transform-parented ShowArrow overload.
        /// </summary>
        [SerializeField] protected GameObject tutorialArrowPrefab;
        /// <summary>
        /// Handed to each new OverheadIconInstanceHolderTransform. When unassigned, the
        /// world-anchored ShowArrow logs an error and returns null.
        /// </summary>
        [SerializeField] protected GameObject overheadIconArrowPrefab;

        /// <summary>
        /// Entries stay after HideArrow; only the icon is deactivated, so a later ShowArrow for the
        /// same owner reuses the holder.
        /// </summary>
        readonly Dictionary<object, OverheadIconInstanceHolderTransform> overheadArrowUi =
            new Dictionary<object, OverheadIconInstanceHolderTransform>();
        /// <summary>
        /// Unlike overheadArrowUi, HideArrow destroys these instances and removes their entries.
        /// </summary>
        readonly Dictionary<object, GameObject> uiArrow = new Dictionary<object, GameObject>();

        public new GUIRoot gui => base.gui;

        /// <summary>
        /// Installed as the HUD's CustomDefaultView while the tutorial disables the HUD. It
        /// suspends only elements that set SuspendOnTutorial.
        /// </summary>
        public void CustomDefaultHud()
        {
            foreach (var element in
                     gui.hud.GetAll<View.UI.HUD.Elements.HudElement>().Where(element => element.SuspendOnTutorial))
            {
                element.IsSuspended = true;
            }
        }

        /// <summary>
        /// A false value installs CustomDefaultHud as the HUD's default view and makes windows and
        /// the skip panel ignore button handling. A true value clears the custom view, unsuspends
        /// the flagged elements and restores button handling.
        /// </summary>
        public void SetHudState(bool enable)
        {
            if (enable)
            {
                // Only this branch changes IsSuspended directly; the disable branch leaves
                // suspension to CustomDefaultHud through CustomDefaultView.
                gui.hud.CustomDefaultView = null;
                foreach (
                    var element in
                    gui.hud.GetAll<View.UI.HUD.Elements.HudElement>().Where(element => element.SuspendOnTutorial))
                {
                    element.IsSuspended = false;
                }
            }
            else
            {
                gui.hud.CustomDefaultView = CustomDefaultHud;
            }

            gui.windows.SetIgnoreButtonHandlingMode(!enable);
            // disable skip panel buttons handling while the tutorial is running
            gui.hud.skipPanel.SetIgnoreButtonHandlingMode(!enable);
            // Requested last, so the HUD updates with the new view and handling modes already set.
            gui.hud.RequestUpdateHUD();
        }

        public void ShowTextHintMessage(string contentLocId, bool anchoredAtLeftSide,
            Sprite customAvatar = null)
        {
            gui.tutorialMsg.ShowTextHint(contentLocId, anchoredAtLeftSide, customAvatar);
        }

        /// <summary>
        /// Lazily creates the arrow: the first call for an owner instantiates the prefab and caches
        /// it, and later calls return the cached instance.
        /// </summary>
        GameObject GetUiArrow(object forStep)
        {
            return uiArrow.ContainsKey(forStep)
                ? uiArrow[forStep]
                : uiArrow[forStep] = Instantiate(tutorialArrowPrefab);
        }

        public IWorldPositionProvider GetWorldPositionProvider(IPersonInfo personInfo) {
            // Resolves the character actor by the person's id and returns that actor's default
            // provider.
            return characterInteractionProvider.GetCharacterActorBy(personInfo.id).defaultWorldPositionProvider;
        }
        
        public IWorldPositionProvider GetWorldPositionProvider(IEquipmentInfo equipmentInfo) {
            // Same lookup for equipment, by equipment id.
            return equipmentInteractionProvider.GetEquipmentActor(equipmentInfo.id).defaultWorldPositionProvider;
        }

        /// <summary>
        /// Show arrow above object for given id
        /// </summary>
        /// <returns>Null value if arrow cant be shown</returns>
        public OverheadIconInstanceHolderTransform ShowArrow(
            object arrowOwner,
            Func<IWorldPositionProvider> worldPositionProviderGetter,
            Vector3 screenPositionShift,
            Vector3 rotationEuler
        ) {
            // Clears both arrow kinds for this owner before the null checks, so a failed call
            // still leaves the owner with no arrow.
            HideArrow(arrowOwner);

            if (overheadIconArrowPrefab == null)
            {
                Debug.LogErrorFormat("{0}: Missing tutorial arrow Overhead UI prefab.", GetType().Name);
                return null;
            }
            if (worldPositionProviderGetter == null)
            {
                Debug.LogErrorFormat("{0}: Missing world position provider getter function.", GetType().Name);
                return null;
            }

            OverheadIconInstanceHolderTransform arrow;
            // A missing key leaves arrow null, which sends control to the creation branch.
            overheadArrowUi.TryGetValue(arrowOwner, out arrow);
            if (arrow == null) {
                arrow = new OverheadIconInstanceHolderTransform(overheadIconArrowPrefab.transform,
                    null, false);
                overheadArrowUi.Add(arrowOwner, arrow);
            }
            arrow.icon.transform.eulerAngles = rotationEuler;
            arrow.icon.screenPositionShift = screenPositionShift;
            // The getter runs once, here; the provider it returns is stored on the icon and is not
            // looked up again.
            arrow.icon.worldPositionProvider = worldPositionProviderGetter();

            // Needed because HideArrow above deactivates any reused icon.
            arrow.icon.gameObject.SetActive(true);

            return arrow;
        }

        // Show small arrow near hit ui element or map object, required for tutorial
        public void ShowArrow(object arrowOwner, Func<Transform> target, Vector3 positionOffset, Vector3 rotationEuler)
        {
            // There is no object or ui element with specified id
            // On different rooms different result of function getMapping.getGameObject() may occur.
            // In case when result is null - we can safely to break process.
            // Also - in some tutorial cases we must be sure - is equipment or character displayed at the moment.
            if (target() == null)
                return;

            // Destroys this owner's previous prefab arrow, so GetUiArrow below instantiates a
            // fresh one.
            HideArrow(arrowOwner);
            
            var arrow = GetUiArrow(arrowOwner);
            arrow.SetActive(true);
            var arrowTransform = arrow.transform;
            // worldPositionStays is false, so the offset and rotation set next are relative to the
            // target.
            arrowTransform.SetParent(target(), false);
            arrowTransform.localPosition = positionOffset;
            arrowTransform.localEulerAngles = rotationEuler;
        }

        //Hide arrow near hit ui element or map object
        public void HideArrow(object arrowOwner)
        {
            OverheadIconInstanceHolderTransform arrow;
            if (overheadArrowUi.TryGetValue(arrowOwner, out arrow) && arrow != null)
            {
                // Overhead arrows are only hidden and stay cached for reuse.
                arrow.icon.gameObject.SetActive(false);
            }
            if (uiArrow.ContainsKey(arrowOwner))
            {
                // Prefab arrows are destroyed and forgotten; the next ShowArrow creates a new
                // instance.
                Destroy(uiArrow[arrowOwner]);
                uiArrow.Remove(arrowOwner);
            }
        }

        // Highlight specific world location with dark overlay by rect
        public void ShowRectAt(IWorldPositionProvider provider, Vector2 rectSize, Vector2 rectOffset, bool isShadowVisible = true)
        {
            gui.tutorialMsg.ShowRectAt(provider, rectSize, rectOffset, isShadowVisible);
        }

        // Highlight specific ui element with dark overlay by rect
        public void ShowRectAt(RectTransform rectTransform, Vector2 rectOffset, bool isShadowVisible = true)
        {
            gui.tutorialMsg.ShowRectAt(rectTransform, rectOffset, isShadowVisible);
        }

        /// <summary>
        /// Forwards to the tutorial message UI with only the shadow flag, unlike the ShowRectAt
        /// overloads, which pass a target.
        /// </summary>
        public void ShowBlockRect(bool isShadowVisible = true)
        {
            gui.tutorialMsg.ShowBlockRect(isShadowVisible);
        }

        public void HideRect()
        {
            gui.tutorialMsg.HideRect();
        }

        // Helper method for decorator mode interception
        public bool IsClubInEditingMode()
        {
            return equipmentInteractionProvider.isInEditMode;
        }

        public void SetFriendsButtonActive(bool active)
        {
            // Clears suspension first so that ForceShow is not overridden by the tutorial's HUD
            // suspension.
            gui.hud.Get<FriendsHudButton>().IsSuspended = false;
            gui.hud.Get<FriendsHudButton>().ForceShow(active);
        }

        public void LockCamera(bool lockValue)
        {
            Debug.Log($"Locking camera to {lockValue}");

            // Takes the CameraController from the main camera.
            var cc = Camera.main.gameObject.GetComponent<View.CameraHelpers.CameraController>();
            // True forbids manual camera input and false allows it again.
            cc.states.ManualInputForbidden = lockValue;
        }
        
        public IRoomView GetRoomView(Data.Room.RoomType type_)
        {
            return clubInteractionProvider.GetRoomOfType(type_);
        }
        
        public View.Actors.IFruitTreeActor GetFruitTreeActor(int index)
        {
            // Looks up the first conductor-backed room of type JuiceBar.
            var greenhouse = clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.JuiceBar);
            if (greenhouse != null && greenhouse.RoomObject)
            {
                // The true argument includes inactive children. With two actors, index 1 returns
                // the second and index 2 returns null.
                var actors = greenhouse.RoomObject.GetComponentsInChildren<View.Actors.IFruitTreeActor>(true);
                if (actors.Length > index)
                    return actors[index];
            }
            return null;
        }
    }
}
