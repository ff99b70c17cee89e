/*
 * Base for clickable HUD elements. In Start it hooks the required Button's onClick first to the
 * overridable OnClick and then to the Clicked event.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(Button))]
	public abstract class HudButton : HudElement
	{
		public event Action Clicked = () => { };

		protected override void Start()
		{
			base.Start();
			GetComponent<Button>().onClick.AddListener(OnClick);
			GetComponent<Button>().onClick.AddListener(() => Clicked());
		}

		protected virtual void OnClick()
		{
		}
	}
}
