/// <summary>
/// Maps error codes to the text shown to players. Any code without its own case, UNKNOWN included,
/// gets the default message.
/// </summary>
public class IDFBError
{
	public enum EErrorCode
	{
		NOT_SUPPORTED            = 0,
		NOT_LOGGED_IN            = 1,
		NO_INTERNET_CONNECTION   = 2,
		PERMISSION_DENIED        = 3,
		UNKNOWN                  = 4,
	};
	public static string GetDescription( EErrorCode eCode )
	{
		switch( eCode )
		{
		case EErrorCode.NOT_SUPPORTED:			return "Not Supported!";
		case EErrorCode.NOT_LOGGED_IN:			return "Please Sign In!";
		case EErrorCode.NO_INTERNET_CONNECTION:	return "No Internet Connection!";
		case EErrorCode.PERMISSION_DENIED:		return "Permission Denied";
		default:								return "Uknown!";
		}
	}
}
