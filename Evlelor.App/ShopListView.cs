/*
 * Lists shops in a ListView through ShopListAdapter, which fills each row and wires its click and
 * distance updates. SetObject can run again for a row view that showed another shop. The adapter
 * therefore remembers the click and location handlers it last attached to each view and removes
 * them before attaching new ones, and it scales a row's sizes only the first time that view is
 * bound. The list view is a lazily created shared instance that reloads from ShopController after
 * each finished data update.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Evlelor.Core;
using Android.Util;
using Android.Graphics;
using static Evlelor.Core.Synchronizer;
using Evlelor.Core.PlatformUtilities;
using Android.Locations;

namespace Evlelor.App
{
	class ShopListAdapter : CustomAdapter<Shop> {

		/// <summary>
		/// Both maps are keyed by row view and gain one entry per distinct view. An entry in
		/// openEventsDict also marks a view whose layout has already been scaled.
		/// </summary>
		private Dictionary<View, EventHandler> openEventsDict = new Dictionary<View, EventHandler>();
		private Dictionary<View, EventHandler<LocationUpdatedEvent>> locationEventsDict = new Dictionary<View, EventHandler<LocationUpdatedEvent>>();

		public ShopListAdapter(Context context) : base(context, Resource.Layout.ShopList)
		{

		}

		public override void SetObject(View view, Shop shop) {

			TextView ShopName = view.FindViewById<TextView>(Resource.Id.shopName);
			ShopName.Text = shop.Name;

			TextView shopDistance = view.FindViewById<TextView>(Resource.Id.shopDistance);
			// The distance is cleared on every binding and is filled only by the next location
			// update, so the badge stays hidden until then.
			shopDistance.Text = string.Empty;

			RelativeLayout shopBg = view.FindViewById<RelativeLayout>(Resource.Id.shopBg);

			// Detaching the previous delegate stops a location update from writing an older shop's
			// distance into this row.
			if(this.locationEventsDict.ContainsKey(view)) EventsHandler.OnLocationUpdated -= this.locationEventsDict[view];
			this.locationEventsDict [view] = delegate (object a, LocationUpdatedEvent e) {

				// Same rule as in the details view: 99000 or more shows the infinity sign,
				// otherwise 12345, for example, becomes 12.3 with the km suffix.
				Double distance = PlatformUtility.getLocationDistance(new Location("") { Latitude = shop.LocationLatitude, Longitude = shop.LocationLongitude }, MainActivity.currentLocation);
				if(distance >= 99000) {
					shopDistance.Text = "∞";
				}else {
					distance = Math.Round(distance/1000, 1);
					shopDistance.Text = distance + "км";
				}

				shopBg.Visibility = (shopDistance.Text == string.Empty) ? ViewStates.Gone : ViewStates.Visible;
			};
			EventsHandler.OnLocationUpdated += this.locationEventsDict [view];

			shopBg.Visibility = (shopDistance.Text == string.Empty) ? ViewStates.Gone : ViewStates.Visible;

			TextView shopAddress = view.FindViewById<TextView>(Resource.Id.shopAddress);
			shopAddress.Text = shop.Address;

			Evlelor.App.CustomImageView shopImage = view.FindViewById<Evlelor.App.CustomImageView>(Resource.Id.shopImage);


			// Scaling runs once per view, because Get derives each new size from the current one
			// and a rebind would scale it again.
			if(!this.openEventsDict.ContainsKey(view)) {
				RelativeLayout bgLayout = view.FindViewById<RelativeLayout>(Resource.Id.shopImageBg);
				bgLayout.LayoutParameters.Width = ScreenSizeUtility.Get(bgLayout.LayoutParameters.Width, 1f, ScreenSizeUtility.Orientation.WIDTH);
				bgLayout.LayoutParameters.Height = ScreenSizeUtility.Get(bgLayout.LayoutParameters.Height, 1f, ScreenSizeUtility.Orientation.WIDTH);

				ScreenSizeUtility.UpdateRelativePosition (shopImage);
				ScreenSizeUtility.UpdateRelativePosition (shopBg);
				ScreenSizeUtility.UpdateRelativePosition (ShopName);
				ScreenSizeUtility.UpdateRelativePosition (shopAddress);
				ScreenSizeUtility.UpdateRelativePosition (shopDistance);
			} 

			// Removing the earlier click handler keeps a reused row from also opening the shop it
			// showed before.
			if(this.openEventsDict.ContainsKey(view)) view.Click -= this.openEventsDict[view];
			// The picture is reloaded only when the URL changes, so rebinding a view to the same
			// picture keeps the image already loaded.
			if(shopImage.ImageURL != shop.PictureListUrl) {
				shopImage.RemoveImageFromParent ();
				shopImage.ImageURL = shop.PictureListUrl;
				shopImage.Radius = ScreenSizeUtility.Get (15, ScreenSizeUtility.Orientation.WIDTH);
			}


			this.openEventsDict [view] = delegate {
				ShopDetailsView shopDetailsView = new ShopDetailsView (shop);
				MenuView.GoTo (shopDetailsView);
			};

			view.Click += this.openEventsDict [view];

		}

	}

	public class ShopListView : FrameLayout
	{
		private static ShopListView instance;
		private ListView listView;
		private List<Evlelor.Core.Shop> itemList;

		public ShopListView (Context context) : base (context)
		{
			Initialize ();
		}

		public ShopListView(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}

		public ShopListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)  {
			Initialize();
		}


		public static ShopListView Instance {
			get {
				if (instance == null) {
					instance = new ShopListView(PlatformUtility.context);
				}
				return instance;
			}
		}

		private void Initialize() {
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
			View view = inflater.Inflate(Resource.Layout.ShopListView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

			listView = view.FindViewById<ListView> (Resource.Id.ItemListView);

			var shopListAdapter = new ShopListAdapter (Context);
			itemList = ShopController.GetList ();
			shopListAdapter.SetObjectList (itemList);
			listView.Adapter = shopListAdapter;

			// After each data update, the handler re-reads the shops and assigns the adapter again
			// so the rows are rebuilt.
			Evlelor.Core.EventsHandler.OnDataUpdateFinished += (sender, e) => {
				itemList = ShopController.GetList ();
				shopListAdapter.SetObjectList (itemList);
				listView.Adapter = shopListAdapter;
			};


			AddView(view);
		}
	}
}
