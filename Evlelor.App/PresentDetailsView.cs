/*
 * Shows one present's details: the name, the full description, the price and the background
 * picture. A back button returns to the previous view through MainActivity. The view is built in
 * the constructor on PlatformUtility.context, so it shows the present's data as it was at that
 * moment.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	class PresentDetailsView : RelativeLayout
	{
		Present present;

		public PresentDetailsView (Present present) : base (PlatformUtility.context)
		{
			this.present = present;
			this.Initialize ();
		}

		private void Initialize ()
		{
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.PresentDetailsView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);

			TextView presentName = view.FindViewById<TextView> (Resource.Id.presentName);
			ScreenSizeUtility.UpdateRelativePosition (presentName);

			TextView presentDescription = view.FindViewById<TextView> (Resource.Id.presentDescription);
			ScreenSizeUtility.UpdateRelativePosition (presentDescription);

			TextView presentPrice = view.FindViewById<TextView> (Resource.Id.presentPrice);
			ScreenSizeUtility.UpdateRelativePosition (presentPrice);

			Button backButton = view.FindViewById<Button> (Resource.Id.backButton);
			ScreenSizeUtility.UpdateRelativePosition (backButton);

			presentName.Text = present.name;
			presentDescription.Text = present.description_full;
			// The price is shown as the number's default string, with no unit added.
			presentPrice.Text = present.price.ToString ();

			CustomImageView presentImage = view.FindViewById<CustomImageView> (Resource.Id.presentImage);
			presentImage.ImageURL = present.picture_background_url;

			// Context is cast to MainActivity, so this view needs PlatformUtility.context to be
			// the MainActivity.
			backButton.Click += (sender, e) => {
				((MainActivity)Context).BackToPreviousView ();
			};

			AddView (view);
		}
	}
}
