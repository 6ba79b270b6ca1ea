// Stand-in for Android.App and Android.Support.V4.App: the application, activities with their
// life cycle, services, dialogs recorded as showing until dismissed, pending intents and notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android
{
	/// <summary>The framework's own resources.</summary>
	public sealed class Resource
	{
		public sealed class Animation
		{
			public const int FadeIn = 17432576;
			public const int FadeOut = 17432577;
		}
	}
}

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }

	[AttributeUsage (AttributeTargets.Class)]
	public class ApplicationAttribute : Attribute
	{
		public string Icon { get; set; }
		public string Label { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public bool HardwareAccelerated { get; set; }
		public bool NoHistory { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class ServiceAttribute : Attribute
	{
	}

	public class Application : Context
	{
		public static Context Context { get; internal set; }

		public virtual void OnCreate () { }
	}

	public class Window : Java.Lang.Object
	{
		public Window (Context context) { DecorView = new FrameLayout (context); }

		public FrameLayout DecorView { get; private set; }
	}

	public class Activity : Context
	{
		Window window;

		public Intent Intent { get; set; }

		public Window Window { get { return window ?? (window = new Window (this)); } }

		public LayoutInflater LayoutInflater { get { return new LayoutInflater (this); } }

		protected virtual void OnCreate (Bundle savedInstanceState) { }
		protected virtual void OnStart () { }
		protected virtual void OnResume () { }
		protected virtual void OnPause () { }
		protected virtual void OnStop () { }
		protected virtual void OnDestroy () { }

		internal void PerformCreate () { OnCreate (null); }
		internal void PerformStart () { OnStart (); }
		internal void PerformResume () { OnResume (); }
		internal void PerformPause () { OnPause (); }
		internal void PerformStop () { OnStop (); }
		internal void PerformDestroy () { OnDestroy (); }

		public void SetContentView (int layoutResID)
		{
			Window.DecorView.RemoveAllViews ();
			LayoutInflater.Inflate (layoutResID, Window.DecorView, true);
		}

		public void SetContentView (View view)
		{
			Window.DecorView.RemoveAllViews ();
			Window.DecorView.AddView (view, new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public void AddContentView (View view, ViewGroup.LayoutParams @params)
		{
			Window.DecorView.AddView (view, @params);
		}

		public T FindViewById<T> (int id) where T : View
		{
			return Window.DecorView.FindViewById<T> (id);
		}

		public View FindViewById (int id) { return Window.DecorView.FindViewById (id); }

		public void RunOnUiThread (Action action) { AndroidHost.RunOnUiThread (action); }

		public virtual void Finish () { AndroidHost.FinishActivity (this); }

		public virtual void OnBackPressed () { Finish (); }

		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back) {
				OnBackPressed ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Empty in this stub, so no animation plays, unlike Android, which runs the given enter
		/// and exit animations for the activity transition.
		/// </summary>
		public void OverridePendingTransition (int enterAnim, int exitAnim) { }
	}

	public abstract class Service : Context
	{
	}

	public abstract class IntentService : Service
	{
		protected IntentService () { }

		protected IntentService (string name) { }

		protected abstract void OnHandleIntent (Intent intent);

		internal void HandleIntent (Intent intent) { OnHandleIntent (intent); }
	}

	public enum PendingIntentFlags { None = 0, UpdateCurrent = 134217728 }

	public class PendingIntent : Java.Lang.Object, IParcelable
	{
		Intent intent;
		bool activity;

		/// <summary>
		/// Context, request code and flags are ignored in this stub, so each call gives a new
		/// object; Android reuses a matching pending intent, and UpdateCurrent replaces its extras.
		/// </summary>
		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent { intent = intent, activity = true };
		}

		public static PendingIntent GetBroadcast (Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent { intent = intent };
		}

		public void Send ()
		{
			if (activity)
				Application.Context.StartActivity (intent);
			else
				AndroidHost.SendBroadcast (intent);
		}
	}

	public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

	public class Notification : Java.Lang.Object
	{
		public string ContentTitle { get; internal set; }
		public string ContentText { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public bool AutoCancel { get; internal set; }
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Notify (int id, Notification notification)
		{
			lock (AndroidHost.Notifications) {
				AndroidHost.Notifications.RemoveAll (n => n.Key == id);
				AndroidHost.Notifications.Add (new KeyValuePair<int, Notification> (id, notification));
			}
			AndroidHost.Event ("notification: " + notification.ContentTitle + " | " + notification.ContentText);
		}
	}

	/// <summary>A dialog is recorded as showing, with its title, message, buttons, items or content view, until dismissed.</summary>
	public class Dialog : Java.Lang.Object
	{
		protected readonly Context context;

		public Dialog (Context context) { this.context = context; }

		public string Title { get; protected set; }
		public string Message { get; protected set; }
		public View ContentView { get; protected set; }
		public bool Cancelable { get; private set; } = true;
		public readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> ();
		public string[] Items { get; protected set; }
		public int CheckedItem { get; protected set; } = -1;
		protected EventHandler<DialogClickEventArgs> itemHandler;

		public bool IsShowing {
			get { lock (AndroidHost.Dialogs) return AndroidHost.Dialogs.Contains (this); }
		}

		public void SetCancelable (bool flag) { Cancelable = flag; }

		/// <summary>
		/// Ignored in this stub; in Android it sets whether a touch outside the dialog cancels it.
		/// </summary>
		public void SetCanceledOnTouchOutside (bool cancel) { }

		public void SetTitle (string title) { Title = title; }

		public void SetContentView (int layoutResID)
		{
			ContentView = new LayoutInflater (context).Inflate (layoutResID, null);
		}

		public View FindViewById (int id) { return ContentView == null ? null : ContentView.FindViewById (id); }

		public void Show ()
		{
			lock (AndroidHost.Dialogs) {
				if (AndroidHost.Dialogs.Contains (this))
					return;
				AndroidHost.Dialogs.Add (this);
			}
			AndroidHost.Event ("dialog: " + string.Join (" | ", new[] { Title, Message }.Where (t => !string.IsNullOrEmpty (t))));
			AndroidHost.ScheduleTraversal ();
		}

		public void Dismiss ()
		{
			lock (AndroidHost.Dialogs)
				AndroidHost.Dialogs.Remove (this);
		}

		public void Hide () { Dismiss (); }

		public event EventHandler CancelEvent;

		/// <summary>Back key or a touch outside: the cancel handlers run, then the dialog closes.</summary>
		public void Cancel ()
		{
			if (CancelEvent != null)
				CancelEvent (this, EventArgs.Empty);
			Dismiss ();
		}

		/// <summary>Presses a button: its handler runs, then the dialog closes.</summary>
		public void PressButton (string text)
		{
			int index = Buttons.FindIndex (b => b.Key == text);
			var handler = Buttons [index].Value;
			if (handler != null)
				handler (this, new DialogClickEventArgs (index == 0 ? -1 : -2));
			Dismiss ();
		}

		public void ChooseItem (int which)
		{
			CheckedItem = which;
			if (itemHandler != null)
				itemHandler (this, new DialogClickEventArgs (which));
		}
	}

	public class AlertDialog : Dialog
	{
		protected AlertDialog (Context context) : base (context) { }

		public void SetMessage (string message) { Message = message; }

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder (Context context) { dialog = new AlertDialog (context); }

			public Builder SetTitle (string title)
			{
				dialog.Title = title;
				return this;
			}

			public Builder SetMessage (string message)
			{
				dialog.Message = message;
				return this;
			}

			public Builder SetView (View view)
			{
				dialog.ContentView = view;
				return this;
			}

			/// <summary>
			/// Each call adds another button in this stub, whereas Android keeps one positive and
			/// one negative button and a repeated call replaces it.
			/// </summary>
			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Buttons.Insert (0, new KeyValuePair<string, EventHandler<DialogClickEventArgs>> (text, handler));
				return this;
			}

			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Buttons.Add (new KeyValuePair<string, EventHandler<DialogClickEventArgs>> (text, handler));
				return this;
			}

			public Builder SetSingleChoiceItems (string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Items = items;
				dialog.CheckedItem = checkedItem;
				dialog.itemHandler = handler;
				return this;
			}

			/// <summary>
			/// Every call returns the same dialog this builder fills, unlike Android, whose Create
			/// builds a new dialog each time.
			/// </summary>
			public AlertDialog Create () { return dialog; }

			public AlertDialog Show ()
			{
				dialog.Show ();
				return dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog (Context context) : base (context) { }

		public static ProgressDialog Show (Context context, string title, string message)
		{
			var progress = new ProgressDialog (context);
			progress.SetTitle (title);
			progress.SetMessage (message);
			progress.Show ();
			return progress;
		}
	}
}

namespace Android.Support.V4.App
{
	using Android.App;

	public class NotificationCompat
	{
		public class Style : Java.Lang.Object
		{
		}

		public class BigTextStyle : Style
		{
			/// <summary>
			/// The text is dropped in this stub; in Android it sets the notification's expanded
			/// text.
			/// </summary>
			public BigTextStyle BigText (string text) { return this; }
		}

		public class Builder : Java.Lang.Object
		{
			readonly Notification notification = new Notification ();

			public Builder (Context context) { }

			/// <summary>
			/// The icon is ignored here, unlike Android, which shows it in the status bar.
			/// </summary>
			public Builder SetSmallIcon (int icon) { return this; }

			public Builder SetAutoCancel (bool autoCancel)
			{
				notification.AutoCancel = autoCancel;
				return this;
			}

			public Builder SetContentTitle (string title)
			{
				notification.ContentTitle = title;
				return this;
			}

			public Builder SetContentText (string text)
			{
				notification.ContentText = text;
				return this;
			}

			public Builder SetContentIntent (PendingIntent intent)
			{
				notification.ContentIntent = intent;
				return this;
			}

			public Builder SetStyle (Style style) { return this; }

			/// <summary>
			/// Sound, vibration and light defaults are ignored in this stub; Android applies them
			/// when the notification is posted.
			/// </summary>
			public Builder SetDefaults (int defaults) { return this; }

			public Notification Build () { return notification; }
		}
	}
}
