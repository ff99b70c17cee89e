using System;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Juice
{
    /// <summary>Returns the skip price of an order with totalSeconds left.</summary>
    public delegate int GetOrderSkipCost_d(int totalSeconds);

    /// <summary>
    /// One order slot of the juice bar window: the juice icon (clicked to claim a ready juice),
    /// its timer, the skip button with its price, and the unlock button of a locked slot.
    /// Events carry the slot index.
    /// </summary>
    [RequireComponent(typeof(UIGenericView))]
    public class MakeJuiceOrderItemView : UIGenericMonoBehaviour
    {
        [HideInInspector] public int idx;

        [HideInInspector] public Image icon;
        [HideInInspector] public Button btn;
        [HideInInspector] public Button btnSkip;
        [HideInInspector] public Button btnUnlock;
        [HideInInspector] public Text txtUnlockPrice;

        public event Action<int> Claimed;
        public event Action<int> Skiped;
        public Action OnClickUnlockCallback;

        public string txtTimer { set { genericView.SetText("txtTimer", value); } }
        public int txtSkipCost { set { genericView.SetText("txtSkipCost", value.ToString()); } }
        public bool orderArrowEnable { set { genericView.SetActive("orderArrow", value); } }

        private void Awake()
        {
            icon = genericView.GetComponent<Image>("icon");
            btn = genericView.GetComponent<Button>("btn");
            btnSkip = genericView.GetComponent<Button>("btnSkip");
            btnUnlock = genericView.GetComponent<Button>("btnUnlock");
            txtUnlockPrice = genericView.GetComponent<Text>("txtUnlockPrice");

            btn.onClick.AddListener(() => { if (Claimed != null) Claimed(idx); });
            btnSkip.onClick.AddListener(() => { if (Skiped != null) Skiped(idx); });
            btnUnlock.onClick.AddListener(() => { if (OnClickUnlockCallback != null) OnClickUnlockCallback(); });
        }
    }
}
