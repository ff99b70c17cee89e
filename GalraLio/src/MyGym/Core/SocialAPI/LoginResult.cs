namespace GalraLio.MyGym.Core.SocialAPI
{
	/// <summary>
	/// Overal login result.
	/// </summary>
	public enum LoginResult
	{
		OK,
		Failed
	}
}
