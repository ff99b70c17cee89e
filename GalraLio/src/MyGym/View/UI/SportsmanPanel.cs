/*
 * Panel that shows a sportsman's icon and name for the selected character. Init subscribes it to a
 * character interaction provider's selection events, and OnDestroy unsubscribes them. Selecting a
 * person with sportsman info activates the panel and fills in the icon and name, while any
 * deselection hides it. Setting the icon looks up the sprite in the GUICollections singleton by
 * the SportsmanType value, and hides the panel when the singleton or the sprite is missing.
 */
namespace GalraLio.MyGym.View.UI
{
    using Base;
    using CustomAssets.Lists;
    using Data.Person;
    using Data.Person.Info;
    using Presentation;
    using Presentation.Providers;
    using GalraLio.MyGym.Core;
    using GalraLio.MyGym.Core.Assets;
    using UnityEngine;

    public class SportsmanPanel : UIGenericMonoBehaviour
    {
        private ICharacterInteractionProvider characterInteractionProvider;

        public SportsmanType icon { set { this.SetIcon (value); } }
        public string text { set { genericView.SetText ("txtName", value); } }

        private void Awake ()
        {
            // Setting a default icon on wake also hides the panel at once when no sprite source is
            // available.
            icon = SportsmanType.Sportsman_0;
        }

        public void Init(ICharacterInteractionProvider characterInteractionProvider)
        {
            // A null provider is ignored, which leaves the panel unsubscribed and OnDestroy with
            // nothing to undo.
            if (characterInteractionProvider != null)
            {
                this.characterInteractionProvider = characterInteractionProvider;
                characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
                characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
            }
        }

        private void OnDestroy()
        {
            if (characterInteractionProvider != null)
            {
                characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
                characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
                characterInteractionProvider = null;
            }
        }

        private void SetIcon (SportsmanType value)
        {
            if (SingletonResource<GUICollections>.instance == null)
            {
                gameObject.SetActive (false);
                return;
            }

            // The enum value is the index into sportsmenIcons.items, so that list must follow the
            // order of SportsmanType.
            var sprite = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;

            if (sprite == null)
            {
                gameObject.SetActive (false);
                return;
            }

            genericView.SetSprite ("icon", sprite);
        }

        public void OnCharacterSelected (IPersonInfo personInfo, bool focus)
        {
            // Selections without sportsman info leave the panel as it was.
            if (!(personInfo is IPersonSportsmanInfo))
                return;

            var sportsmanInfo = personInfo as IPersonSportsmanInfo;
            if (sportsmanInfo != null)
            {
                gameObject.SetActive (true);
                // Uses the current sportsman type, or the next one.
                this.icon = sportsmanInfo.currentOrNextSportsmanType;
                this.text = sportsmanInfo.name;
            }
        }

        public void OnCharacterDeselected (IPersonInfo personInfo)
        {
            // Hides for any deselected person, whether a sportsman or not.
            gameObject.SetActive (false);
        }
    }
}
