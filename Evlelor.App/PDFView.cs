/*
 * Shows a document in a WebView through the Google Docs viewer, taking the document URL from the
 * menu_file_name constant. Instance returns a shared view. Because Initialize stores each new
 * PDFView as the instance, the most recently constructed one is the one returned.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Webkit;
using Android.Util;

using Evlelor;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;
using Android.Graphics;

using Android.Net;

namespace Evlelor.App
{
	public class PDFView : RelativeLayout
	{
		/// <summary>
		/// Returning false from ShouldOverrideUrlLoading lets links load inside this WebView
		/// instead of being handed to another app.
		/// </summary>
		private class Callback : WebViewClient 
		{
			public Callback()
				: base()
			{
			}

			public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
			{
				return false;
			}
		}
		
		private static PDFView instance;
		
		public PDFView(Context context) : base(context)
		{
			Initialize();
		}

		public PDFView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public PDFView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}
		
		public static PDFView Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new PDFView(PlatformUtility.context);
				}
				return instance;
			}
		}
		
		private void Initialize()
		{	
			// Every constructor passes through here, so the newest view replaces the stored
			// instance.
			instance = this;
			
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.pdf_layout, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			
			WebView webView = view.FindViewById<WebView>(Resource.Id.pdfWebView);
			webView.Settings.JavaScriptEnabled = true;
			webView.Settings.PluginsEnabled = true;
			webView.SetWebViewClient(new PDFView.Callback());

			string document = GetDocument();
			// The document URL is appended directly as the viewer's url parameter; embedded=true
			// requests the page without the viewer's surrounding interface.
			webView.LoadUrl("http://docs.google.com/gview?embedded=true&url="+document);
			
			this.AddView(view);
		}
		
		public string GetDocument()
		{
			string documentURL = Constants.GetStringConstant("menu_file_name");
			
			Console.WriteLine("Menu = "+documentURL);
			
			return documentURL;
		}
	}
}
