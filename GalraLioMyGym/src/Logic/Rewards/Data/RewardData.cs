/*
 * Abstract base for stored reward data whose Amount is fixed at construction, staying zero with
 * the parameterless constructor.
 */
namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public abstract class RewardData
    {
        public readonly int Amount;
        
        protected RewardData(int amount)
        {
            Amount = amount;
        }

        protected RewardData()
        {
        }
    }
}
