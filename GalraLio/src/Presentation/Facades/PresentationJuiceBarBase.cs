/*
 * Abstract Unity presentation facade for the juice bar, bound to the juice bar logic facade
 * through bridge attributes. On Awake it looks up the juice bar room, indexes that room's fruit
 * tree actors by game object name, and finds the root transform that holds the juice trays. Logic
 * events then drive the tray visuals: a consume start instantiates the matching drink prefab under
 * the tray slot named after the equipment, and a consume end destroys everything under that slot.
 * Subclasses supply tree initialization, tree updates and cursor objects, while the other public
 * methods are empty virtual hooks.
 */
using UnityEngine;
using View.Actors;
using BridgeBinder;
using Data.PlayerProfile;
using System.Collections.Generic;
using System.Linq;
using APIExtensions;
using View.Rooms;
using Data.Character;
using Presentation.Base;

using IFruitTreeActorDict = System.Collections.Generic.Dictionary<string, View.Actors.IFruitTreeActor>;


namespace Presentation.Facades
{

	[BindBridgeInterface(typeof(Logic.JuiceBar.Facade.LogicJuiceBar))]
	public abstract class PresentationJuiceBarBase : BasePresentationFacade<Logic.JuiceBar.Facade.LogicJuiceBar>, IFruitTreeActorSharedDataProvider
	{
		#region Constants

		/// <summary>
		/// Name searched for, at any depth, under the room's view object to find the trays root.
		/// </summary>
		private static readonly string juiceTraysRootObjectName = "_JuiceTrays";

		#endregion


		#region Serialized fields

		[Header("Juice drinks")]
		[SerializeField]
		protected JuiceBarDrinkPrefabs juiceDrinks;

		#endregion


	    #region Fields

	    protected IRoomView juiceBarRoomView;

	    /// <summary>
	    /// Keyed by game object name. It stays null when the room or its fruit tree actors are not
	    /// found, which UpdateActorsDisplayMode checks for.
	    /// </summary>
	    protected IFruitTreeActorDict actors;

	    /// <summary>
	    /// Root transform for all juice trays in the bar.
	    /// </summary>
	    protected Transform juiceTraysRoot;
		
		#endregion


		#region Lifecycle

		protected PresentationJuiceBarBase()
		{
			
		}

		[BindBridgeSubscribe]
		protected void Subscribe(Logic.JuiceBar.Facade.LogicJuiceBar logicJuiceBar)
		{
			// Called through the bridge binding, this stores the logic facade in the field
			// inherited from the base class.
			this.logic = logicJuiceBar;
		}

	    protected void Awake()
	    {
	        //
	        //	Initialize fruit trees
	        //

			var juiceBarRoomView = this.clubInteractionProvider.GetRoomOfType(Data.Room.RoomType.JuiceBar);
			// The room must exist and its roomObject must be a live Unity object. Otherwise
			// juiceBarRoomView, actors and juiceTraysRoot all stay unset.
			if (juiceBarRoomView != null && juiceBarRoomView.roomObject)
			{
				this.juiceBarRoomView = juiceBarRoomView;

			    // Passing true also collects actors on inactive children.
			    var fruitTreeActorsInScene = juiceBarRoomView.roomObject.GetComponentsInChildren<IFruitTreeActor>(true);
			    if (fruitTreeActorsInScene != null && fruitTreeActorsInScene.Count() > 0)
			    {
			        // Grouping by name keeps only the first actor for each name. Two trees both
			        // named "Apple" therefore give one entry instead of making ToDictionary throw
			        // on a duplicate key.
			        this.actors = fruitTreeActorsInScene
			                       .GroupBy(x => x.gameObject.name, (key, group) => group.FirstOrDefault())
			                       .ToDictionary(k => k.gameObject.name, v => v);
			    }

				//	Get reference to root parent of all juice trays.
			    this.juiceTraysRoot = juiceBarRoomView.viewObject.transform.FindDeepChild(juiceTraysRootObjectName);
            }
        }

		protected void Start()
		{

		}
		
		protected void OnDestroy()
		{
		}
	    
		#endregion


        #region Public abstract methods

	    public abstract void InitTree(string name, bool unlocked, bool canUnlock, int unlockLevel, Data.Cost unlockCost,
	        int numFruits, int maxFruits, System.TimeSpan regenTotalTime, System.TimeSpan regenNextTimeLeft);

	    public abstract void UpdateFruitTree(string name, bool unlocked, bool canUnlock, int numFruits,
	        System.TimeSpan regenTotalTime, System.TimeSpan regenNextTimeLeft);

	    public abstract GameObject GetCursorObject(IFruitTreeActor actor);

        #endregion


        #region Public voila methods

		public virtual void BuyShortageOfFruits(Data.JuiceBar.JuiceRecipesTableData recipe)
        {
        }

        public virtual void UpdateMakeJuice()
        {
        }

        public virtual void SelectFruitTreeByIndex(int index)
        {
        }

        public virtual void ShowMakeJuiceUI()
        {
        }

		#endregion


		//
		//	Running logic events 
		//

		#region Running logic events


		/// <summary>
		/// Refer to <see cref="LogicJuiceBarBase.onJuiceConsumeStarted"/>
		/// </summary>
		[BindBridgeEvent("onJuiceConsumeStarted")]
		void OnJuiceConsumeStarted(int personId, int equipmentId, ResourceType juiceType)
		{
			// If the character or the equipment actor is missing, the event is dropped without a
			// warning.
			var charActor = this.characterInteractionProvider.GetCharacterActor(personId);
			if (charActor != null)
			{
				var juiceTrayActor = this.equipmentInteractionProvider.GetEquipmentActor(equipmentId);
				if (juiceTrayActor != null)
				{
					// Slots are matched by the equipment's static name, so each slot under the
					// trays root must be named after its tray equipment.
					string equipmentName = juiceTrayActor.equipmentInfo.staticEquipmentName as string;

					var traySlot = this.juiceTraysRoot.FindDeepChild(equipmentName);
					if (traySlot != null)
					{
						// The first entry whose juice matches supplies the prefab, and any later
						// entries for the same juice are ignored.
						var prefab = this.juiceDrinks.array.Where(x => x.juice == juiceType).Select(x => x.prefab).FirstOrDefault();
						if (prefab != null)
						{
						    // Passing false keeps the prefab's local transform values, so the
						    // drink is placed relative to the slot.
						    GameObject.Instantiate(prefab, traySlot, false);
						}
						else
						{
							Debug.LogWarningFormat("No prefab set for Juice Type '{0}' in the 'Juice Drinks' list.", juiceType);
						}

					}
					else
					{
						Debug.LogWarningFormat("Cannot find placement point named {0} within object '{1}/{2}", equipmentName, this.juiceBarRoomView.viewObject.name, juiceTraysRootObjectName);
					}
				}
			}
		}

		[BindBridgeEvent("onJuiceConsumeEnded")]
		void OnJuiceConsumeEnded(int personId, int equipmentId)
	    {
			var charActor = this.characterInteractionProvider.GetCharacterActor(personId);
			if (charActor != null)
			{
				var juiceTrayActor = this.equipmentInteractionProvider.GetEquipmentActor(equipmentId);
				if (juiceTrayActor != null)
				{
					string equipmentName = juiceTrayActor.equipmentInfo.staticEquipmentName as string;

					var traySlot = this.juiceTraysRoot.FindDeepChild(equipmentName);
					if (traySlot != null)
					{
						//	A last-sip has occurred, and juice is delivered (can actually be more than one sip per delivery), 
						//	destroy the juice cup.
						foreach(Transform child in traySlot)
					    {
							Destroy(child.gameObject);
						}
					}
					else
					{
						Debug.LogWarningFormat("Cannot find placement point named {0} within object '{1}/{2}", equipmentName, this.juiceBarRoomView.viewObject.name, juiceTraysRootObjectName);
					}
				}
			}
		}
		#endregion
		
		
		#region Protected voila methods

		/// <summary>
		/// Pushes the room view's current display mode to every indexed fruit tree. It does nothing
		/// when no actors were indexed.
		/// </summary>
		protected void UpdateActorsDisplayMode(string roomName)
		{
			if (this.actors != null)
			{
			    // A non-null actors field means Awake found the room, so juiceBarRoomView is set
			    // here.
			    var currentDisplayMode = this.juiceBarRoomView.actorsDisplayMode;

			    foreach (var actor in this.actors.Values)
			    {
			        actor.SetDisplayMode(currentDisplayMode);
			    }
            }
		}
		#endregion
	}
}
