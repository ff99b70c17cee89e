using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager
{
    public delegate void EquipmentPlacementUpdated(int id, EquipmentPlacement placement);

    /// <summary>
    /// What the equipment logic asks of the equipment presenter: create, bind, remove and
    /// animate equipment actors, and the placement preview of a bought item.
    /// </summary>
    public interface IPresentationEquipmentManager : IPresenter<IEquipmentManager, IPresentationEquipmentManager>
    {
        void CreateEquipmentRequest(int id, IEquipmentInfo equipmentInfo);
        void BindStaticEquipmentRequest(int id, StaticEquipmentID staticEquipmentId, IEquipmentInfo equipmentInfo);
        void DestroyEquipmentRequest(int id);
        void EquipmentStartExerciseRequest(int id, int exerciseAnimation, float speed);
        void EquipmentSwitchExerciseRequest(int id, int exerciseAnimation, float speed);
        void EquipmentEndExerciseRequest(int id);
        bool EquipmentStartPreviewModeRequest(IEquipmentInfo equipmentInfo, Action<EquipmentPlacement?> onPreviewComplete);
        void EquipmentEndPreviewModeRequest();
        IEnumerable<KeyValuePair<StaticEquipmentID, StaticEquipmentInfo>> GetStaticEquipmentList();
    }
}
