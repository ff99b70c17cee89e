using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// Gives the parts of a UI object names (aliases) so that code reaches them by alias rather
    /// than by hierarchy path. Every descendant carrying a UIGenericViewItem is an item of this
    /// view; a descendant carrying its own UIGenericView is a sub-view, and what lies under it
    /// belongs to that sub-view. An alias is the component's alias, or the object's name when the
    /// alias is empty. An alias not found here is looked up in the view given to Init (the
    /// enclosing view), so sibling parts are reachable too.
    /// </summary>
    [DisallowMultipleComponent]
    public class UIGenericView : MonoBehaviour
    {
        public string alias;

        private readonly Dictionary<string, Transform> items = new Dictionary<string, Transform>();
        private readonly Dictionary<string, UIGenericView> subViews = new Dictionary<string, UIGenericView>();
        private readonly Dictionary<Button, UnityAction> buttonCallbacks = new Dictionary<Button, UnityAction>();
        private Transform findSiblingsParent;
        private bool initialized;

        /// <summary>
        /// Items and sub-views by alias.
        /// </summary>
        public Dictionary<string, Transform> itemsDic
        {
            get
            {
                EnsureInitialized();
                return items;
            }
        }

        public string Alias => string.IsNullOrEmpty(alias) ? gameObject.name : alias;

        /// <summary>
        /// Collects the items and sub-views under this object; aliases not found here are then
        /// looked up in the view on findSiblingsParent.
        /// </summary>
        public void Init(Transform findSiblingsParent)
        {
            this.findSiblingsParent = findSiblingsParent;
            Collect();
        }

        public Transform GetTransform(string alias, bool canBeMissing = false)
        {
            var found = Find(alias);
            if (found == null && !canBeMissing)
            {
                Debug.LogErrorFormat("UIGenericView '{0}': no item '{1}'", gameObject.name, alias);
            }
            return found;
        }

        public GameObject GetGameObject(string alias, bool canBeMissing = false)
        {
            var found = GetTransform(alias, canBeMissing);
            return found != null ? found.gameObject : null;
        }

        /// <summary>
        /// The items prefix1 .. prefixN.
        /// </summary>
        public GameObject[] GetGameObjects(string prefix, int count)
        {
            var result = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = GetGameObject(prefix + (i + 1));
            }
            return result;
        }

        public T GetComponent<T>(string alias)
        {
            var found = GetTransform(alias);
            return found != null ? found.GetComponent<T>() : default(T);
        }

        public T GetComponentInChildren<T>(string alias)
        {
            var found = GetTransform(alias);
            return found != null ? found.GetComponentInChildren<T>() : default(T);
        }

        public UIGenericView GetSubView(string alias)
        {
            EnsureInitialized();
            if (subViews.TryGetValue(alias, out var view))
            {
                return view;
            }

            var found = Find(alias);
            view = found != null ? found.GetComponent<UIGenericView>() : null;
            if (view == null)
            {
                Debug.LogErrorFormat("UIGenericView '{0}': no sub-view '{1}'", gameObject.name, alias);
            }
            return view;
        }

        /// <summary>
        /// Shows the sub-view with this alias and hides the other sub-views of this view.
        /// </summary>
        public UIGenericView IsolateSubView(string alias)
        {
            EnsureInitialized();
            foreach (var pair in subViews)
            {
                pair.Value.gameObject.SetActive(pair.Key == alias);
            }
            return GetSubView(alias);
        }

        public void SetActive(string alias, bool active)
        {
            var found = GetTransform(alias);
            if (found != null)
            {
                found.gameObject.SetActive(active);
            }
        }

        public bool GetActive(string alias)
        {
            var found = GetTransform(alias);
            return found != null && found.gameObject.activeSelf;
        }

        /// <summary>
        /// Hides every item of this view.
        /// </summary>
        public void HideItems()
        {
            EnsureInitialized();
            foreach (var item in items.Values)
            {
                if (item != null)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides the children of the item while the item itself stays as it is.
        /// </summary>
        public void HideChildren(string alias)
        {
            var found = GetTransform(alias);
            if (found == null)
            {
                return;
            }
            foreach (Transform child in found)
            {
                child.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys everything under this view.
        /// </summary>
        public void DestroyChildren()
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
            items.Clear();
            subViews.Clear();
        }

        public void SetText(string alias, string text)
        {
            var label = GetComponent<Text>(alias);
            if (label != null)
            {
                label.text = text;
            }
        }

        public void SetSprite(string alias, Sprite sprite)
        {
            var image = GetComponent<Image>(alias);
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        public void SetSliderValue(string alias, float value)
        {
            var slider = GetComponent<Slider>(alias);
            if (slider != null)
            {
                slider.value = value;
            }
        }

        public void SetButtonCallback(string alias, System.Action callback)
        {
            var button = GetComponent<Button>(alias);
            if (button != null && callback != null)
            {
                // A callback set again replaces the one set before (a window shown again for
                // another purchase calls only the new one).
                UnityAction previous;
                if (buttonCallbacks.TryGetValue(button, out previous))
                {
                    button.onClick.RemoveListener(previous);
                }
                UnityAction call = () => callback();
                buttonCallbacks[button] = call;
                button.onClick.AddListener(call);
            }
        }

        public void SetToggleCallback(string alias, System.Action<bool> callback)
        {
            var toggle = GetComponent<Toggle>(alias);
            if (toggle != null && callback != null)
            {
                toggle.onValueChanged.AddListener(value => callback(value));
            }
        }

        public void SetToggelOn(string alias, bool on = true)
        {
            var toggle = GetComponent<Toggle>(alias);
            if (toggle != null)
            {
                toggle.isOn = on;
            }
        }

        /// <summary>
        /// Gives an item a new alias.
        /// </summary>
        public void Rename(string alias, string newAlias)
        {
            var found = GetTransform(alias);
            if (found == null)
            {
                return;
            }
            items.Remove(alias);
            SetAlias(found, newAlias);
            items[newAlias] = found;
        }

        /// <summary>
        /// Copies an item next to the original and registers the copy under a new alias.
        /// </summary>
        public Transform Duplicate(string alias, string newAlias)
        {
            var found = GetTransform(alias);
            if (found == null)
            {
                return null;
            }
            var copy = Instantiate(found.gameObject, found.parent, false).transform;
            SetAlias(copy, newAlias);
            items[newAlias] = copy;
            return copy;
        }

        private static void SetAlias(Transform target, string newAlias)
        {
            target.name = newAlias;
            var item = target.GetComponent<UIGenericViewItem>();
            if (item != null)
            {
                item.alias = newAlias;
            }
            var view = target.GetComponent<UIGenericView>();
            if (view != null)
            {
                view.alias = newAlias;
            }
        }

        private Transform Find(string alias)
        {
            EnsureInitialized();
            if (items.TryGetValue(alias, out var found) && found != null)
            {
                return found;
            }

            if (findSiblingsParent != null && findSiblingsParent != transform)
            {
                var parentView = findSiblingsParent.GetComponent<UIGenericView>();
                if (parentView != null && parentView != this)
                {
                    return parentView.FindOwn(alias);
                }
            }
            return null;
        }

        private Transform FindOwn(string alias)
        {
            EnsureInitialized();
            return items.TryGetValue(alias, out var found) ? found : null;
        }

        private void EnsureInitialized()
        {
            if (!initialized)
            {
                Collect();
            }
        }

        private void Collect()
        {
            initialized = true;
            items.Clear();
            subViews.Clear();
            CollectUnder(transform);
        }

        private void CollectUnder(Transform parent)
        {
            foreach (Transform child in parent)
            {
                var view = child.GetComponent<UIGenericView>();
                if (view != null)
                {
                    items[view.Alias] = child;
                    subViews[view.Alias] = view;
                    continue;
                }

                var item = child.GetComponent<UIGenericViewItem>();
                if (item != null)
                {
                    items[string.IsNullOrEmpty(item.alias) ? child.name : item.alias] = child;
                }
                CollectUnder(child);
            }
        }
    }

    /// <summary>
    /// Marks a part of a generic view and names it.
    /// </summary>
    public class UIGenericViewItem : MonoBehaviour
    {
        public string alias;
    }
}
