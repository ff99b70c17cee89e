/*
 * Rate-us window view: Awake finds its two buttons by child name, replacing whatever was assigned
 * in the inspector, and Type reports it as the RateUs window.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class RateUsView : UIBaseView
    {
        public Button btnMailTo;
        public Button btnRateUs;

        protected void Awake()
        {
            base.Awake();
            btnMailTo = transform.Find("BtnSendEmail").GetComponent<Button>();
            btnRateUs = transform.Find("BtnRate").GetComponent<Button>();
        }
        public override WindowType Type { get { return new WindowTypes.RateUs(); } }
    }
}
