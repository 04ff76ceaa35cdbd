// Stand-in for the Sony NP toolkit's ErrorCode: the result codes that the toolkit's calls return.
namespace Sony.NP
{
	public enum ErrorCode
	{
		NoError,
		ENotInitialized,
	}
}
