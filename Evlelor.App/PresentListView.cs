/*
 * Full-screen list of presents, shared through a lazily created singleton. Initialization inflates
 * the layout, fills a PresentListAdapter from PresentController.GetList, and attaches the adapter
 * to the list view. On every finished data update, the list is fetched again and the same adapter
 * is given the new items and reassigned.
 */
using System.Runtime;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Evlelor.App
{
	public class PresentListView : FrameLayout {
		private static PresentListView instance = null;
		private ListView listView;
		private List<Core.Present> itemList;

		public PresentListView(Context context) : base (context) {
			Initialize ();
		}

		public PresentListView(Context context, IAttributeSet attrs) : base (context, attrs) {
			Initialize ();
		}
		public PresentListView(Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
			Initialize ();
		}

		public static PresentListView Instance {
			get {
				// The first access builds the view with the platform context. Constructing it
				// directly does not set instance.
				if(instance == null)
					instance = new PresentListView(Core.PlatformUtilities.PlatformUtility.context);
				return instance;
			}
		}

		private void Initialize () {
			LayoutInflater inflater = (LayoutInflater)base.Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.PresentListView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			
			listView = view.FindViewById<ListView> (Resource.Id.presentListView1);

			PresentListAdapter itemListAdapter = new PresentListAdapter (base.Context);

			itemList = Core.PresentController.GetList();
			itemListAdapter.SetObjectList(itemList);

			listView.Adapter = itemListAdapter;

			// Every constructed PresentListView adds its own handler, and the handler is never
			// removed.
			Core.EventsHandler.OnDataUpdateFinished += delegate (object sender, Core.DataUpdateFinishedEvent e) {
				itemList = Core.PresentController.GetList();
				itemListAdapter.SetObjectList(itemList);
				listView.Adapter = itemListAdapter;
			};

			AddView (view);
		}
	}
}
