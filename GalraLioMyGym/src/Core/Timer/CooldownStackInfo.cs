namespace GalraLio.MyGym.Core.Timer
{
    /// <summary>
    /// A stack of cooldowns: how many are stacked now (count) out of how many it can hold
    /// (stackSize). Saved per sport shop item in SportShopSaveModel.
    /// </summary>
    public struct CooldownStackInfo
    {
        public int count;
        public int stackSize;
    }
}
