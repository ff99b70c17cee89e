namespace GalraLio.MyGym.Core.Social
{
    /// <summary>
    /// The social networks a player can sign in with; sent to the server by name.
    /// </summary>
    public enum SocialNetworkType
    {
        GooglePlay,
        Facebook,
        GameCenter
    }
}
