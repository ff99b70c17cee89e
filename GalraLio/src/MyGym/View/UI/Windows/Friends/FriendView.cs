/*
 * An empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Windows.Friends
{
    public class FriendView : MonoBehaviour
    {
      
    }
}
