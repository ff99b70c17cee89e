/*
 * Pop-up whose label, on start, is set from the localized "XmasGiftsAvailable" text, formatted
 * with the number of gifts the Xmas logic reports as available.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Addons.Xmas.Logic;
using UnityEngine;
using UnityEngine.UI;
using Loc = GalraLio.MyGym.Data.Loc;

namespace GalraLio.MyGym.Addons.Xmas.UI.PopUps {
    public class GiftsAvailablePopUp : strange.extensions.mediation.impl.View {
        [SerializeField] [EditorAssigned] protected Text text;
        
        [Inject] public IXmasLogic XmasLogic { get; set; }

        protected override void Start() {
            base.Start();
            text.text = Loc.Get("XmasGiftsAvailable", XmasLogic.GetAvailableGifts().Count);
        }
    }
}
