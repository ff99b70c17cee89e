/*
 * Keeps at most one selected object per registered selectable type and broadcasts every change.
 * AddSelectorType must run first for each type; it stores that type's null object, the placeholder
 * meaning nothing is selected. Every lookup indexes the dictionaries by type, so an unregistered
 * type throws KeyNotFoundException. Select and both Deselect overloads swap the stored entry, then
 * call ChangeSelectionFromTo, which sends the injected signal and calls OnChangeSelection on the
 * old and new objects. ForbidSelection clears all selections, then blocks new selections and
 * change notices until AllowSelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.CoreInteraction
{
    public class SelectableSelectionChanged : Signal<ISelectable, bool> {}

    public class Selector : ISelector, ISelectorConfigurator
    {
        private Dictionary<ISelectableType, ISelectable> selectedObjects = new Dictionary<ISelectableType, ISelectable>();

        private Dictionary<ISelectableType, ISelectable> nullObjects = new Dictionary<ISelectableType, ISelectable>();
        
        [Inject]
        public SelectableSelectionChanged SelectableSelectionChanged { get; set; }

        private bool selectionForbidden;
        
        public void Select(ISelectable selectable)
        {
            // Selecting the current object again, or any object while forbidden, does nothing, so
            // no duplicate notices go out.
            if (IsSelected(selectable) || selectionForbidden)
            {
                return;
            }
            // The previous entry of the same type is replaced, so selecting a second object of one
            // type deselects the first.
            var oldSelectable = selectedObjects[selectable.Type];
            selectedObjects[selectable.Type] = selectable;
            ChangeSelectionFromTo(oldSelectable, selectable);
        }

        public void Deselect(ISelectable selectable)
        {
            if (!IsSelected(selectable))
            {
                return;
            }
            var oldSelectable = selectedObjects[selectable.Type];
            var newSelectable = nullObjects[selectable.Type];
            selectedObjects[selectable.Type] = newSelectable;
            ChangeSelectionFromTo(oldSelectable, newSelectable);
        }

        public void Deselect(ISelectableType type)
        {
            var oldSelectable = selectedObjects[type];
            if (IsNull(oldSelectable))
            {
                return;
            }
            selectedObjects[type] = nullObjects[type];
            var newSelectable = nullObjects[type];
            ChangeSelectionFromTo(oldSelectable, newSelectable);
        }

        public void DeselectAll()
        {
            // Iterates over a copy because Deselect writes into selectedObjects during the loop;
            // null entries are skipped.
            foreach (var item in selectedObjects.Values.ToList())
            {
                if (item != null)
                {
                    Deselect(item);
                }
            }
        }
        
        public T GetSelected<T>() where T: class, ISelectable
        {
            return selectedObjects.Values.FirstOrDefault(selectable => selectable is T) as T;
        }

        public ISelectable GetSelectedObjectOf(ISelectableType type)
        {
            return selectedObjects[type];
        }

        public void AllowSelection()
        {
            selectionForbidden = false;
        }

        public void ForbidSelection()
        {
            // Deselection runs before the flag is set because ChangeSelectionFromTo is silent
            // while selection is forbidden, and listeners would otherwise miss the deselect.
            DeselectAll();
            selectionForbidden = true;
        }
        
        public bool IsSelected(ISelectable selectable)
        {
            if (selectable == null)
            {
                throw new ArgumentNullException(nameof(selectable));
            }

            return selectable.Equals(selectedObjects[selectable.Type]);
        }

        public void AddSelectorType(ISelectableType type, ISelectable nullObject = null)
        {
            selectedObjects.Add(type, nullObject);
            nullObjects.Add(type, nullObject);

        }

        private void ChangeSelectionFromTo(ISelectable currentSelection, ISelectable selectable)
        {
            if (selectionForbidden)
            {
                return;
            }
            // The signal is dispatched even when either side is null, so listeners must accept a
            // null object; only OnChangeSelection is skipped for null.
            SelectableSelectionChanged.Dispatch(currentSelection, false);
            currentSelection?.OnChangeSelection(false);
            
            SelectableSelectionChanged.Dispatch(selectable, true);
            selectable?.OnChangeSelection(true);
        }

        private bool IsNull(ISelectable selectable)
            => selectable == null || selectable.Equals(nullObjects[selectable.Type]);
        
        /// <summary>
        /// True only when the stored entry differs from the type's null object; a null type gives
        /// false.
        /// </summary>
        public bool IsSelected(ISelectableType selectableType)
            => selectableType != null && !object.Equals(selectedObjects[selectableType], nullObjects[selectableType]);
    }
}
