/*
 * Compares Configuration.Version with the minimum allowed Android version read from Constants.
 * When the app is older and a context exists, it shows a dialog on the UI thread whose OK button
 * opens the update link. The event-handler signature lets it be subscribed to an event directly,
 * and sender and args are ignored.
 */
using System;
using Android.Content;
using Evlelor.Core.PlatformUtilities;
using Android.App;
using Evlelor.Core;
using Android.Net;

namespace Evlelor.App
{
    public static class VersionService
    {
        public static void CheckForUpdateVersion(object sender, EventArgs args) {
            var versionMin = Constants.GetStringConstant("adroid_version_min_allowed");
            var actualVersionLink = Constants.GetStringConstant("android_version_link");
            Console.WriteLine("actualVersionLink = " + actualVersionLink);
            var minVersion = 0;
            // A missing or non-numeric minimum leaves 0, so no dialog appears for any non-negative
            // version; with a minimum of 5, version 4 prompts.
            int.TryParse(versionMin, out minVersion);
			if (Configuration.Version < minVersion
			   && PlatformUtility.context != null) {
				((Activity)PlatformUtility.context).RunOnUiThread (() => {
					AlertDialog.Builder alert = new AlertDialog.Builder(PlatformUtility.context);
					alert.SetTitle("Версия приложения устарела");
                    alert.SetMessage("Уважаемый клиент, чтобы продолжить пользоваться программой лояльности, нажмите ОК для обновления");
                    alert.SetPositiveButton("OK", (s, e) => {
                        // The using block disposes the Intent wrapper once StartActivity has been
                        // called.
                        using (var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(actualVersionLink))) {
                            PlatformUtility.context.StartActivity(intent);                            
                        }
                    });
					alert.Show();
				});
			}			
        }
    }
}
