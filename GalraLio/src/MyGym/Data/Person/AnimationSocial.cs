namespace GalraLio.MyGym.Data.Person
{
    /// <summary>Emotes (social animations) a character plays for others to see.</summary>
    public enum AnimationSocial
    {
        /// <summary>-1 asks for a random dialog emote; real clips start at 0.</summary>
        DefaultSocialAnimation = -1,
        Greeting,
        Greet,
        TrainerGreeting,
        Talk5,
        SocialWave,
        SocialWait,
        SocialQuest,
        Cheer,
        CrowdApplauds,
        Encourage1,
        Support,
        Refuse,
    }
}
