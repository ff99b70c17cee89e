/*
 * Gives a view lazy access to the UIGenericView on the same object, initialised on first access
 * with the transform under which its sibling views are found.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Base
{
    public abstract class UIGenericMonoBehaviourView : strange.extensions.mediation.impl.View
    {
        private UIGenericView _genericView;

        public UIGenericView genericView
        {
            get
            {
                if (_genericView != null)
                {
                    return _genericView;
                }

                _genericView = GetComponent<UIGenericView>();
                // When no UIGenericView is found, nothing is cached and the lookup repeats on the
                // next access.
                if (_genericView != null)
                {
                    var findSiblingsParent = _genericView.transform;
                    if (_genericView.transform.parent != null)
                    {
                        // GetComponentInParent starts at the parent itself, so the nearest
                        // UIGenericView above this one is used; a root object keeps its own
                        // transform.
                        var viewsParent = _genericView.transform.parent.GetComponentInParent<UIGenericView>();
                        findSiblingsParent = viewsParent?.transform;
                    }

                    _genericView.Init(findSiblingsParent);
                }

                return _genericView;
            }
        }
    }
}
