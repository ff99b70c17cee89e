/*
 * Activates the label in Start if the game is read-only; the check runs once, and nothing here
 * deactivates the label later.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public class ReadonlyModeHudLabel : strange.extensions.mediation.impl.View
    {
        [SerializeField, EditorAssigned] protected GameObject label;

        #region Inject
        [Inject] public Game Game { get; set; }
        #endregion

        protected override void Start()
        {
            base.Start();
            if (Game.IsReadOnly)
            {
                label.SetActive(true);
            }
        }
    }
}
