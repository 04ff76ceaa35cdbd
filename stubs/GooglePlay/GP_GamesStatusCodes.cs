// Stand-in for the Google Play plug-in's GP_GamesStatusCodes: the status of a games-service request.
public enum GP_GamesStatusCodes
{
	STATUS_OK = 0,
	STATUS_CLIENT_RECONNECT_REQUIRED = 2,
}
