// Stand-in for the Google Play plug-in's GooglePlayConnection: a player who is not signed in.
// Every connection attempt reports failure (SIGN_IN_REQUIRED) through ActionConnectionResultReceived.
using System;

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public void Connect()
	{
		if (ActionConnectionResultReceived != null)
		{
			ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.SIGN_IN_REQUIRED));
		}
	}
}
