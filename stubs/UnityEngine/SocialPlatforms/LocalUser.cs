// Stand-in for the Unity engine's UnityEngine.SocialPlatforms.Impl.LocalUser: a local player who
// never signs in; Authenticate calls back with false.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser : ILocalUser
	{
		public string userName
		{
			get { return string.Empty; }
		}

		public string id
		{
			get { return string.Empty; }
		}

		public bool authenticated
		{
			get { return false; }
		}

		public bool underage
		{
			get { return false; }
		}

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
