/*
 * Declares a parameterless strange Signal type named ReadyForSocialLogin.
 */
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Core.Strange.Signals
{
	public class ReadyForSocialLogin : Signal
	{
		public ReadyForSocialLogin()
		{
		}
	}
}
