/*
 * Detail panel for one juice recipe. It shows the juice name, brew time and stored amount through
 * named text fields, plus up to four ingredient slots, each with an icon and a counter. Awake
 * builds the four slots by cloning the single Ingredient template found under bg, so Awake must
 * run before a recipe is assigned. Owned amounts come from the ResourceCount callback, which the
 * caller must set before assigning recipe.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Juice
{
    public class JuiceRecipeDetailsView : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Returns how much of a resource the player owns. When it is null, visible slots keep
        /// their previous icon and text and an error is logged.
        /// </summary>
        public Func<StorableType, int> ResourceCount; 
        
        /// <summary>
        /// These are write-only properties. Assigning one updates the view at once and nothing is
        /// stored.
        /// </summary>
        public JuiceRecipesTableData recipe { set { SetRecipe(value); } }
        public bool turnOn { set { gameObject.SetActive(value); } }
        public int inStorage { set { genericView.SetText("txtInStorage", value.ToString()); } }
        public string juiceName { set { genericView.SetText("txtJuiceName", value); } }
        public string time { set { genericView.SetText("txtTime", value); } }

        /// <summary>
        /// Sized four to match the four ingredient fields of a recipe row. Index 0 is the template;
        /// indices 1 to 3 are its clones.
        /// </summary>
        private Image[] ingredients = new Image[4];
        private Text[] counters = new Text[4];

        private void Awake()
        {
            GameObject oneIngredient = transform.Find("bg").Find("Ingredient").gameObject;
            ingredients[0] = oneIngredient.transform.Find("Icon").GetComponent<Image>();
            counters[0] = oneIngredient.GetComponentInChildren<Text>();
            // Slot 0 is read before cloning, and every clone copies the template's current state.
            for (int i = 1; i < 4; i++)
            {
                // Each clone goes under the template's parent, so slots appear in index order.
                var cloned = Instantiate(oneIngredient.gameObject, oneIngredient.transform.parent);
                ingredients[i] = cloned.transform.Find("Icon").GetComponent<Image>();
                counters[i] = cloned.GetComponentInChildren<Text>();
            }
        }

        private void SetRecipe(JuiceRecipesTableData data)
        {
            // Every call sets each slot's visibility anew, so slots left over from a recipe with
            // more ingredients are hidden.
            SetIngredient(0, data.ingredient_1, data.ingredient_1_count);
            SetIngredient(1, data.ingredient_2, data.ingredient_2_count);
            SetIngredient(2, data.ingredient_3, data.ingredient_3_count);
            SetIngredient(3, data.ingredient_4, data.ingredient_4_count);
        }

        /// <summary>
        /// A slot is hidden when its resource is missing or unknown or its count is not positive. The text
        /// reads "needed/owned", red when stock falls short and green otherwise.
        /// </summary>
        private void SetIngredient(int idx, StorableType res, int count)
        {
            bool showIt = res != null && !res.IsUnknown && count > 0;
            ingredients[idx].transform.parent.gameObject.SetActive(showIt);
            if (showIt)
            {
                if (ResourceCount!=null) {
                    ingredients[idx].sprite = res.GetIcon();
                    int itemCount = ResourceCount(res);
                    // Example: the recipe needs 3 and the player owns 2, giving a red "3/2".
                    // Owning 3 or more gives green.
                    string color = itemCount < count ? "<color=#FF8C8DFF>" : "<color=#A7E500FF>";
                    counters[idx].text = color + count + "/" + itemCount + "</color>";
                }
                else {
                    Debug.LogError("JuiceRecipeDetailsView ResourceCount == NULL");
                }
            }
        }
    }    
}
