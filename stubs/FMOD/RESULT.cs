// Stand-in for FMOD's RESULT codes (the few the stand-in returns).
namespace FMOD
{
	public enum RESULT
	{
		OK = 0,
		ERR_INVALID_HANDLE = 30,
		ERR_INVALID_PARAM = 31,
		ERR_EVENT_NOTFOUND = 74
	}
}
