namespace GalraLio.MyGym.Core.SocialAPI
{
    /// <summary>
    /// A list of all supported social networks.
    /// </summary>
    public enum NetworkType
    {
        /// <summary>
        /// Names are part of the contract; renaming a member can break stored or serialized values.
        /// </summary>
        GooglePlay,
        Facebook,
        GameCenter,
        GameCircle
    }
}
