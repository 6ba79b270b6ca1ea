/*
 * Adapts the store prompt to Android: the message is reworded from AppStore to Google Play and
 * shown in a two-button dialog, and OK opens this package's store listing through a market: URI.
 */
using System;
using Evlelor.Core.PlatformUtilities;


namespace Evlelor.App 
{
	using Evlelor.Core;
	using Android.Content;
	using Android.App;
	using Android.Net;
    public class AndroidMarketingStrategy : IMarketingStrategy
    {		
        protected override void GoToStore(string titleText, string messageText, string okButton, string cancelButton, string destStr)
        {
            if (messageText.Contains("AppStore")) {
                messageText = messageText.Replace("AppStore", "Google Play");
            }
            CustomDialog.ShowDialog(PlatformUtility.context, titleText, messageText, true, () => {
                Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + PlatformUtility.context.PackageName);
                Intent intent = new Intent(Intent.ActionView, uri);
                // If no installed app handles the market: scheme, the exception is ignored and
                // nothing opens.
                try {
                    PlatformUtility.context.StartActivity(intent);
                }
                catch (ActivityNotFoundException) { }
            }, () => {
				return;
			}, okButton, cancelButton);
        }
    }
}
