/*
 * A toggle group that tracks which of its toggles is on as an index and raises two events when
 * that index changes. Toggles are collected from children whose group is this one. A listener on
 * each toggle updates the index, turns the previous toggle off and fires the events. Setting
 * CurrentIndex only turns a toggle on and lets that listener do the rest.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.Actions
{
public class ToggleGroupWithEvents : ToggleGroup
{
    [EditorAssigned, SerializeField]
    private bool invertOrder;
    
    [SerializeField]
    public UnityEvent OnToggledItemIndexChanging = new UnityEvent();
    [SerializeField]
    public UnityEvent OnToggledItemIndexChanged = new UnityEvent();
    
    private List<Toggle> toggles;

    private int currentIndex = -1;
    public int CurrentIndex
    {
        get => currentIndex;
        set
        {
            if ((toggles == null))
            {
                GetAllChildren();
            }

            // Out-of-range indices, including -1, are ignored and leave the current toggle as it
            // is.
            if (!(toggles.Count > 0 && value >= 0 && value < toggles.Count))
                return;

            toggles[value].isOn = true;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if ((toggles == null))
        {
            GetAllChildren();
        }
    }

    /// <summary>
    /// The setter only turns a toggle on. Assigning the field afterwards makes the stored index
    /// match even for -1, where no toggle turns on. If the index equals the one already stored, the
    /// listener sees no change and no events fire.
    /// </summary>
    public void ReInitialize(int index = -1)
    {
        GetAllChildren();
        SetAllTogglesOff();
        CurrentIndex = index;
        currentIndex = index;
    }

    private void GetAllChildren()
    {
        toggles = GetComponentsInChildren<Toggle>(true)
                  .Where(toggle => toggle.group == this)
                  .ToList();

        foreach (var toggle in toggles)
        {
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    var prevIndex = currentIndex;
                    // IndexOf runs when the event fires, so it sees the list after any reversal;
                    // with invertOrder the last child has index 0.
                    var newIndex = toggles.IndexOf(toggle);
                    currentIndex = newIndex;
					if (prevIndex != currentIndex)
					{
						if (prevIndex != -1 && prevIndex < toggles.Count)
						{
							toggles[prevIndex].isOn = false;
						}
						// Both events fire back to back, with the new index already stored, so
						// handlers of either one read the same CurrentIndex.
						OnToggledItemIndexChanging?.Invoke();
						OnToggledItemIndexChanged?.Invoke();
					}
				}
            });
        }

        // Reversing after the listeners are added is fine, because each listener finds its toggle
        // by reference, not by a captured position.
        if (invertOrder) toggles.Reverse();
    }
}
}
