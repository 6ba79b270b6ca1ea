/*
 * Shows one Shop with its name, description, background picture and phone button, plus its
 * distance when the device location is known. The address line opens a map app at the shop's
 * coordinates, and the phone button starts a call. If no app handles either intent, the exception
 * is caught and only logged. The distance is computed once when the view is built and is not
 * refreshed afterwards.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Evlelor.Core;
using Android.Util;
using Android.Graphics;
using static Evlelor.Core.Synchronizer;
using Android.Locations;
using Android.Net;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	class ShopDetailsView : RelativeLayout
	{
		Shop shop;
		GestureDetector gestureDetector;
		bool isShowedFullDetails;
		bool isShowingFullDetails;

		/// <summary>
		/// Uses PlatformUtility.context. shop is set before Initialize, which reads its fields.
		/// </summary>
		public ShopDetailsView(Shop shop) : base(PlatformUtility.context) {
			this.shop = shop;
			this.Initialize();
		}

		public ShopDetailsView(Context context) : base(context) {
			Initialize();
		}

		public ShopDetailsView(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}

		public ShopDetailsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)  {
			Initialize();
		}

		private void Initialize() {
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
			View view = inflater.Inflate(Resource.Layout.ShopDetails, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

			TextView shopName = view.FindViewById<TextView>(Resource.Id.shopName);
			ScreenSizeUtility.UpdateRelativePosition (shopName);

			TextView shopAddress = view.FindViewById<TextView>(Resource.Id.shopAddress);
			ScreenSizeUtility.UpdateRelativePosition (shopAddress);

			CustomImageView shopImage = view.FindViewById<CustomImageView>(Resource.Id.shopImage);

			TextView shopSite = view.FindViewById<TextView>(Resource.Id.shopSite);
			ScreenSizeUtility.UpdateRelativePosition (shopSite);

			Button exitBtn = view.FindViewById<Button>(Resource.Id.exitBtn);
			ScreenSizeUtility.UpdateRelativePosition (exitBtn);

			Button phoneBtn = view.FindViewById<Button>(Resource.Id.phoneBtn);
			ScreenSizeUtility.UpdateRelativePosition (phoneBtn);

			shopName.Text = shop.Name;
			shopAddress.Text = shop.Description;

			RelativeLayout shopDetails = view.FindViewById<RelativeLayout>(Resource.Id.shopDetails);
			ScreenSizeUtility.UpdateRelativePosition (shopDetails);

			TextView shopDistance = view.FindViewById<TextView>(Resource.Id.shopDistance);
			ScreenSizeUtility.UpdateRelativePosition (shopDistance);
			shopDistance.Text = string.Empty;
			// Without a known location, the distance text stays empty and the badge below is
			// hidden.
			if(MainActivity.currentLocation != null) {
				double distance = PlatformUtility.getLocationDistance(new Location("") { Latitude = shop.LocationLatitude, Longitude = shop.LocationLongitude }, MainActivity.currentLocation);
				// Example: a distance of 12345 is divided by 1000 and rounded to one decimal,
				// giving 12.3 in the current culture's format before the suffix. Any value of
				// 99000 or more shows the infinity sign.
				if(distance >= 99000) {
					shopDistance.Text = "∞";
				}else {
					distance = Math.Round(distance/1000, 1);
					shopDistance.Text = distance + "км";
				}
			}

			RelativeLayout shopBg = view.FindViewById<RelativeLayout>(Resource.Id.shopBg);
			ScreenSizeUtility.UpdateRelativePosition (shopBg);
			// The badge is hidden by testing the text, so it disappears exactly when no distance
			// was written.
			if(shopDistance.Text == string.Empty) {
				shopBg.Visibility = ViewStates.Gone;
			}

			shopImage.ImageURL = shop.PictureBackgroundUrl;

			exitBtn.Click += ((object sender, EventArgs e) => {
				((MainActivity)Context).BackToPreviousView();
			});

			shopSite.Click += ((object sender, EventArgs e) => {
				// formatCoord keeps eight decimals and a dot as the decimal separator in the geo:
				// query, whatever the device culture.
				Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("geo:0,0?q=" + formatCoord(shop.LocationLatitude) + "," + formatCoord(shop.LocationLongitude)));

				try {
					Context.StartActivity(intent);
				}catch(Exception) {
					System.Console.WriteLine("Not found Google Maps");
				}
			});

			phoneBtn.Text = shop.Phone;
			phoneBtn.Click += ((a, e) => {
				// A null or blank phone number makes the button do nothing.
				if(shop.Phone != null && shop.Phone.Trim() != String.Empty) {
					var intent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + shop.Phone));
					try {
						Context.StartActivity(intent);
					}catch(Exception) {
						System.Console.WriteLine("Not found a phone app");
					}
				}
			});
			
			AddView(view);
		}

		/// <summary>
		/// Example: 55.75 gives "55.75000000". In a culture that uses a comma, Format yields
		/// "55,75000000", and Replace turns the comma back into a dot.
		/// </summary>
		private string formatCoord(double coord) {
			return string.Format ("{0:0.00000000}", coord).Replace (",", ".");
		}

	}
}
