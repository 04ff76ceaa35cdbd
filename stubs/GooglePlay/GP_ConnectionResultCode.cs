// Stand-in for the Google Play plug-in's GP_ConnectionResultCode: the outcome of a connection attempt.
public enum GP_ConnectionResultCode
{
	SUCCESS = 0,
	SIGN_IN_REQUIRED = 4,
}
