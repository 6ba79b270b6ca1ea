/*
 * Shows a full-screen splash image for about one second, then opens MainActivity in its place.
 * OnCreate stores this activity in PlatformUtility.context, builds the image view and starts a
 * background timer thread, which posts startPage back to the UI thread when it ends.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
    [Activity (ScreenOrientation = ScreenOrientation.Portrait,
        NoHistory = true)]
    public class SplashScreen : Activity
    {
		#region Constructor
		public SplashScreen ()
		{
		}
		#endregion

		#region Methods
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Console.WriteLine ("SplashScreen.OnCreate");

			PlatformUtility.context = this;
			Console.WriteLine ("SplashScreen.OnCreate 2");

			ImageView splashImage = new ImageView (this);
			splashImage.SetScaleType (ImageView.ScaleType.CenterCrop);
			splashImage.SetImageDrawable (ImageUtility.FormatARGB8888 (Resource.Drawable.splash));

			FrameLayout rootLayout = new FrameLayout (this);
			rootLayout.AddView (splashImage);

			AddContentView(rootLayout, new FrameLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

			splashScreenTread ();
		}

		private void splashScreenTread() 
		{
			new Thread (new ThreadStart (delegate {
				try {
					// i steps 0, 100, …, 900, so there are ten sleeps of 100 ms, about one second
					// in total.
					for (int i = 0; i < 1000; i += 100) {
						Thread.Sleep (100);
					}
				} catch (System.Exception) {
				} finally {
					// Because this sits in finally, navigation still happens if a sleep throws;
					// startPage is posted back so it runs on the UI thread.
					RunOnUiThread (delegate {
						startPage ();
					});
				}
			}
			)).Start ();
		}

		private void startPage()
		{
			Finish ();

			Intent intent = new Intent (this, typeof (MainActivity));
			StartActivity (intent);
			// Swaps the default activity transition for a fade between the splash and
			// MainActivity.
			OverridePendingTransition (Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
		}
		#endregion
    }
}
