using System.Linq;
using GalraLio;
using GalraLio.MyGym;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using GeneralWindows = GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI
{
	/// <summary>
	/// Loads Guicollections from resources
	/// </summary>
	[SingletonResource("UI/GUICollections")]
	[CreateAssetMenu(menuName = "Kingdom/View/UI/GUI Collections", fileName = "GUICollections")]
  public class GUICollections : SingletonResource<GUICollections>{

// icons for UI
// range of indexes for specific group of icons:
// 0 resources
// 11-18 workouts/equpment
// 19-23 unlocals/states
// 24-33 date icons

    public TextIconsLibrary textIconsLibrary; // lib icon + text of them
    public TextIconsLibrary textIconsSmallLibrary; // lib icon + text of them

    public SpritesList shopBankTextures; // sprites of bank packs (Beltator, Whale...)

    public PrefabResources.WallFloorTextures wallFloorTextures; // wall and floor sprite pairs of the interior shop

    public SpritesList exerciseSpritesList; // sprites of ecxercises
    public SpritesList exerciseLevelSpritesList; // sprites of levels

    public SpritesList stateSpritesList; // sprites ofstates
	public SpritesList commonIcons;

	public SportsmenIconsList sportsmenIcons; // data of sportmen avatars
    public RankAchievementIconList rankAchievementIconList;

	/// <summary>
	/// These indexes fall in the 11-18 workouts range described above. An unknown type gets 0,
	/// which is a different icon group, not an error.
	/// </summary>
	public static int GetIconIdxForExerciseType(ExerciseType type) {
		switch (type) {
			case ExerciseType.Arms: return 13;
			case ExerciseType.Cardio: return 12;
			case ExerciseType.Legs: return 14;
			case ExerciseType.Torso: return 11;
			default: return 0;

		}
	}

	public static Sprite GetExerciseIcon(ExerciseType type) {
		// The index is applied to stateSpritesList, so that list has to follow the same index
		// layout.
		return instance.stateSpritesList.array[GetIconIdxForExerciseType(type)];
	}

    public Sprite GetSpriteCoins() {
        // An index outside the array is caught and logged, and the method returns null, so callers
        // must handle a missing sprite.
        try {
            return commonIcons.array[0];
        } catch {
            Debug.LogError("Cost : no sprite for resource");
        }
        return null;
    }

    /// <summary>
    /// Bucks sit at index 4 of commonIcons, coins at 0 and experience at 1. Reordering the asset
    /// changes which sprite each getter returns.
    /// </summary>
    public Sprite GetSpriteBucks() {
        try {
            return commonIcons.array[4];
        } catch {
            Debug.LogError("Cost : no sprite for resource");
        }
        return null;
    }

    public Sprite GetSpriteExp() {
        try {
            return commonIcons.array[1];
        } catch {
            Debug.LogError("Cost : no sprite for resource");
        }
        return null;
    }
}
}
