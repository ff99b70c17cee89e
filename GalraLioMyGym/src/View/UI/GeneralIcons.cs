using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
	/// <summary>
	/// Icons, which can and should be used in UI for visual appearance. 
	/// </summary>
	[CreateAssetMenu(menuName = "MyGym/Icons/General", fileName = "GeneralIcons")]
	public class GeneralIcons : ScriptableObject
	{
		public Sprite DefaultAvatar;
		public Sprite DailyBonus;
		public Sprite AnyExercise; // Represents fifty-fifty visual icon for all exercises in scheduled exercise list.
		public Sprite AnyEquipment; // Represents fifty-fifty visual icon for all exercises in scheduled equipment list.
		public Sprite AdIcon;
		public Sprite Visitor;
		public Sprite SpecialOffer;

		[Tooltip("Used in bindings as default sprite")]
		[Header("Defaults")]
		public Sprite NullSprite;
        
		[Tooltip("PlaceHolder for floor")]
		public Sprite LoadingFloor;
		public Sprite Warning;
		public Sprite Energy;
	}
}
