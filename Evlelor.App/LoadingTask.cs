/*
 * Runs work in an AsyncTask behind a progress dialog that stays up for the whole task.
 * OnPreExecute shows the dialog on the UI thread with the given context. DoInBackground runs the
 * given delegate, or DataUpdateUtil.UpdateData when the shorter constructor was used.
 * OnPostExecute calls the callback and then dismisses the dialog.
 */
using System;
using Android.Content;
using Android.OS;
using Android.App;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	public class LoadingTask :AsyncTask
	{
		public delegate void DoInBackgroundDelegat ();

		public delegate void PostExecuteDelegat ();

		private ProgressDialog _progressDialog;

		private Context _context;
		private PostExecuteDelegat postExecuteHandler;

		private DoInBackgroundDelegat doInBackgroundHandler;
		private string title = "Идет загрузка данных";
		private string message = "Пожалуйста, подождите...";

		/// <summary>
		/// Uses the default title and message and runs the standard data update.
		/// </summary>
		public LoadingTask (Context context, PostExecuteDelegat postExecuteHandler)
		{
			this._context = context;
			this.postExecuteHandler = postExecuteHandler;
		}

		public LoadingTask (Context context, string title, string message, DoInBackgroundDelegat doInBackgroundHandler, PostExecuteDelegat postExecuteHandler)
		{
			this._context = context;
			this.postExecuteHandler = postExecuteHandler;
			this.title = title;
			this.message = message;
			this.doInBackgroundHandler = doInBackgroundHandler;
		}

		protected override void OnPreExecute ()
		{
			base.OnPreExecute ();
			_progressDialog = ProgressDialog.Show (_context, title, message);
		}

		protected override Java.Lang.Object DoInBackground (params Java.Lang.Object[] @params)
		{
			try {
				if (doInBackgroundHandler == null) {
					DataUpdateUtil.UpdateData ();
				} else {
					doInBackgroundHandler.Invoke ();
				}
			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
				Console.WriteLine (ex.StackTrace);
			}
		
			return true;
		}

		protected override void OnPostExecute (Java.Lang.Object result)
		{
			base.OnPostExecute (result);
			// The callback runs while the dialog is still showing; the dialog is dismissed only
			// after the callback returns.
			postExecuteHandler.Invoke ();
			_progressDialog.Dismiss ();
		}
	}

}
