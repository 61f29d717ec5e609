// Stand-in for Unity's Social API: only Social.localUser, the player of this device, whom the
// Google Play Games stand-in signs in.
using System;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly LocalUser _localUser = new LocalUser();

		public static LocalUser localUser
		{
			get { return _localUser; }
		}

		/// <summary>
		/// The device's player, named after the account running the program.
		/// </summary>
		public class LocalUser
		{
			public string userName
			{
				get { return Environment.UserName; }
			}
		}
	}
}
