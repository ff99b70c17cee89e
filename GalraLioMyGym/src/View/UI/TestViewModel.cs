/*
 * Self-check for the data-binding setup, run once in Start. It looks in the running assembly for a
 * type whose full name contains "ProcessedByFody" and logs whether one was found. It then enables
 * the first child as the test label and attaches a handler to PropertyChanged through reflection.
 * Finally it sets DoesBindingWorksCorrectly to true and logs an error if the handler received no
 * change notification.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using UnityEngine;
using UnityWeld.Binding;


namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class TestViewModel : MonoBehaviour, INotifyPropertyChanged
    {
        bool _doesBindingWorksCorrectly;

        [Binding]
        public bool DoesBindingWorksCorrectly
        {
            get { return _doesBindingWorksCorrectly; }
            // Equal values return early, so setting the same value raises no event. Start's set
            // from the default false to true therefore notifies, unless the value was already
            // true.
            set
            {
                if (_doesBindingWorksCorrectly == value)
                {
                    return;
                }

                _doesBindingWorksCorrectly = value;
                OnPropertyChanged("DoesBindingWorksCorrectly");
            }
        }


        void Start()
        {
            // Check Fody works
            {
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                Type[] types = thisAssembly.GetTypes();
                // Null entries are skipped before FullName is read.
                if( types.Where(type => type != null).
                    Any( type => type.FullName.Contains("ProcessedByFody") ) )
                {
                    Debug.Log("Fody checker: Type flag is set");
                }
                else
                {
                    Debug.LogError("Fody checker: Type flag is NOT set");
                }
            }

            // Activate test label
            transform.GetChild(0).gameObject.SetActive(true);

            // Run test
            bool changedLocally = false;
            // Subscribed through reflection by event name. The handler sets a captured local flag
            // when the property name matches.
            GetType().GetEvent("PropertyChanged").AddEventHandler(this, new PropertyChangedEventHandler((sender, args) =>
            {
                if (args.PropertyName == "DoesBindingWorksCorrectly")
                {
                    changedLocally = true;
                }
            }));

            DoesBindingWorksCorrectly = true;

            if (!changedLocally)
            {
                // If we reach this, even view-model invokation changes nothing. So Fody is silently failed to do it's job and
                // bindings feature will be unexpectedly broken
                Debug.LogError("Fody didn't work well on this build. Nothing will work nice. Please rebuild the project. Just change some script a little and recompile. Soryan about this.");
            }
        }

#region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a subscriber removed in between
        /// cannot lead to a call on null.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

#endregion
    }
}
