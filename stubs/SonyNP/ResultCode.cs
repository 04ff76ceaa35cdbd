// Stand-in for the Sony NP toolkit's ResultCode: the last error that a toolkit class recorded.
namespace Sony.NP
{
	public struct ResultCode
	{
		public string className;
		public ErrorCode lastError;
		public int lastErrorSCE;
	}
}
