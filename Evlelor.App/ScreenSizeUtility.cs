/*
 * Converts design pixels to screen pixels. Init, which must run before any scaling, stores the
 * ratios of the screen's width and height to the design's. Get multiplies a design value by one of
 * these ratios and rounds. UpdateRelativePosition applies this in place to a view's fixed size,
 * its margins and its text size.
 */
using System;
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Evlelor.App
{
	/// <summary>
	/// Scales the pixels of the design (640 x 1136) to the screen.
	/// </summary>
	public static class ScreenSizeUtility
	{
		public enum Orientation
		{
			WIDTH,
			HEIGHT
		}

		/// <summary>
		/// Both stay 1 until Init runs, so earlier calls leave values unchanged.
		/// </summary>
		private static float widthScale = 1f;
		private static float heightScale = 1f;

		public static int OriginalHeight { get; private set; }

		public static void Init (int designHeight, int designWidth, Activity activity)
		{
			DisplayMetrics metrics = activity.Resources.DisplayMetrics;
			OriginalHeight = metrics.HeightPixels;
			// Example: a screen 1080 pixels wide with a design width of 640 gives 1.6875, so
			// Get(400) is 675.
			widthScale = (float)metrics.WidthPixels / designWidth;
			heightScale = (float)metrics.HeightPixels / designHeight;
		}

		public static int Get (int value, Orientation orientation = Orientation.WIDTH)
		{
			return Get (value, 1f, orientation);
		}

		public static int Get (int value, float scale, Orientation orientation)
		{
			// Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
			return (int)Math.Round (value * scale * Factor (orientation));
		}

		private static float Factor (Orientation orientation)
		{
			return orientation == Orientation.WIDTH ? widthScale : heightScale;
		}

		public static void UpdateRelativePosition (View view, float scale = 1f, Orientation orientation = Orientation.WIDTH)
		{
			ViewGroup.LayoutParams layoutParams = view.LayoutParameters;
			if (layoutParams != null) {
				// Only positive sizes are scaled. MatchParent (-1) and WrapContent (-2) are
				// negative and pass through unchanged.
				if (layoutParams.Width > 0)
					layoutParams.Width = Get (layoutParams.Width, scale, orientation);
				if (layoutParams.Height > 0)
					layoutParams.Height = Get (layoutParams.Height, scale, orientation);

				var margins = layoutParams as ViewGroup.MarginLayoutParams;
				if (margins != null) {
					margins.LeftMargin = Get (margins.LeftMargin, scale, orientation);
					margins.TopMargin = Get (margins.TopMargin, scale, orientation);
					margins.RightMargin = Get (margins.RightMargin, scale, orientation);
					margins.BottomMargin = Get (margins.BottomMargin, scale, orientation);
				}
				view.LayoutParameters = layoutParams;
			}

			var textView = view as TextView;
			if (textView != null) {
				// TextSize is already in pixels, hence the Px unit. Each call multiplies again, so
				// calling this twice on one view scales its text twice.
				textView.SetTextSize (ComplexUnitType.Px, textView.TextSize * scale * Factor (orientation));
			}
		}

		public static void UpdateRelativePositionForLinearLayout (View view, Orientation orientation)
		{
			UpdateRelativePosition (view, 1f, orientation);
		}
	}
}
