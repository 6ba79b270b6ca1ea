/*
 * Installs the Android PlatformUtility as IPlatformUtility.Instance when the process starts,
 * before any activity runs, so shared core code can use platform services.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	[Application(Icon = "@drawable/icon", Label = "Evlelor")]
	public class EvlelorApplication:Application
	{
		public EvlelorApplication ()
		{

		}

		public override void OnCreate ()
		{
			base.OnCreate ();
			IPlatformUtility.Instance = new PlatformUtility ();
		}
	}
}
