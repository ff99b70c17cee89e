using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    /// <summary>
    /// Overhead hint bubble with one line of text above an actor.
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Hint Text Icon")]
    [DisallowMultipleComponent]
    public class HintTextIcon : MonoBehaviour
    {
        public Text txtHint;
    }
}
