/*
 * Promotion window that binds its texts, reward panels and purchase button by child name in Awake.
 * Setup then fills it with offer texts, reward amounts, prices and a countdown delegate. Setup
 * must run after Awake because it writes through those bound references. Each frame, Update polls
 * the stored delegate and rewrites the remaining-time label.
 */
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class PromoView : Base.UIBaseView
    {
        public UnityEngine.UI.Button buyBtn { get; private set; }

        Text header;
        Text description;
        Text discount;
        Text txtBucks;
        Text txtCoins;
        Text comboFitBucks;
        Text comboCoins;

        GameObject bucksObj;
        GameObject coinsObj;
        GameObject coinsAndBucksObj;

        Text timeLeft;
        Text oldPrice;
        Text newPrice;

        /// <summary>
        /// Supplies the remaining time each frame; while it is null, Update leaves the time label
        /// as Setup wrote it.
        /// </summary>
        TimerUpdate_delegate timeUpdateFunc;


        protected void Awake()
        {
            base.Awake();

            Base.UIGenericView view = genericView;
            header       = view.GetComponent<Text>("header");
            description  = view.GetComponent<Text>("description");
            discount     = view.GetComponent<Text>("discount");
            txtBucks     = view.GetComponent<Text>("fitbucks");
            txtCoins     = view.GetComponent<Text>("coins");
            comboFitBucks = view.GetComponent<Text>("comboBucksCount");
            comboCoins    = view.GetComponent<Text>("comboCoins");

            bucksObj     = view.GetTransform("bucksobj", false).gameObject;
            coinsObj     = view.GetTransform("coinsobj", false).gameObject;
            coinsAndBucksObj = view.GetTransform("coinsAndBucks", false).gameObject;

            timeLeft     = view.GetComponent<Text>("timeleft");
            oldPrice     = view.GetComponent<Text>("oldprice");
            newPrice     = view.GetComponent<Text>("newprice");
            buyBtn       = view.GetComponent<Button>("purchaseButton");
        }

        public override WindowType Type { get { return new WindowTypes.Promo(); } }

        public void Setup(PromoPurchases setupInfo, decimal oldPrice_, decimal newPrice_, int coins, int bucks, TimerUpdate_delegate timeUpdate_)
        {
            header.text        = Loc.Get(setupInfo.header);
            description.text   = Loc.Get(setupInfo.description);
            // A discount of 30 is shown as "-30%".
            discount.text      = "-" + setupInfo.discount.ToString() + "%";
            // When both amounts are positive, the combined panel shows both and the single panels
            // are hidden. Otherwise each single panel is shown only when its amount is above zero:
            // bucks 50 and coins 0 show just the bucks panel, and both zero hide every reward
            // panel.
            if (bucks > 0 && coins > 0)
            {
                bucksObj.SetActive(false);
                coinsObj.SetActive(false);
                coinsAndBucksObj.SetActive(true);
                comboFitBucks.text = bucks.ToString();
                comboCoins.text    = coins.ToString();
            }
            else
            {
                coinsAndBucksObj.SetActive(false);
                bucksObj.SetActive(bucks > 0);
                coinsObj.SetActive(coins > 0);
                txtBucks.text      = bucks.ToString();
                txtCoins.text      = coins.ToString();
            }

            // Shown only until the first Update with a timer delegate overwrites it.
            timeLeft.text      = setupInfo.duration.ToString();
            // Prices arrive as decimals, so 4.99 becomes "$4.99", using the current culture's
            // decimal separator.
            oldPrice.text      = "$" + oldPrice_.ToString();
            newPrice.text      = "$" + newPrice_.ToString();

            timeUpdateFunc     = timeUpdate_;
        }

        void Update()
        {

            if (timeUpdateFunc != null)
            {
                System.TimeSpan timeSpan = timeUpdateFunc();
                // A zero or negative span clears the label instead of showing a time.
                if (timeSpan > System.TimeSpan.Zero)
                {

                    timeLeft.text = string.Format(PrintHelper.GetTimeString(timeSpan));
                }
                else
                {
                    timeLeft.text = string.Empty;
                }
            }

        }
    }
} // namespace GalraLio.MyGym.View.UI
