/*
 * Shows the allowed actions as a list of cells, each opening that action's details when tapped.
 * ActionListView inflates the list layout once and gives it an ActionListAdapter filled from
 * ActionController.GetAllowedList. It refills that adapter each time
 * EventsHandler.OnDataUpdateFinished fires. The adapter binds each recycled cell in SetObject and
 * keeps one click handler per cell view in openEventsDict, so a reused cell loses its old handler
 * before it gets the new one.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	class ActionListAdapter : CustomAdapter<Core.Action>
	{
		/// <summary>
		/// Keyed by cell view, not by action: a recycled cell comes back with its last handler
		/// still attached, and this entry is what lets SetObject unhook it. A view being present
		/// here also marks that its children were already scaled.
		/// </summary>
		private Dictionary<View, EventHandler> openEventsDict = new Dictionary<View, EventHandler> ();

		public ActionListAdapter (Context context) : base (context, Resource.Layout.ActionCellView)
		{
		}

		public override void SetObject (View view, Core.Action action)
		{
			TextView actionName = view.FindViewById<TextView> (Resource.Id.actionName);
			actionName.Text = action.name;

			TextView actionDescription = view.FindViewById<TextView> (Resource.Id.actionShortDescription);
			actionDescription.Text = action.description_short;

			TextView actionDate = view.FindViewById<TextView> (Resource.Id.actionDate);
			// Example: a stop date gives "по " followed by the date in Configuration.DateFormat;
			// no stop date leaves the field empty.
			actionDate.Text = action.datetime_stop == null ? string.Empty : "по " + action.datetime_stop.Value.ToString (Configuration.DateFormat);

			CustomImageView actionImage = view.FindViewById<CustomImageView> (Resource.Id.actionImage);

			// Scaling runs only the first time a cell view is bound, because
			// UpdateRelativePosition multiplies sizes and text each time it is called, so scaling
			// on every reuse would keep growing them.
			if (!openEventsDict.ContainsKey (view)) {
				ScreenSizeUtility.UpdateRelativePosition (actionName);
				ScreenSizeUtility.UpdateRelativePosition (actionDescription);
				ScreenSizeUtility.UpdateRelativePosition (actionDate);
				ScreenSizeUtility.UpdateRelativePosition (actionImage);
			} else {
				view.Click -= openEventsDict [view];
			}

			// The image is swapped only when the URL differs, so rebinding a cell to the same
			// action keeps its loaded picture.
			if (actionImage.ImageURL != action.picture_list_url) {
				actionImage.RemoveImageFromParent ();
				actionImage.ImageURL = action.picture_list_url;
				actionImage.Radius = ScreenSizeUtility.Get (15);
			}

			openEventsDict [view] = delegate {
				MenuView.GoTo (new ActionDetailsView (action));
			};
			view.Click += openEventsDict [view];
		}
	}

	public class ActionListView : FrameLayout
	{
		private static ActionListView instance;
		private ListView listView;

		public ActionListView (Context context) : base (context)
		{
			Initialize ();
		}

		public ActionListView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}

		public ActionListView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}

		public static ActionListView Instance {
			get {
				// Created lazily on PlatformUtility.context, so that field must be set before the
				// first read of Instance.
				if (instance == null) {
					instance = new ActionListView (PlatformUtility.context);
				}
				return instance;
			}
		}

		private void Initialize ()
		{
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.ActionListView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);

			listView = view.FindViewById<ListView> (Resource.Id.ItemListView);

			var actionListAdapter = new ActionListAdapter (Context);
			actionListAdapter.SetObjectList (ActionController.GetAllowedList ());
			listView.Adapter = actionListAdapter;

			// Refills the list after each data update, so it follows new data without the view
			// being rebuilt.
			EventsHandler.OnDataUpdateFinished += (sender, e) => {
				actionListAdapter.SetObjectList (ActionController.GetAllowedList ());
			};

			AddView (view);
		}
	}
}
