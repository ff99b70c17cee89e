/*
 * Instantiates the prefab set chosen by the game mode under this object. For every MonoBehaviour
 * in the new instances that carries BindBridgeInterfaceAttribute, it fetches the logic of the
 * named type from the injection binder and links the two. Linking first calls each side's
 * [BindBridgeSubscribe] methods with the other, then has BindHelper bind events both ways. Each
 * linked pair and each instance is kept so that OnDestroy can unbind and destroy them.
 * AddPresentationPrefabs needs InjectionBinder to be injected first, or every presenter is only
 * logged as unpaired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Logic.Core;
using strange.extensions.injector.api;
using UnityEngine;

namespace BridgeBinder
{
	using strange.extensions.mediation.impl;

	/// <summary>
	/// Puts the presentation prefabs of the current game mode into the game scene and pairs each
	/// presenter marked [BindBridgeInterface(typeof(Logic))] with the context's instance of that
	/// logic: the [BindBridgeSubscribe] methods of both get the other one, and the
	/// [BindBridgeEvent] methods of each are subscribed to the events of the other.
	/// </summary>
	[DisallowMultipleComponent]
	public class BridgeBinder : View
	{
		[SerializeField] protected GameObject[] mainGamePresentationPrefabs = new GameObject[0];
		[SerializeField] protected GameObject[] demoLevelPresentationPrefabs = new GameObject[0];

		[Inject]
		public IInjectionBinder InjectionBinder { get; set; }

		private readonly List<GameObject> instances = new List<GameObject>();
		private readonly List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>();

		private const BindingFlags methodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public void AddPresentationPrefabs()
		{
			// Any mode other than GameMode.MainGame uses the demo set, and null slots in either
			// array are skipped.
			var prefabs = PersistentCore.gameMode == GameMode.MainGame ? mainGamePresentationPrefabs : demoLevelPresentationPrefabs;
			foreach (var prefab in prefabs.Where(p => p != null))
			{
				var instance = Instantiate(prefab, transform, false);
				instances.Add(instance);
				// The true argument includes inactive children, so presenters on disabled objects
				// are paired too.
				foreach (var presenter in instance.GetComponentsInChildren<MonoBehaviour>(true))
				{
					Pair(presenter);
				}
			}
		}

		private void Pair(MonoBehaviour presenter)
		{
			var attribute = (BindBridgeInterfaceAttribute)Attribute.GetCustomAttribute(presenter.GetType(), typeof(BindBridgeInterfaceAttribute), true);
			if (attribute == null)
			{
				return;
			}

			var logic = InjectionBinder?.GetInstance(attribute.InterfaceType);
			if (logic == null)
			{
				Debug.LogError($"BridgeBinder: no {attribute.InterfaceType.Name} to pair with {presenter.GetType().Name}.");
				return;
			}

			Subscribe(presenter, logic);
			Subscribe(logic, presenter);
			BindHelper.BindEvents(presenter, logic);
			BindHelper.BindEvents(logic, presenter);
			pairs.Add(new KeyValuePair<object, object>(presenter, logic));
		}

		private static void Subscribe(object target, object partner)
		{
			// Walking the base types with DeclaredOnly finds private methods declared on base
			// classes, which GetMethods on the derived type alone does not return.
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (var method in type.GetMethods(methodFlags | BindingFlags.DeclaredOnly))
				{
					var parameters = method.GetParameters();
					// A method is invoked only if it has exactly one parameter that the partner
					// fits. For example, a presenter's Subscribe(FriendsListLogic) is called with
					// the FriendsListLogic instance and skipped for any other partner.
					if (method.IsDefined(typeof(BindBridgeSubscribeAttribute), true)
					    && parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(partner))
					{
						method.Invoke(target, new[] { partner });
					}
				}
			}
		}

		protected override void OnDestroy()
		{
			foreach (var pair in pairs)
			{
				BindHelper.UnbindEvents(pair.Key, pair.Value);
				BindHelper.UnbindEvents(pair.Value, pair.Key);
			}
			pairs.Clear();

			// Unity's null check skips instances already destroyed elsewhere.
			foreach (var instance in instances.Where(i => i != null))
			{
				Destroy(instance);
			}
			instances.Clear();

			base.OnDestroy();
		}
	}
}
