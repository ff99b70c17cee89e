/*
 * Tutorial step that, on its first update, requests a repair of the first equipment whose estate
 * type id equals Id. It then finishes whether or not any equipment matched.
 */
using HutongGames.PlayMaker;
using JetBrains.Annotations;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class RepairEquipmentByIdStep : TutorialStep
    {
        public FsmInt Id;
        public bool SelectAfterFetch;

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnUpdate()
        {
            base.OnUpdate();
            foreach(var eq in EquipmentManager.Equipments.Values)
            {
                if(eq.estateType.id == Id.Value)
                {
                    // The price holds a single wrench resource with amount 0. The request also
                    // passes zeros and asks for the repair to happen in this frame.
                    var itemPrice = new ItemPrice();
                    itemPrice.Resources.Add(new Resource(new Wrench(), 0));
                    eq.RepairEquipmentRequest(itemPrice, 0, 0, repairInThisFrame: true);
                    Finish();
                    return;
                }
            }
            Finish();
        }
    }
}
