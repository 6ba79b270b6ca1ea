/*
 * Binds Present items into list rows that list views reuse. Each call fills the title, the price,
 * a short description, and a background image loaded from a URL. The first time a row view is
 * seen, its size and child positions are scaled. The row click is then rebound to open the details
 * for the current present. openEventsDict stores one click handler per row view, so the old
 * handler can be removed when the row is reused.
 */
using System;
using System.Collections.Generic;
using Evlelor.Core;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Text.Method;

namespace Evlelor.App
{
	internal class PresentListAdapter : CustomAdapter<Present>
	{
		private Dictionary<View, EventHandler> openEventsDict = new Dictionary<View, EventHandler>();
		public PresentListAdapter (Context context) : base(context, Resource.Layout.PresentListItem) {}
		public override void SetObject(View view, Present present) {
			TextView presentTitle = view.FindViewById<TextView>(Resource.Id.presentListItemTitleView);
			presentTitle.Text = present.name;
			presentTitle.MovementMethod = new ScrollingMovementMethod();
			RelativeLayout pricePanel = view.FindViewById<RelativeLayout>(Resource.Id.presentListItemPricePanel);
			
			TextView presentTextView = view.FindViewById<TextView>(Resource.Id.presentListItemPriceTextView);
			presentTextView.Text = present.price.ToString();
			TextView presentDesc = view.FindViewById<TextView>(Resource.Id.presentListItemDescription);
			// Descriptions longer than 65 characters are cut to their first 65, with no ellipsis.
			if(present.description_short.Length <= 65)
				presentDesc.Text = present.description_short;
			else
				presentDesc.Text = present.description_short.Substring(0, 65);

			CustomImageView bgImageView = view.FindViewById<CustomImageView>(Resource.Id.presentListItemBackgroundView);
			TextView descArrow = view.FindViewById<TextView>(Resource.Id.presentListItemDescriptionArrow);

			// Scaling runs only on a row view's first bind. A reused view is already scaled and
			// would be scaled again.
			if(!openEventsDict.ContainsKey(view)) {
				RelativeLayout mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.menu_main_layout);
				mainLayout.LayoutParameters.Width = ScreenSizeUtility.Get(mainLayout.LayoutParameters.Width, 1, ScreenSizeUtility.Orientation.WIDTH);
				mainLayout.LayoutParameters.Height = ScreenSizeUtility.Get(mainLayout.LayoutParameters.Height, 1, ScreenSizeUtility.Orientation.WIDTH);
				
				ScreenSizeUtility.UpdateRelativePosition(bgImageView);
				ScreenSizeUtility.UpdateRelativePosition(pricePanel);
				ScreenSizeUtility.UpdateRelativePosition(presentTitle);
				ScreenSizeUtility.UpdateRelativePosition(presentDesc);
				ScreenSizeUtility.UpdateRelativePosition(presentTextView);
				ScreenSizeUtility.UpdateRelativePosition(descArrow);
			}

			if(openEventsDict.ContainsKey(view)) {
				// The handler bound for an earlier present is removed, so a reused row opens only
				// the present it now shows.
				view.Click -= openEventsDict[view];
			}

			// The image is replaced only when the URL changes, so rebinding a row to the same
			// present keeps the loaded picture.
			if(bgImageView.ImageURL != present.picture_list_url) {
				bgImageView.RemoveImageFromParent();
				bgImageView.ImageURL = present.picture_list_url;
				bgImageView.Radius = ScreenSizeUtility.Get(15, ScreenSizeUtility.Orientation.WIDTH);
			}

			openEventsDict[view] = null;
			// The new handler captures this call's present and is stored so the next bind can
			// remove it.
			openEventsDict[view] += delegate(object sender, EventArgs e) {
				PresentDetailsView presentDetailsView = new PresentDetailsView(present);
				MenuView.GoTo(presentDetailsView);
			};

			view.Click += openEventsDict[view];
		}
	}
}
