/*
 * Shows a points value in MainActivity's OCR font with a message below it, and scales the header,
 * texts and exit button with ScreenSizeUtility. Tapping the exit button or anywhere else on the
 * screen returns to the previous view.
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
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	public class PointsView : RelativeLayout
	{
		GestureDetector gestureDetector;
		bool isShowedFullDetails;
		bool isShowingFullDetails;
		string pointsData = string.Empty;
		string message = string.Empty;

		/// <summary>
		/// Uses PlatformUtility.context. Both values are stored before Initialize, which copies
		/// them into the text views. The context-only constructors leave them as empty strings.
		/// </summary>
		public PointsView(string points, string message) : base(PlatformUtility.context) {
			this.pointsData = points;
			this.message = message;
			this.Initialize();
		}

		public PointsView(Context context) : base(context) {
			Initialize();
		}

		public PointsView(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}

		public PointsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)  {
			Initialize();
		}

		private void Initialize() {
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
			View view = inflater.Inflate(Resource.Layout.PointsView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

			RelativeLayout headerLayout = view.FindViewById<RelativeLayout> (Resource.Id.header);
			ScreenSizeUtility.UpdateRelativePosition (headerLayout);

			TextView MainText = view.FindViewById<TextView> (Resource.Id.MainText);
			// The main text is scaled with factor 1 along the height, unlike the other views,
			// which use the default call.
			ScreenSizeUtility.UpdateRelativePosition (MainText, 1f, ScreenSizeUtility.Orientation.HEIGHT);

			TextView MainSubtext = view.FindViewById<TextView> (Resource.Id.MainSubtext);
			ScreenSizeUtility.UpdateRelativePosition (MainSubtext);

			Button exitBtn = view.FindViewById<Button>(Resource.Id.exitBtn);
			ScreenSizeUtility.UpdateRelativePosition (exitBtn);

			MainText.Text = pointsData;
			MainText.Typeface = MainActivity.OCRFont;
			MainSubtext.Text = message;

			// Tapping anywhere on the inflated layout, not only the exit button, goes back.
			view.Click += ((object sender, EventArgs e) => {
				((MainActivity)Context).BackToPreviousView();
			});

			exitBtn.Click += ((object sender, EventArgs e) => {
				((MainActivity)Context).BackToPreviousView();
			});

			AddView(view);
		}


	}
}
