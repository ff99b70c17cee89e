/*
 * BasePresentationCommon finds the GUIRoot object named "_GUIRoot" once and caches it, and it asks
 * the main camera's CameraController to glide to a point. BasePresentationNested pairs a presenter
 * with its logic object and a parent presenter, both given in its constructor.
 */
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Base
{
    public struct BasePresentationCommon
    {
        GUIRoot _gui;
        public GUIRoot gui
        {
            get
            {
                return GetGUI();
            }
        }

        GUIRoot GetGUI()
        {
            // The cache is only filled once a lookup succeeds, so a null result is looked up again
            // on the next access.
            if (_gui != null)
                return _gui;

            _gui = GameObjectExtension.FindComponent<GUIRoot>("_GUIRoot");

            return _gui;
        }

        /// <summary>
        /// Nothing happens without a main camera or a CameraController on it, and onComplete is
        /// then never invoked. Only x and z of the position are used; y is ignored.
        /// </summary>
        public void TransitionCameraTo(Vector3 position, System.Action<bool> onComplete)
        {
            Camera cam = Camera.main;
            if (cam != null)
            {
                CameraController cameraController = cam.GetComponent<CameraController>();
                if (cameraController != null)
                {
                    cameraController.AutoMoveTo(position.x, position.z, onComplete);
                }
            }
        }
    }

    public class BasePresentationNested<TLogicNested, TParentPresentationFacade> : BasePresentationNested<TParentPresentationFacade>
        where TLogicNested : BaseLogicNested
        where TParentPresentationFacade : BasePresenter
    {
        protected TLogicNested logic;

        public BasePresentationNested(TLogicNested logic, TParentPresentationFacade parentFacade)
        {
            this.logic = logic;
            // parent is inherited from the single-parameter base class.
            this.parent = parentFacade;
        }
    }
}
