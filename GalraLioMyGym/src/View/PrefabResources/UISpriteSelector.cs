/*
 * Stores the two currency icons that UISelectableSprite copies into its Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.PrefabResources
{
    [AddComponentMenu("Kingdom/View/Prefab Resources/UI Sprite Selector")]
    [DisallowMultipleComponent]
    public class UISpriteSelector: MonoBehaviour
    {
        public Sprite coinsIcon;
        public Sprite fitbucksIcon;
    }
}
