/*
 * Turns a button click into a WindowRequested event that carries the serialized window type and
 * the current Options. Options is read at click time, so values set after Start still reach
 * subscribers.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD
{
	[RequireComponent(typeof(Button))]
	public class WindowOpener : MonoBehaviour
	{
		//editor
		[SerializeField, EditorAssigned]
		protected WindowTypes Type;
		//public
		public IWindowOptions Options { get; set; }

		/// <summary>
		/// The accessors forward to a backing delegate that starts as an empty lambda, so the click
		/// handler can invoke it without a null check when nobody is subscribed.
		/// </summary>
		public event Action<WindowTypes, IWindowOptions> WindowRequested
		{
			add { mWindowRequested += value; }
			remove { mWindowRequested -= value; }
		}

		//unity
		[UsedImplicitly]
		public void Start()
		{
			GetComponent<Button>().onClick.AddListener(() => mWindowRequested(Type, Options));
		}

		//private
		#region RequestWindow actions

		private Action<WindowTypes, IWindowOptions> mWindowRequested = (type, options) => { };
		#endregion
	}
}
