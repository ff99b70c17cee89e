namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Kinds of flying icons the UI effects show: the currencies, experience, and a custom one
    /// that flies to the storage.
    /// </summary>
    public enum UiFxSprite
    {
        Coins,
        Bucks,
        Exps,
        Platinum,
        Custom,
    }
}
