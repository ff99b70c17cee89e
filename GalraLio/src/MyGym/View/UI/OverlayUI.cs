using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Scene component holding inspector-assigned references to the save-conflict view and the
    /// modal confirm window, which the overlay adapters look up.
    /// </summary>
    public class OverlayUi : MonoBehaviour
    {
        [SerializeField, EditorAssigned] public SaveConflictView saveConflict;
        [SerializeField, EditorAssigned] public ModalConfirmWindow modalConfirmWindow;
    }
}
