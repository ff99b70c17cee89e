/*
 * Player profile presenter that adds nothing to the base: its Start only runs base.Start, so
 * storage stays null and storage-full warnings do nothing.
 */
using JetBrains.Annotations;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Presentation.Base;

using UnityEngine;


namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Player Profile Demo")]
    public class PresentationPlayerProfileDemo : PresentationPlayerProfileBase
    {
        #region MonoBehaviour
        protected void Start()
        {
            base.Start();
        }
        #endregion MonoBehaviour
    }
}
