/*
 * Holds one replaceable text string that Configuration.VersionInit overwrites at startup.
 */
using Evlelor.Core;

namespace Evlelor.App
{
	public static class Localization
	{
		public static string str_официанту = "официанту";
	}
}
