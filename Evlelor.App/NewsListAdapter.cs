/*
 * Binds News items to rows of news_list_item_layout. Each row shows the name, the date, the day,
 * the subject and an image, and a tap on it opens a NewsDetailsView. Row views are reused, so
 * openEventsDict has one entry per row view: its presence marks a row as already scaled, and its
 * value is the click handler to remove before the row is bound to another item.
 */
using System;
using Android.Content;
using Android.Widget;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Runtime;
using System.Collections.Generic;

using Evlelor;
using Evlelor.Core;

namespace Evlelor.App
{
	class NewsListAdapter : CustomAdapter<News>
	{
		public NewsListAdapter(Context context) : base(context, Resource.Layout.news_list_item_layout)
		{
		}
		
		/// <summary>
		/// Key is a row view; the value is the click handler currently attached to that row.
		/// </summary>
		private Dictionary<Android.Views.View, System.EventHandler> openEventsDict = new Dictionary<Android.Views.View, System.EventHandler>();
		
		public override void SetObject(Android.Views.View view, News news)
		{		
			TextView newsNameTextView = view.FindViewById<TextView>(Resource.Id.NewsListDetailsLabel);
			newsNameTextView.Text = news.Name;

			TextView newsDateTextView = view.FindViewById<TextView>(Resource.Id.NewsListDetailsDateLabel);
			newsDateTextView.Text = news.Date.ToString(Configuration.DateFormat);

			RelativeLayout dateWrapper = view.FindViewById<RelativeLayout>(Resource.Id.NewsListDetailsDateWrapper);
			
			// An empty formatted date hides the whole date wrapper.
			if (newsDateTextView.Text == "")
			{
				dateWrapper.Visibility = ViewStates.Gone;
			}
			
			TextView newsDescriptionTextView = view.FindViewById<TextView>(Resource.Id.NewsListDetailsDescriptionLabel);
			newsDescriptionTextView.Text = news.Subject;
			
			TextView newsDayTextView = view.FindViewById<TextView>(Resource.Id.NewsListDetailsDayLabel);
			newsDayTextView.Text = news.Date.ToString(Configuration.DayFormat);

			CustomImageView newsImageView = view.FindViewById<CustomImageView>(Resource.Id.NewsListImageView);
			
			// Scaling is done only on a row's first bind, because Get applied to an already scaled
			// width or height would scale it a second time.
			if(!openEventsDict.ContainsKey(view)) 
			{
				RelativeLayout wrapNewsImageView = view.FindViewById<RelativeLayout>(Resource.Id.newsImageWrapper);
				wrapNewsImageView.LayoutParameters.Width = ScreenSizeUtility.Get(wrapNewsImageView.LayoutParameters.Width);
				wrapNewsImageView.LayoutParameters.Height = ScreenSizeUtility.Get(wrapNewsImageView.LayoutParameters.Height);
				
				ScreenSizeUtility.UpdateRelativePosition(newsImageView);
				ScreenSizeUtility.UpdateRelativePosition(dateWrapper);
				ScreenSizeUtility.UpdateRelativePosition(newsNameTextView);
				ScreenSizeUtility.UpdateRelativePosition(newsDescriptionTextView);
				ScreenSizeUtility.UpdateRelativePosition(newsDateTextView);
				ScreenSizeUtility.UpdateRelativePosition(newsDayTextView);
			}
			
			if(openEventsDict.ContainsKey(view)) {			
				// Removes the previous handler so that a reused row opens only the news it now
				// shows.
				view.Click -= openEventsDict[view];
			}
			
			// The image is reloaded only when the URL changes, so binding the same item again
			// keeps its current image.
			if(newsImageView.ImageURL != news.PictureListURL) {
				newsImageView.RemoveImageFromParent();
				newsImageView.ImageURL = news.PictureListURL;
				newsImageView.Radius = ScreenSizeUtility.Get(15);
			}
		
			// Reset to null and then added to, so the entry holds exactly one handler, which
			// captures this news item.
			openEventsDict[view] = null;
			openEventsDict[view] += (object sender, EventArgs e) =>
			{
				NewsDetailsView nv = new NewsDetailsView(news);
				MenuView.GoTo(nv);
			};
		
			view.Click += openEventsDict[view];
		}
	}
}
