/*
 * Turns toggles named in tabsGenericAliases into tabs over a list view. Awake gives each alias a
 * toggle callback. When a toggle turns on, OnTabSwitched finds that alias's position, stores it in
 * activeTab and passes it to onTabSwitchedCallback. SwitchTab goes the other way and turns a
 * toggle on by index.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;


namespace GalraLio.MyGym.View.UI.Base
{
    public abstract class UITabControlledList<T> : UIBaseViewList<T>
        where T : UIBaseViewListItem
    {
        public delegate void OnTabSwitchAction(int tabIndex);

        public string[] tabsGenericAliases;

        public OnTabSwitchAction onTabSwitchedCallback;

        public int activeTab { get; private set; }

        protected new void Awake()
        {
            base.Awake();
            // The aliases must be filled in before this runs, because only the aliases present now
            // get a callback.
            foreach (var tabAlias in tabsGenericAliases)
            {
                genericView.SetToggleCallback(tabAlias, (a) =>
                {
                    if (a)
                    {
                        OnTabSwitched(tabAlias);
                    }
                });
            }
        }

        private void OnTabSwitched(string tabAlias)
        {
            int index = -1;
            // There is no break, so with duplicate aliases the last match wins; an alias not in
            // the array leaves -1.
            for (int i = 0; i < tabsGenericAliases.Length; i++)
            {
                if (tabsGenericAliases[i] == tabAlias)
                {
                    index = i;
                }
            }
            activeTab = index;
            if (onTabSwitchedCallback != null) onTabSwitchedCallback(index);
        }

        public void SwitchTab(int tabIndex)
        {
            // tabIndex must be a valid index into tabsGenericAliases.
            genericView.SetToggelOn(tabsGenericAliases[tabIndex]);
        }
    }
}
