using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
	/// <summary>
	/// Allows to draw combobox as flag
	/// </summary>
	public class EnumFlagsAttribute : PropertyAttribute {}
	
}
