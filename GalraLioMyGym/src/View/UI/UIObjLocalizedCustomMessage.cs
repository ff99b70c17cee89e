/*
 * When canShowMessage is true, shows a custom confirm window whose header and body are the
 * localized strings for two configured ids.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Presentation.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class UIObjLocalizedCustomMessage : MonoBehaviour {
        public string locHeaderId;
        public string locMessageId;


	    private BasePresentationCommon common;

	    public bool canShowMessage = true;

	    public void ShowMessage() {
		    if (canShowMessage)
			    common.gui.confirmWnd.OnCustom(Loc.Get(locHeaderId), Loc.Get(locMessageId), null, false);
	    }
    }
}
