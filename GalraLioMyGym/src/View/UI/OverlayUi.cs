/*
 * A component holding editor-assigned references to a save-conflict view and a modal confirmation
 * window, so other code can reach them.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class OverlayUi : MonoBehaviour 
    {
        [SerializeField, EditorAssigned]
        public SaveConflictView saveConflict;
        
        [SerializeField, EditorAssigned]
        public ModalConfirmWindow modalConfirmWindow;
    }
}
