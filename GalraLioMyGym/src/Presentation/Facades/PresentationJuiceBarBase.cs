/*
 * Connects the juice bar logic to its Unity scene. On Awake it finds the juice bar room view,
 * indexes that room's fruit tree actors by GameObject name and locates the juice tray root. When a
 * drink starts being consumed, a drink prefab is spawned under the tray point named after the
 * equipment. When it ends, everything under that point is destroyed. Awake has to run before these
 * callbacks, because they read the tray root it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Presentation.Facades
{
	/// <summary>
	/// Base presenter for the juice bar; subclasses implement the abstract tree and cursor members
	/// and may override the empty virtual hooks.
	/// </summary>
	public abstract class PresentationJuiceBarBase : BasePresenter<PresentationJuiceBarBase, LogicJuiceBar>, IFruitTreeActorSharedDataProvider
	{
		/// <summary>
		/// Drink prefabs looked up by matching each entry's storable_id against the juice type's
		/// Id.
		/// </summary>
		[SerializeField] [Header("Juice drinks")] protected JuiceBarDrinkPrefabs juiceDrinks;

		protected IRoomView juiceBarRoomView                     = null;
		protected Dictionary<string, IFruitTreeActor> actors     = null;
		protected Transform juiceTraysRoot                       = null;

		private static readonly string juiceTraysRootObjectName = "_JuiceTrays";


		protected override void Awake()
		{
			base.Awake();
			juiceBarRoomView = clubInteractionProvider.GetRoomOfType(RoomType.JuiceBar);

			if (juiceBarRoomView != null && juiceBarRoomView.RoomObject)
			{
				IFruitTreeActor[] actorsArray = juiceBarRoomView.RoomObject.GetComponentsInChildren<IFruitTreeActor>(true);
				// If no actors are found, the actors field stays null, and UpdateActorsDisplayMode
				// checks for that.
				if (actorsArray != null && actorsArray.Length > 0)
				{
					// Grouping by name keeps only the first actor of each name, so ToDictionary
					// cannot throw on duplicates; for example, two actors named "Tree" produce one
					// entry.
					actors = actorsArray.GroupBy(x => x.gameObject.name, 
						(key, group) => group.FirstOrDefault()).
						ToDictionary(k => k.gameObject.name, v => v);
				}

				juiceTraysRoot = juiceBarRoomView.ViewObject.transform.FindDeepChild(juiceTraysRootObjectName);
			}
		}

		public abstract void InitTree(string name, bool unlocked, bool canUnlock, int unlockLevel, Cost unlockCost, int numFruits, int maxFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);

		public abstract void UpdateFruitTree(string name, bool unlocked, bool canUnlock, int numFruits, TimeSpan regenTotalTime, TimeSpan regenNextTimeLeft);

		public abstract GameObject GetCursorObject(IFruitTreeActor actor);

		public virtual void BuyShortageOfFruits(JuiceRecipesTableData recipe)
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

		/// <summary>
		/// If either the character or the equipment cannot be resolved, this returns without
		/// logging; the tray point's name must equal the equipment's staticEquipmentName.
		/// </summary>
		internal void OnJuiceConsumeStarted(int personId, int equipmentId, StorableType juiceType)
		{
			ICharacterActor characterActor = characterInteractionProvider.GetCharacterActorBy(personId);
			if (characterActor != null)
			{
				IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
				if (equipmentActor != null)
				{
					string equipmentName = equipmentActor.equipmentInfo.staticEquipmentName;
					Transform drinkLocation = juiceTraysRoot.FindDeepChild(equipmentName);

					if (drinkLocation != null)
					{
						// If several entries share the same id, only the first one's prefab is
						// used.
						GameObject prefab = juiceDrinks.array.Where(x => x.storable_id == juiceType.Id).Select(x => x.prefab).FirstOrDefault();
						if (prefab != null)
						{
							// Passing false for worldPositionStays keeps the prefab's local
							// transform, so the drink sits at the tray point.
							UnityEngine.Object.Instantiate(prefab, drinkLocation, false);
						}
						else
						{
							Debug.LogWarningFormat("No prefab set for Juice Type '{0}' in the 'Juice Drinks' list.", juiceType);
						}
					}
					else
					{
						Debug.LogWarningFormat("Cannot find placement point named {0} within object '{1}/{2}", equipmentName, juiceBarRoomView.ViewObject.name, juiceTraysRootObjectName);
					}
				}
			}
		}
		/// <summary>
		/// Destroys every child of the tray point, not only the drink spawned by
		/// OnJuiceConsumeStarted.
		/// </summary>
		internal void OnJuiceConsumeEnded(int personId, int equipmentId)
		{
			ICharacterActor characterActor = characterInteractionProvider.GetCharacterActorBy(personId);
			if (characterActor != null)
			{
				IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
				if (equipmentActor != null)
				{
					string equipmentName = equipmentActor.equipmentInfo.staticEquipmentName;
					Transform drinkLocation = juiceTraysRoot.FindDeepChild(equipmentName);
					if(drinkLocation != null)
					{
						foreach(Transform tr in drinkLocation)
						{
							Destroy(tr.gameObject);
						}
					}
					else
					{
						Debug.LogWarningFormat("Cannot find placement point named {0} within object '{1}/{2}", equipmentName, juiceBarRoomView.ViewObject.name, juiceTraysRootObjectName);
					}
				}
			}
		}

		/// <summary>
		/// Applies the room view's current display mode to every indexed fruit tree actor, and does
		/// nothing when no actors were found.
		/// </summary>
		protected void UpdateActorsDisplayMode(string roomName)
		{
			if(actors != null)
			{
				DisplayMode mode = juiceBarRoomView.ActorsDisplayMode;
				foreach(var actor in actors.Values)
				{
					actor.SetDisplayMode(mode);
				}
			}
		}
	}
}
