// The device's screen: the current activity's views that are visible and on the screen, one a line,
// indented by depth, then the dialogs, notifications, sign-in pages and intents opened for other apps.
// Barcodes are read back with ZXing.Net, as the cashier's scanner does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace AndroidDevice
{
	static class Screen
	{
		public static string Render (bool withEvents)
		{
			var text = new StringBuilder ();
			if (!AndroidHost.TryInvoke (() => Write (text, withEvents), 5000))
				return "! the app is not responding (UI thread busy)\n";
			return text.ToString ();
		}

		/// <summary>The n-th (from 1) view on the screen with that id: in the dialogs, the topmost first, while one shows.</summary>
		public static View Find (string idName, int n)
		{
			int id = AndroidHost.ResourceValue ("Id", idName);
			View found = null;
			AndroidHost.TryInvoke (() => {
				var views = new List<View> ();
				List<Dialog> dialogs = Dialogs ();
				foreach (Dialog dialog in dialogs.AsEnumerable ().Reverse ())
					if (dialog.ContentView != null)
						views.AddRange (Visible (dialog.ContentView).Select (v => v.Key));
				var activity = AndroidHost.CurrentActivity;
				if (activity != null && dialogs.Count == 0)
					views.AddRange (Visible (activity.Window.DecorView).Select (v => v.Key));
				found = views.Where (v => v.Id == id).Skip (n - 1).FirstOrDefault ();
			}, 5000);
			if (found == null)
				throw new ArgumentException ("no view #" + idName + (n > 1 ? " " + n : string.Empty) + " on the screen");
			return found;
		}

		/// <summary>The dialogs showing, the topmost last.</summary>
		public static List<Dialog> Dialogs ()
		{
			lock (AndroidHost.Dialogs)
				return AndroidHost.Dialogs.ToList ();
		}

		static void Write (StringBuilder text, bool withEvents)
		{
			if (withEvents)
				foreach (string e in AndroidHost.TakeEvents ())
					text.AppendLine ("* " + e.Replace ("\n", "\\n"));
			Activity activity = AndroidHost.CurrentActivity;
			if (activity == null) {
				text.AppendLine ("(no activity)");
			} else {
				text.AppendLine ("[" + activity.GetType ().Name + "]");
				WriteTree (text, activity.Window.DecorView, 1);
			}
			foreach (Dialog dialog in Dialogs ()) {
				text.AppendLine ("[dialog] " + dialog.Title);
				if (!string.IsNullOrEmpty (dialog.Message))
					text.AppendLine ("  " + dialog.Message.Replace ("\n", "\\n"));
				if (dialog.Items != null)
					for (int i = 0; i < dialog.Items.Length; i++)
						text.AppendLine ("  " + (i + 1) + ") " + dialog.Items [i] + (i == dialog.CheckedItem ? " (chosen)" : string.Empty));
				if (dialog.ContentView != null)
					WriteTree (text, dialog.ContentView, 0);
				if (dialog.Buttons.Count > 0)
					text.AppendLine ("  " + string.Join (" ", dialog.Buttons.Select (b => "[" + b.Key + "]")));
			}
			lock (AndroidHost.Notifications)
				foreach (var notification in AndroidHost.Notifications)
					text.AppendLine ("[notification] " + notification.Value.ContentTitle + " | " + notification.Value.ContentText);
			lock (AndroidHost.SignInPages)
				foreach (var page in AndroidHost.SignInPages)
					text.AppendLine ("[sign-in] " + page.Title + " " + page.AuthorizeUrl);
			lock (AndroidHost.OpenedIntents)
				foreach (var intent in AndroidHost.OpenedIntents)
					text.AppendLine ("[opened] " + intent);
		}

		static void WriteTree (StringBuilder text, View root, int skipDepth)
		{
			foreach (var view in Visible (root))
				if (view.Value >= skipDepth)
					text.AppendLine (new string (' ', 2 * (view.Value - skipDepth + 1)) + Describe (view.Key));
		}

		/// <summary>The views shown and at least partly on the screen (by their left margins and the rows of
		/// horizontal layouts), each with its depth among the shown views.</summary>
		static List<KeyValuePair<View, int>> Visible (View root)
		{
			var result = new List<KeyValuePair<View, int>> ();
			Walk (root, 0, 0, result);
			return result;
		}

		static void Walk (View view, int x, int depth, List<KeyValuePair<View, int>> result)
		{
			// On-screen placement is estimated only from left margins and the widths in horizontal
			// LinearLayouts, not from a layout pass as on Android. Padding, gravity,
			// RelativeLayout rules and vertical position are ignored, so the list can differ from
			// what a device would show.
			if (view.Visibility != ViewStates.Visible)
				return;
			bool onScreen = x < AndroidHost.ScreenWidth && (view.Width == 0 ? x >= 0 : x + view.Width > 0);
			if (onScreen)
				result.Add (new KeyValuePair<View, int> (view, depth));
			var group = view as ViewGroup;
			if (group == null)
				return;
			bool horizontal = group is LinearLayout && ((LinearLayout)group).Orientation == Orientation.Horizontal;
			int offset = 0;
			for (int i = 0; i < group.ChildCount; i++) {
				View child = group.GetChildAt (i);
				var margins = child.LayoutParameters as ViewGroup.MarginLayoutParams;
				int left = margins == null ? 0 : margins.LeftMargin;
				Walk (child, x + offset + left, onScreen ? depth + 1 : depth, result);
				if (horizontal && child.Visibility != ViewStates.Gone)
					offset += left + child.Width + (margins == null ? 0 : margins.RightMargin);
			}
		}

		static string Describe (View view)
		{
			var text = new StringBuilder (view.GetType ().Name);
			string id = view.Id == 0 ? null : AndroidHost.ResourceName ("Id", view.Id);
			if (id != null)
				text.Append (" #" + id);
			var textView = view as TextView;
			if (textView != null && (textView.Text.Length > 0 || view is EditText))
				text.Append (" \"" + textView.Text.Replace ("\n", "\\n") + "\"");
			if (view is ImageView)
				text.Append (" " + DescribeImage ((ImageView)view));
			var web = view as WebView;
			if (web != null && web.Html != null)
				text.Append (" html \"" + web.Html.Replace ("\n", "\\n") + "\"");
			else if (web != null && web.Url != null)
				text.Append (" url " + web.Url);
			if (view is DatePicker)
				text.Append (" " + ((DatePicker)view).DateTime.ToString ("yyyy-MM-dd"));
			if (view is RatingBar)
				text.Append (" rating " + ((RatingBar)view).Rating);
			if (!view.Enabled)
				text.Append (" (disabled)");
			return text.ToString ();
		}

		static string DescribeImage (ImageView image)
		{
			var drawable = image.Drawable as BitmapDrawable;
			if (drawable == null || drawable.Bitmap == null)
				return "[image none]";
			Bitmap bitmap = drawable.Bitmap;
			string description = "[image " + (image.ResourceName == null ? string.Empty : image.ResourceName + " ") + bitmap.Width + "x" + bitmap.Height;
			if (bitmap.HasPixels) {
				var pixels = new int[bitmap.Width * bitmap.Height];
				bitmap.GetPixels (pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
				var luminance = pixels.Select (p => (byte)(((p >> 16 & 0xFF) + (p >> 8 & 0xFF) + (p & 0xFF)) / 3)).ToArray ();
				var result = new ZXing.BarcodeReaderGeneric ().Decode (new ZXing.RGBLuminanceSource (luminance, bitmap.Width, bitmap.Height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8));
				if (result != null)
					description += " " + result.BarcodeFormat + " \"" + result.Text + "\"";
			}
			return description + "]";
		}
	}
}
