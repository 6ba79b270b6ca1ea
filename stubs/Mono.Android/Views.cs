// Stand-in for Android.Views (with .Animations and .InputMethods): views that hold their state and
// fire their events, view groups with their layout params, a simple layout and draw pass, the
// layout inflater that reads the app's Resources/layout/*.axml, and animations run on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum Keycode { Back = 4, Menu = 82 }

	public enum MotionEventActions { Down = 0, Up = 1 }

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEventActions Action { get; internal set; }
	}

	public enum KeyEventActions { Down = 0 }

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent (KeyEventActions action, Keycode code) { }
	}

	public interface IViewParent { }

	public class GestureDetector : Java.Lang.Object { }

	public class View : Java.Lang.Object
	{
		ViewStates visibility = ViewStates.Visible;
		ViewGroup.LayoutParams layoutParams;

		public View (Context context) { Context = context; }

		/// <summary>
		/// The attributes are ignored here. On Android the base View reads standard attributes such
		/// as id and visibility itself; this stub leaves only the inflater to set a few of them on
		/// the new view.
		/// </summary>
		public View (Context context, IAttributeSet attrs) : this (context) { }

		public View (Context context, IAttributeSet attrs, int defStyle) : this (context) { }

		protected View (IntPtr javaReference, JniHandleOwnership transfer) { }

		public Context Context { get; private set; }

		public Android.Content.Res.Resources Resources { get { return Context.Resources; } }

		public int Id { get; set; }

		public IViewParent Parent { get; internal set; }

		public ViewStates Visibility {
			get { return visibility; }
			set {
				visibility = value;
				AndroidHost.ScheduleTraversal ();
			}
		}

		public bool Enabled { get; set; } = true;

		public ViewGroup.LayoutParams LayoutParameters {
			get { return layoutParams; }
			set {
				layoutParams = value;
				AndroidHost.ScheduleTraversal ();
			}
		}

		internal void SetLayoutParamsQuietly (ViewGroup.LayoutParams value) { layoutParams = value; }

		public event EventHandler Click;

		public event EventHandler<TouchEventArgs> Touch;

		public bool HasOnClickListeners { get { return Click != null; } }

		public bool HasOnTouchListeners { get { return Touch != null; } }

		/// <summary>Runs the click handlers (none on a disabled view); false when there are none.</summary>
		public bool PerformClick ()
		{
			if (Click == null)
				return false;
			// Android's performClick calls the listener even on a disabled view, because only
			// touch handling checks the enabled state. Here a disabled view drops the click but
			// still returns true.
			if (Enabled)
				Click (this, EventArgs.Empty);
			return true;
		}

		/// <summary>Delivers a touch, its press and its release, to the touch handlers; false when there are none.</summary>
		public bool DispatchTouch ()
		{
			if (Touch == null)
				return false;
			Touch (this, new TouchEventArgs { Event = new MotionEvent { Action = MotionEventActions.Down } });
			Touch (this, new TouchEventArgs { Event = new MotionEvent { Action = MotionEventActions.Up } });
			return true;
		}

		public class TouchEventArgs : EventArgs
		{
			public MotionEvent Event { get; internal set; }
		}

		public T FindViewById<T> (int id) where T : View
		{
			return (T)FindViewById (id);
		}

		public View FindViewById (int id) { return FindViewTraversal (id); }

		internal virtual View FindViewTraversal (int id) { return Id == id ? this : null; }

		// No keyboard on the device: focus only takes the keyboard's place.
		public bool RequestFocus () { return true; }

		public void ClearFocus () { }

		/// <summary>
		/// Always null here. Android gives the window's token while the view is attached, so a
		/// keyboard call made with this token gets null in this stub.
		/// </summary>
		public IBinder WindowToken { get { return null; } }

		/// <summary>
		/// Starts at once and ignores the duration and interpolator. Android moves or fades the
		/// view over time; here only the start and end events fire.
		/// </summary>
		public void StartAnimation (Android.Views.Animations.Animation animation) { animation.Run (); }

		public void ClearAnimation () { }

		#region Measure, layout and draw

		public int Width { get; private set; }
		public int Height { get; private set; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public bool WillNotDraw { get; private set; }
		public bool DrawingCacheEnabled { get; set; }

		public void SetWillNotDraw (bool willNotDraw) { WillNotDraw = willNotDraw; }

		/// <summary>
		/// Does nothing here. Android replaces the background with a drawable of that color.
		/// </summary>
		public virtual void SetBackgroundColor (Color color) { }

		/// <summary>
		/// Always empty here. Android returns the view's current states, such as pressed, focused
		/// or enabled.
		/// </summary>
		public int[] GetDrawableState () { return new int[0]; }

		/// <summary>Measures the view; a spec of 0 leaves the size to the view.</summary>
		public void Measure (int widthMeasureSpec, int heightMeasureSpec)
		{
			// The spec is taken as a plain pixel size. Android packs a mode and a size into each
			// spec, and its default onMeasure falls back to the suggested minimum size for an
			// unspecified spec.
			OnMeasure (widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension (widthMeasureSpec, heightMeasureSpec);
		}

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		/// <summary>Places the view: its size is the frame's.</summary>
		public void Layout (int l, int t, int r, int b)
		{
			// Only the size is kept. Android also stores the position and calls onLayout.
			Width = r - l;
			Height = b - t;
		}

		public virtual void Invalidate () { AndroidHost.ScheduleTraversal (); }

		protected virtual void OnDraw (Canvas canvas) { }

		public void Draw (Canvas canvas) { OnDraw (canvas); }

		/// <summary>Sizes the view from its layout params inside the parent's size, then its children.</summary>
		internal void LayoutTree (int parentWidth, int parentHeight)
		{
			int width = layoutParams == null ? ViewGroup.LayoutParams.MatchParent : layoutParams.Width;
			int height = layoutParams == null ? ViewGroup.LayoutParams.MatchParent : layoutParams.Height;
			bool wrap = !(this is ViewGroup) && (width == ViewGroup.LayoutParams.WrapContent || height == ViewGroup.LayoutParams.WrapContent);
			if (wrap)
				Measure (0, 0);
			// Each child is sized against the parent's whole size, unlike Android's layouts.
			// Margins, padding, weights and the space siblings use are not taken into account.
			Width = width >= 0 ? width : wrap && width == ViewGroup.LayoutParams.WrapContent ? MeasuredWidth : parentWidth;
			Height = height >= 0 ? height : wrap && height == ViewGroup.LayoutParams.WrapContent ? MeasuredHeight : parentHeight;
			var group = this as ViewGroup;
			if (group != null)
				foreach (View child in group.Children)
					child.LayoutTree (Width, Height);
		}

		internal void DrawTree (Canvas canvas)
		{
			if (visibility != ViewStates.Visible)
				return;
			if (!WillNotDraw)
				OnDraw (canvas);
			var group = this as ViewGroup;
			if (group != null)
				foreach (View child in group.Children)
					child.DrawTree (canvas);
		}

		internal void PerformTraversal (int width, int height)
		{
			LayoutTree (width, height);
			DrawTree (new Canvas ());
		}

		#endregion
	}

	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View> ();

		protected ViewGroup (Context context) : base (context) { SetWillNotDraw (true); }

		protected ViewGroup (Context context, IAttributeSet attrs) : this (context) { }

		protected ViewGroup (Context context, IAttributeSet attrs, int defStyle) : this (context) { }

		protected ViewGroup (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		internal List<View> Children { get { return children.ToList (); } }

		public int ChildCount { get { return children.Count; } }

		public View GetChildAt (int index) { return index >= 0 && index < children.Count ? children [index] : null; }

		public virtual void AddView (View child) { AddViewInner (child, -1, null); }

		public virtual void AddView (View child, int index) { AddViewInner (child, index, null); }

		public virtual void AddView (View child, LayoutParams @params) { AddViewInner (child, -1, @params); }

		internal void AddViewInner (View child, int index, LayoutParams @params)
		{
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
			LayoutParams lp = @params ?? child.LayoutParameters ?? GenerateDefaultLayoutParams ();
			if (!CheckLayoutParams (lp))
				lp = GenerateLayoutParams (lp);
			child.SetLayoutParamsQuietly (lp);
			if (index < 0 || index > children.Count)
				children.Add (child);
			else
				children.Insert (index, child);
			child.Parent = this;
			AndroidHost.ScheduleTraversal ();
		}

		public virtual void RemoveView (View view)
		{
			if (children.Remove (view))
				view.Parent = null;
			AndroidHost.ScheduleTraversal ();
		}

		public virtual void RemoveAllViews ()
		{
			foreach (View child in children)
				child.Parent = null;
			children.Clear ();
			AndroidHost.ScheduleTraversal ();
		}

		internal override View FindViewTraversal (int id)
		{
			if (Id == id)
				return this;
			foreach (View child in children) {
				View found = child.FindViewTraversal (id);
				if (found != null)
					return found;
			}
			return null;
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		protected virtual bool CheckLayoutParams (LayoutParams p) { return p != null; }

		protected virtual LayoutParams GenerateLayoutParams (LayoutParams p) { return new LayoutParams (p); }

		/// <summary>The layout params for a child inflated with these attributes.</summary>
		internal LayoutParams GenerateLayoutParams (IAttributeSet attrs)
		{
			LayoutParams lp = GenerateDefaultLayoutParams ();
			lp.Width = LayoutInflater.Dimension (attrs.GetAttributeValue (LayoutInflater.AndroidNs, "layout_width"), lp.Width);
			lp.Height = LayoutInflater.Dimension (attrs.GetAttributeValue (LayoutInflater.AndroidNs, "layout_height"), lp.Height);
			var margins = lp as MarginLayoutParams;
			if (margins != null) {
				margins.LeftMargin = LayoutInflater.Dimension (attrs.GetAttributeValue (LayoutInflater.AndroidNs, "layout_marginLeft"), 0);
				margins.TopMargin = LayoutInflater.Dimension (attrs.GetAttributeValue (LayoutInflater.AndroidNs, "layout_marginTop"), 0);
				margins.RightMargin = LayoutInflater.Dimension (attrs.GetAttributeValue (LayoutInflater.AndroidNs, "layout_marginRight"), 0);
				margins.BottomMargin = LayoutInflater.Dimension (attrs.GetAttributeValue (LayoutInflater.AndroidNs, "layout_marginBottom"), 0);
			}
			return lp;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1;
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams (LayoutParams source) : this (source.Width, source.Height) { }

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height) : base (width, height) { }

			public MarginLayoutParams (LayoutParams source) : base (source)
			{
				var margins = source as MarginLayoutParams;
				if (margins != null) {
					LeftMargin = margins.LeftMargin;
					TopMargin = margins.TopMargin;
					RightMargin = margins.RightMargin;
					BottomMargin = margins.BottomMargin;
				}
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
		}
	}

	/// <summary>Inflates the app's Resources/layout/&lt;name&gt;.axml, the name found from Resource.Layout.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
		readonly Context context;

		public LayoutInflater (Context context) { this.context = context; }

		public static LayoutInflater From (Context context) { return new LayoutInflater (context); }

		public View Inflate (int resource, ViewGroup root) { return Inflate (resource, root, root != null); }

		public View Inflate (int resource, ViewGroup root, bool attachToRoot)
		{
			string file = AndroidHost.ResourceFile ("layout", "Layout", resource);
			XElement element = XDocument.Load (file).Root;
			View view = CreateTree (element);
			if (root != null) {
				ViewGroup.LayoutParams lp = root.GenerateLayoutParams (new AttributeSet (element));
				if (attachToRoot) {
					root.AddView (view, lp);
					return root;
				}
				view.LayoutParameters = lp;
			}
			return view;
		}

		View CreateTree (XElement element)
		{
			var attrs = new AttributeSet (element);
			View view = CreateView (element.Name.LocalName, attrs);
			string id = attrs.GetAttributeValue (AndroidNs, "id");
			if (id != null)
				view.Id = AndroidHost.ResourceValue ("Id", id.Substring (id.IndexOf ('/') + 1));
			string text = attrs.GetAttributeValue (AndroidNs, "text");
			// The text is used as written, so a @string/ reference becomes the visible text
			// itself. Android resolves the reference to the string resource.
			if (text != null && view is Android.Widget.TextView)
				((Android.Widget.TextView)view).Text = text;
			string src = attrs.GetAttributeValue (AndroidNs, "src");
			if (src != null && src.StartsWith ("@drawable/") && view is Android.Widget.ImageView)
				((Android.Widget.ImageView)view).SetImageResource (AndroidHost.ResourceValue ("Drawable", src.Substring (10)));
			string visibility = attrs.GetAttributeValue (AndroidNs, "visibility");
			if (visibility != null)
				view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			string orientation = attrs.GetAttributeValue (AndroidNs, "orientation");
			if (orientation != null && view is Android.Widget.LinearLayout)
				((Android.Widget.LinearLayout)view).Orientation = orientation == "horizontal" ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical;
			var group = view as ViewGroup;
			foreach (XElement childElement in element.Elements ()) {
				View child = CreateTree (childElement);
				group.AddView (child, group.GenerateLayoutParams (new AttributeSet (childElement)));
			}
			return view;
		}

		/// <summary>A widget by its tag: Android's by simple name, the app's own views by full class name.</summary>
		View CreateView (string tag, IAttributeSet attrs)
		{
			Type type;
			if (tag.Contains ('.')) {
				type = AndroidHost.AppAssembly.GetTypes ().FirstOrDefault (t => string.Equals (t.FullName, tag, StringComparison.OrdinalIgnoreCase))
					?? typeof (View).Assembly.GetType (tag);
			} else {
				type = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
					.Select (ns => typeof (View).Assembly.GetType (ns + tag)).FirstOrDefault (t => t != null);
			}
			if (type == null || !type.IsSubclassOf (typeof (View)))
				throw new InflateException ("Binary XML file: Error inflating class " + tag);
			ConstructorInfo constructor = type.GetConstructor (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof (Context), typeof (IAttributeSet) }, null);
			try {
				return (View)constructor.Invoke (new object[] { context, attrs });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		/// <summary>match_parent, wrap_content, or a size in px or dp (taken as pixels of the design).</summary>
		internal static int Dimension (string value, int defaultValue)
		{
			if (value == null)
				return defaultValue;
			if (value == "match_parent" || value == "fill_parent")
				return ViewGroup.LayoutParams.MatchParent;
			if (value == "wrap_content")
				return ViewGroup.LayoutParams.WrapContent;
			return int.Parse (new string (value.TakeWhile (c => char.IsDigit (c) || c == '-').ToArray ()));
		}

		class AttributeSet : IAttributeSet
		{
			readonly XElement element;

			public AttributeSet (XElement element) { this.element = element; }

			public string GetAttributeValue (string namespaceUri, string name)
			{
				XAttribute attribute = element.Attribute (XName.Get (name, namespaceUri ?? string.Empty));
				return attribute == null ? null : attribute.Value;
			}
		}
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException (string message) : base (message) { }
	}
}

namespace Android.Views.Animations
{
	public interface IInterpolator : Android.Animation.ITimeInterpolator { }

	public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
	{
		public AccelerateInterpolator (float factor) { }
	}

	public class LinearInterpolator : Java.Lang.Object, IInterpolator
	{
	}

	/// <summary>Runs on the UI thread: the start event, then the end event.</summary>
	public abstract class Animation : Java.Lang.Object
	{
		public long Duration { get; set; }

		public IInterpolator Interpolator { get; set; }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		internal void Run ()
		{
			AndroidHost.Post (() => {
				if (AnimationStart != null)
					AnimationStart (this, new AnimationStartEventArgs (this));
				AndroidHost.Post (() => {
					if (AnimationEnd != null)
						AnimationEnd (this, new AnimationEndEventArgs (this));
				});
			});
		}

		public class AnimationStartEventArgs : EventArgs
		{
			public AnimationStartEventArgs (Animation animation) { Animation = animation; }
			public Android.Views.Animations.Animation Animation { get; private set; }
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs (Animation animation) { Animation = animation; }
			public Android.Views.Animations.Animation Animation { get; private set; }
		}
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation (float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
	}

	public class AlphaAnimation : Animation
	{
		public AlphaAnimation (float fromAlpha, float toAlpha) { }
	}
}

namespace Android.Views.InputMethods
{
	public enum ShowFlags { Implicit = 1, Forced = 2 }

	public enum HideSoftInputFlags { None = 0 }

	/// <summary>No keyboard on the device: the calls are accepted.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool ShowSoftInput (View view, ShowFlags flags) { return true; }

		public bool HideSoftInputFromWindow (IBinder windowToken, HideSoftInputFlags flags) { return true; }
	}
}

namespace Android.Animation
{
	public interface ITimeInterpolator { }

	public class ObjectAnimator : Java.Lang.Object
	{
		Java.Lang.Object target;
		string propertyName;
		int[] values;

		public static ObjectAnimator OfInt (Java.Lang.Object target, string propertyName, params int[] values)
		{
			return new ObjectAnimator { target = target, propertyName = propertyName, values = values };
		}

		public event EventHandler AnimationStart;

		public event EventHandler AnimationEnd;

		public void SetInterpolator (ITimeInterpolator value) { }

		/// <summary>
		/// Duration and interpolator are ignored here. Android calls the setter with each value in
		/// between over the duration; this stub sets only the last value.
		/// </summary>
		public ObjectAnimator SetDuration (long duration) { return this; }

		/// <summary>On the UI thread: the start event, the target's [Export] set&lt;Name&gt; with the end value, then the end event.</summary>
		public void Start ()
		{
			MethodInfo setter = target.GetType ().GetMethods ()
				.FirstOrDefault (m => m.Name == "set" + propertyName && m.GetCustomAttribute<Java.Interop.ExportAttribute> () != null);
			if (setter == null)
				throw new Java.Lang.RuntimeException ("No [Export] method set" + propertyName + " on " + target.GetType ().Name);
			AndroidHost.Post (() => {
				if (AnimationStart != null)
					AnimationStart (this, EventArgs.Empty);
				setter.Invoke (target, new object[] { values [values.Length - 1] });
				AndroidHost.Post (() => {
					if (AnimationEnd != null)
						AnimationEnd (this, EventArgs.Empty);
				});
			});
		}
	}
}
