/*
 * Base classes for presenters nested under a parent presenter. The one-parameter form exposes the
 * parent and the GUI root. The two-parameter form adds the logic object and sets both logic and
 * parent from its constructor, so subclasses pass them on through base(logic, parent).
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Events;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Presentation.Base
{
    public class BasePresentationNested<TParentPresentationFacade> where TParentPresentationFacade : BasePresenter
    {
        private BasePresentationCommon basePresentationCommon;
        /// <summary>
        /// Reads the GUI root through the shared common presentation object instead of holding its
        /// own reference.
        /// </summary>
        public GUIRoot gui => basePresentationCommon.gui;

        /// <summary>
        /// Only this class and its subclasses can assign it; the two-parameter constructor does so.
        /// </summary>
        public TParentPresentationFacade parent { get; protected set; }
    }

    public class BasePresentationNested<TLogicNested, TParentPresentationFacade> : BasePresentationNested<TParentPresentationFacade>
    where TLogicNested : Logic.FacadesBase.BaseLogicNested where TParentPresentationFacade : BasePresenter
    {
        protected TLogicNested logic;
        public BasePresentationNested(TLogicNested logic, TParentPresentationFacade parentFacade)
        {
            this.logic = logic;
            parent = parentFacade;
        }
    }

}
