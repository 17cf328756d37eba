// Stand-in for the Facebook SDK's sign-in (outside library, not rebuilt; src imports its namespace
// Facebook.Unity.Example): no network. The signed-in user is the one the setting GAME_FB_USER names;
// when it is unset, nobody is signed in.
using System;

namespace Facebook.Unity.Example
{
	public static class FacebookSignIn
	{
		/// <summary>The signed-in user's id, or null.</summary>
		public static string UserId
		{
			get
			{
				string user = Environment.GetEnvironmentVariable("GAME_FB_USER");
				return string.IsNullOrEmpty(user) ? null : user;
			}
		}
	}
}
