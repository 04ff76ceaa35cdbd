// Stand-in for the Google Play plug-in's GooglePlayConnectionResult: the result that a connection attempt reports.
public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	public GooglePlayConnectionResult(GP_ConnectionResultCode _code)
	{
		code = _code;
	}

	public bool IsSuccess
	{
		get { return code == GP_ConnectionResultCode.SUCCESS; }
	}
}
