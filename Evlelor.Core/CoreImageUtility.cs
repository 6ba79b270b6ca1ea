/*
 * Holds one static, settable picture URL pattern shared across the library.
 */
namespace Evlelor.Core
{
	public class CoreImageUtility
	{
		public static string PICTURE_URL_PATTERN {get; set;}
		
	}
}
