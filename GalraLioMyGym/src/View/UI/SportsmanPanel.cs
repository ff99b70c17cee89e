/*
 * A panel that shows the icon and name of a selected sportsman and hides itself when a character
 * is deselected. Init subscribes to the provider's selection events and stores the provider so
 * OnDestroy can remove the same handlers; a null provider leaves the panel unsubscribed. Awake
 * applies the Sportsman_0 icon as a default, which also hides the panel if the GUI collections or
 * that sprite are missing.
 */
using UnityEngine;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Presentation.Providers;

namespace GalraLio.MyGym.View.UI
{
	public class SportsmanPanel : UIGenericMonoBehaviour
    {
        #region Fields
        
		private ICharacterInteractionProvider characterInteractionProvider;

        #endregion

        #region Properties

        public SportsmanType icon { set { this.SetIcon(value); } }
        public string text { set { this.genericView.SetText("txtName", value); } }
        
        #endregion

        #region Unity Methods
        
        private void Awake() {
            icon = SportsmanType.Sportsman_0;
        }
        
        #endregion

        public void Init(ICharacterInteractionProvider characterInteractionProvider){
			if (characterInteractionProvider != null) {
				this.characterInteractionProvider = characterInteractionProvider;
				characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
				characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
			}
		}

		private void OnDestroy() {
			if (characterInteractionProvider != null) {
				this.characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
				this.characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
				characterInteractionProvider = null;
			}
		}

        #region Private Methods
        
        /// <summary>
        /// The integer value of the SportsmanType is used directly as the index into
        /// sportsmenIcons.items, so the list order must follow the enum order.
        /// </summary>
        private void SetIcon(SportsmanType value)
        {
            if (SingletonResource<GUICollections>.instance == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            var icon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
            
            // A missing sprite hides the panel instead of keeping the previous icon.
            if (icon == null)
            {
                this.gameObject.SetActive(false);
            }
            else
		        this.genericView.SetSprite("icon", icon);
        }
        
        #endregion

        #region Event Handlers

        public void OnCharacterSelected(IPersonInfo personInfo, bool focus)
		{
			// Persons that are not sportsmen are ignored, so the panel keeps whatever visibility
			// it had.
			if (personInfo is IPersonSportsmanInfo == false)
				return;
			IPersonSportsmanInfo sportsmanInfo = personInfo as IPersonSportsmanInfo;
			if (sportsmanInfo != null) {
				// The panel is activated before the icon is set, so SetIcon can still hide it
				// again if no sprite is found.
				this.gameObject.SetActive(true);
				this.icon = sportsmanInfo.currentOrNextSportsmanType;
				this.text = sportsmanInfo.name;
			}
		}

		public void OnCharacterDeselected(IPersonInfo personInfo)
		{
			// The panel hides whichever person was deselected.
			this.gameObject.SetActive(false);
		}
        #endregion
    }
}
