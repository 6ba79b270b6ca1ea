/*
 * Shows the info screen: HTML text from the info_text constant in a transparent WebView, and a
 * button that opens made_in_link in a browser. Instance returns one shared view, created the first
 * time it is requested.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Graphics;

using Evlelor;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	public class InfoView : RelativeLayout
	{
		private static InfoView instance;
		
		private global::Android.Webkit.WebView InfoWebView;
		
		private Button madeInButton;

		public InfoView(Context context) : base(context)
		{
			Initialize();
		}

		public InfoView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public InfoView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}
		
		public static InfoView Instance
		{
			get
			{
				if(instance == null)
				{
					// Created with PlatformUtility.context and kept for every later call.
					instance = new InfoView(PlatformUtility.context);
				}
				return instance;
			}
		}
		
		private void Initialize()
		{	
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			// Inflated with this view as the root, so the layout is attached directly and needs no
			// AddView.
			View view = inflater.Inflate (Resource.Layout.info_layout, this);
			
			InfoWebView = view.FindViewById<global::Android.Webkit.WebView>(Resource.Id.infoWebView);
			madeInButton = view.FindViewById<Button>(Resource.Id.madeInButton);

			SetupInfoText();
			SetupMadeInButton();
		}
		
		protected void SetupInfoText()
		{
			string infoText = Constants.GetStringConstant("info_text");
			// The white Arial wrapper keeps the text readable once the WebView background is made
			// transparent.
			infoText = "<div style=\"color:white; font-family: arial;\">" + infoText + "</div>";

			// With a null base URL and history URL, the markup is loaded as UTF-8 HTML.
			InfoWebView.LoadDataWithBaseURL(null, infoText, "text/html", "UTF-8", null);
			InfoWebView.SetBackgroundColor(Color.Transparent);
		}
		
		protected void SetupMadeInButton()
		{
			// The link is read once here and captured by the click handler, which opens it through
			// an ACTION_VIEW intent.
			string madeInLink = Constants.GetStringConstant("made_in_link");
			
			madeInButton.Click += (sender, e) => {
				Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(madeInLink));	
				Context.StartActivity(browserIntent);
			};
		}
	}
}
