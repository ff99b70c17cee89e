using UnityEngine;

namespace GalraLio.MyGym.View.Actors.Setup
{
    /// <summary>
    /// Asset listing every kind of character the character presenter can spawn; the first entry
    /// whose type key matches a person is used for it.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Characters Setup Data Set")]
    public class CharactersSetupDataSet : ScriptableObject
    {
        public CharacterSetupData[] charactersSetupData;
    }
}
