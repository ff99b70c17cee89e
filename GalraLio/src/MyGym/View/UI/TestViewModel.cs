/*
 * Runtime self-check for the weaving that data binding relies on. On Start it looks for a marker
 * type in the executing assembly, activates the first child, then sets a bound property and checks
 * that PropertyChanged fired. The setter raises the event only when the value actually changes.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [UnityWeld.Binding.Binding]
    public class TestViewModel : MonoBehaviour, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private bool _doesBindingWorksCorrectly;

        [UnityWeld.Binding.Binding]
        public bool DoesBindingWorksCorrectly
        {
            get => _doesBindingWorksCorrectly;
            set
            {
                if (_doesBindingWorksCorrectly == value)
                    return;

                _doesBindingWorksCorrectly = value;
                OnPropertyChanged(nameof(DoesBindingWorksCorrectly));
            }
        }

        private void Start()
        {
            // Any type whose full name contains "ProcessedByFody" counts as the marker. The result
            // is only logged.
            var isFodyWorks = Assembly.GetExecutingAssembly().GetTypes().Any(type => type.FullName.Contains("ProcessedByFody"));
            if (isFodyWorks)
            {
                Debug.Log("Fody checker: Type flag is set");
            }
            else
            {
                Debug.LogError("Fody checker: Type flag is NOT set");
            }

            transform.GetChild(0).gameObject.SetActive(true);

            // The listener is attached before the assignment. The field starts false, so setting
            // true passes the change check and should raise the event synchronously; otherwise
            // changedLocally stays false.
            var changedLocally = false;
            PropertyChanged += (sender, args) => 
            {
                if (args.PropertyName == nameof(DoesBindingWorksCorrectly))
                    changedLocally = true;
            };
            DoesBindingWorksCorrectly = true;

            if (!changedLocally)
            {
                Debug.LogError("Fody didn't work well on this build. Nothing will work nice. Please rebuild the project. Just change some script a little and recompile. Soryan about this.");
            }
        }

        /// <summary>
        /// Copies the delegate before the null check, so an unsubscription between the check and
        /// the call cannot leave a null.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
