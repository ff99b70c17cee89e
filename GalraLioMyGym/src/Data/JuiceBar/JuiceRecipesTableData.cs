using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.JuiceBar
{
    /// <summary>
    /// One row of the juice recipes table: the juice (a storable), the player level that unlocks
    /// it, up to four fruit ingredients with their counts, how long it takes to make and to drink,
    /// the exercises a juicer does with it and the reward. UpdateIngredients (called by DataTables
    /// after loading) gathers the ingredients into <see cref="ingredients"/> and <see cref="cost"/>.
    /// </summary>
    public class JuiceRecipesTableData
    {
        public StorableType id;
        public string loc_id;
        public int level;

        public StorableType ingredient_1;
        public int ingredient_1_count;
        public StorableType ingredient_2;
        public int ingredient_2_count;
        public StorableType ingredient_3;
        public int ingredient_3_count;
        public StorableType ingredient_4;
        public int ingredient_4_count;

        public TimeSpan make_time;
        public TimeSpan drink_time;
        public int exercise_id;
        public int exercise_complete_id;
        public int reward_coins;
        public int reward_exp;

        /// <summary>The fruits and counts one juice takes.</summary>
        public Dictionary<StorableType, int> ingredients { get; private set; } = new Dictionary<StorableType, int>();

        /// <summary>The same fruits as a price.</summary>
        public Cost cost { get; private set; } = new Cost();

        public void UpdateIngredients()
        {
            ingredients = new Dictionary<StorableType, int>();
            Add(ingredient_1, ingredient_1_count);
            Add(ingredient_2, ingredient_2_count);
            Add(ingredient_3, ingredient_3_count);
            Add(ingredient_4, ingredient_4_count);

            cost = new Cost { type = Cost.CostType.ResourcesOnly };
            foreach (var ingredient in ingredients)
                cost.AddResource(ingredient.Key, ingredient.Value);
        }

        private void Add(StorableType fruit, int count)
        {
            if (fruit == null || fruit.IsUnknown || count <= 0)
                return;
            ingredients.TryGetValue(fruit, out var had);
            ingredients[fruit] = had + count;
        }
    }
}
