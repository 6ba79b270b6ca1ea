// Stand-in for Android.Widget, Android.Webkit and Android.Text: text views firing AfterTextChanged,
// image views, layouts with their LayoutParams, a list view that asks its adapter for its rows, date
// picker, rating bar and a web view that keeps what it was asked to load.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Text
{
	public enum InputTypes { ClassPhone = 3 }

	public class AfterTextChangedEventArgs : EventArgs
	{
	}

	/// <summary>One line of text, drawn at the canvas's origin.</summary>
	public class Layout : Java.Lang.Object
	{
		readonly string text;
		readonly Paint paint;

		internal Layout (string text, Paint paint)
		{
			this.text = text;
			this.paint = paint;
		}

		/// <summary>
		/// Draws the whole string as one line at baseline TextSize from the canvas origin, while an
		/// Android Layout breaks the text into several lines and draws each of them.
		/// </summary>
		public void Draw (Canvas canvas) { canvas.DrawText (text, 0, paint.TextSize, paint); }
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod { }

	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
	{
	}
}

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public class TextView : View
	{
		string text = string.Empty;

		public TextView (Context context) : base (context) { }

		public TextView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public TextView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }

		public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

		public string Text {
			get { return text; }
			set {
				text = value ?? string.Empty;
				AndroidHost.ScheduleTraversal ();
				if (AfterTextChanged != null)
					AfterTextChanged (this, new Android.Text.AfterTextChangedEventArgs ());
			}
		}

		public Typeface Typeface { get; set; }

		public float TextSize { get; set; } = 28f;

		public int CurrentTextColor { get; private set; } = Color.Black.ToArgb ();

		public Android.Text.InputTypes InputType { get; set; }

		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

		/// <summary>
		/// Always 0 in this stub, where Android adds the left padding and the width of any compound
		/// drawable; ExtendedPaddingTop is likewise fixed at 0.
		/// </summary>
		public int CompoundPaddingLeft { get { return 0; } }

		public int ExtendedPaddingTop { get { return 0; } }

		public TextPaint Paint { get; } = new TextPaint ();

		public new Android.Text.Layout Layout { get { return new Android.Text.Layout (text, Paint); } }

		public void SetTextSize (ComplexUnitType unit, float size)
		{
			TextSize = TypedValue.ApplyDimension (unit, size, Resources.DisplayMetrics);
		}

		/// <summary>Without a size given, the text's own: a character is 0.6 and a line 1.2 of the text size.</summary>
		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			string[] lines = text.Split ('\n');
			// A positive spec is used as the size itself; real Android measure specs pack a mode
			// into their high bits, which this stub does not read.
			int width = widthMeasureSpec > 0 ? widthMeasureSpec : (int)Math.Ceiling (lines.Max (l => l.Length) * TextSize * 0.6f);
			int height = heightMeasureSpec > 0 ? heightMeasureSpec : (int)Math.Ceiling (lines.Length * TextSize * 1.2f);
			SetMeasuredDimension (width, height);
		}
	}

	public class Button : TextView
	{
		public Button (Context context) : base (context) { }

		public Button (Context context, IAttributeSet attrs) : base (context, attrs) { }
	}

	public class EditText : TextView
	{
		public EditText (Context context) : base (context) { }

		public EditText (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public void SetSelection (int index)
		{
			// Only the bounds check is kept; unlike Android, no cursor position or selection is
			// stored.
			if (index < 0 || index > Text.Length)
				throw new IndexOutOfRangeException ("setSelection(" + index + ") out of bounds");
		}
	}

	public class ImageView : View
	{
		public enum ScaleType { CenterCrop }

		public ImageView (Context context) : base (context) { }

		public ImageView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public ImageView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }

		public Drawable Drawable { get; private set; }

		/// <summary>The drawable resource's name, when the picture came from one.</summary>
		public string ResourceName { get; private set; }

		/// <summary>
		/// Ignored in this stub: the scale type is neither stored nor used when measuring.
		/// </summary>
		public void SetScaleType (ScaleType scaleType) { }

		public void SetImageResource (int resId)
		{
			SetImageDrawable (new BitmapDrawable (BitmapFactory.DecodeResource (Resources, resId)));
			ResourceName = AndroidHost.ResourceName ("Drawable", resId);
		}

		public void SetImageBitmap (Bitmap bm) { SetImageDrawable (bm == null ? null : new BitmapDrawable (bm)); }

		public void SetImageDrawable (Drawable drawable)
		{
			Drawable = drawable;
			ResourceName = null;
			AndroidHost.ScheduleTraversal ();
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var bitmap = Drawable is BitmapDrawable ? ((BitmapDrawable)Drawable).Bitmap : null;
			SetMeasuredDimension (widthMeasureSpec > 0 || bitmap == null ? widthMeasureSpec : bitmap.Width,
				heightMeasureSpec > 0 || bitmap == null ? heightMeasureSpec : bitmap.Height);
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context) : base (context) { }

		public FrameLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public FrameLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }

		protected FrameLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);
		}

		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) { return p is LayoutParams; }

		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) { return new LayoutParams (p); }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }

			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout (Context context) : base (context) { }

		public RelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public RelativeLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }

		public RelativeLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) { return p is LayoutParams; }

		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) { return new LayoutParams (p); }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }

			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base (context) { }

		public LinearLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public LinearLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }

		public Orientation Orientation { get; set; }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams ()
		{
			return Orientation == Orientation.Horizontal
				? new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent)
				: new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent);
		}

		protected override bool CheckLayoutParams (ViewGroup.LayoutParams p) { return p is LayoutParams; }

		protected override ViewGroup.LayoutParams GenerateLayoutParams (ViewGroup.LayoutParams p) { return new LayoutParams (p); }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }

			public LayoutParams (ViewGroup.LayoutParams source) : base (source) { }
		}
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView (Context context) : base (context) { }

		public HorizontalScrollView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public HorizontalScrollView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }

		protected HorizontalScrollView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	public class DatePicker : FrameLayout
	{
		public DatePicker (Context context) : base (context) { }

		public DatePicker (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public DateTime DateTime { get; set; } = DateTime.Today;
	}

	public class RatingBar : View
	{
		public RatingBar (Context context) : base (context) { }

		public RatingBar (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public float Rating { get; set; }
	}

	public interface IListAdapter
	{
		int Count { get; }
		View GetView (int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver (Action onChanged);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		readonly List<Action> observers = new List<Action> ();

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem (int position);

		public abstract long GetItemId (int position);

		public abstract View GetView (int position, View convertView, ViewGroup parent);

		public void RegisterDataSetObserver (Action onChanged) { observers.Add (onChanged); }

		public void NotifyDataSetChanged ()
		{
			foreach (Action observer in observers.ToList ())
				observer ();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this [int position] { get; }

		public override Java.Lang.Object GetItem (int position) { return null; }
	}

	/// <summary>Holds one row view per item, asked of its adapter when set and after NotifyDataSetChanged.</summary>
	public class ListView : ViewGroup
	{
		IListAdapter adapter;

		public ListView (Context context) : base (context) { }

		public ListView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public IListAdapter Adapter {
			get { return adapter; }
			set {
				if (adapter != value && value != null)
					value.RegisterDataSetObserver (() => { if (adapter == value) Populate (); });
				adapter = value;
				Populate ();
			}
		}

		void Populate ()
		{
			List<View> rows = Children;
			RemoveAllViews ();
			if (adapter == null)
				return;
			// Builds a row for every item at once, unlike Android's ListView, which asks only for
			// the rows on screen and recycles the rest.
			for (int position = 0; position < adapter.Count; position++) {
				View row = adapter.GetView (position, position < rows.Count ? rows [position] : null, this);
				if (row.Parent != null)
					((ViewGroup)row.Parent).RemoveView (row);
				AddViewInner (row, -1, row.LayoutParameters);
			}
		}
	}
}

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool PluginsEnabled { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading (WebView view, string url) { return false; }
	}

	/// <summary>Keeps the URL or the HTML it was asked to load.</summary>
	public class WebView : ViewGroup
	{
		public WebView (Context context) : base (context) { }

		public WebView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings ();

		public string Url { get; private set; }

		public string Html { get; private set; }

		/// <summary>
		/// The client is dropped, so ShouldOverrideUrlLoading is never called here, unlike
		/// Android's WebView, which consults it on navigation.
		/// </summary>
		public void SetWebViewClient (WebViewClient client) { }

		public void LoadUrl (string url)
		{
			// Only records the URL; nothing is fetched or rendered, and Settings have no effect.
			Url = url;
			Html = null;
			AndroidHost.ScheduleTraversal ();
		}

		public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Url = baseUrl;
			Html = data;
			AndroidHost.ScheduleTraversal ();
		}
	}
}
