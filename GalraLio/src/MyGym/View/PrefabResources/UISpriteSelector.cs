/*
 * Component that holds two sprites set in the inspector, one for coins and one for fitbucks, for
 * other code to read.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.PrefabResources
{

    [AddComponentMenu("Kingdom/View/Prefab Resources/UI Sprite Selector")]
    [DisallowMultipleComponent]
    public class UISpriteSelector : MonoBehaviour
    {
        public Sprite coinsIcon;
        public Sprite fitbucksIcon;
    }
}
