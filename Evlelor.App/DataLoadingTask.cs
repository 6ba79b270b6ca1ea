/*
 * Runs a data update in the background with an AsyncTask and shows a progress dialog only if the
 * update reports that it has started. The constructor subscribes to
 * EventsHandler.OnDataUpdateStarted; that event sets a flag and calls PublishProgress, which makes
 * OnProgressUpdate show the dialog on the UI thread. OnPostExecute unsubscribes, dismisses any
 * dialog and calls the callback.
 */
using System;
using Android.Content;
using Android.OS;
using Android.App;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	public class DataLoadingTask :AsyncTask
	{
		public delegate void DoInBackgroundDelegat ();

		public delegate void PostExecuteDelegat ();

		private ProgressDialog _progressDialog;

		private PostExecuteDelegat postExecuteHandler;

		private DoInBackgroundDelegat doInBackgroundHandler;
		private string title = "Идет загрузка данных";
		private string message = "Пожалуйста, подождите...";

		private bool showDialog = false;

		public DataLoadingTask (PostExecuteDelegat postExecuteHandler)
		{
			this.postExecuteHandler = postExecuteHandler;
			EventsHandler.OnDataUpdateStarted += ShowDialog;
		}

		/// <summary>
		/// showDialog stays true until the task ends, so repeated start events publish progress
		/// only once.
		/// </summary>
		void ShowDialog (object sender, DataUpdateStartedEvent e)
		{
			Console.WriteLine ("LoadingTask.OnPreExecute EventsHandler.OnDataUpdateStarted "+showDialog);
			if (!showDialog) {
				showDialog = true;
				PublishProgress ();
			}
		}

		protected override void OnPreExecute ()
		{
			base.OnPreExecute ();
		
		}

		protected override void OnProgressUpdate (params Java.Lang.Object[] values)
		{
			base.OnProgressUpdate (values);
			Console.WriteLine ("OnProgressUpdate ");
			if (showDialog) {
				// A dialog already on screen is kept, so a second progress update does not stack a
				// new one.
				if (_progressDialog == null || !_progressDialog.IsShowing) {
					_progressDialog = ProgressDialog.Show (PlatformUtility.context, title, message);
				}
			}
		}

		/// <summary>
		/// Exceptions from the update are only logged; the task still returns true and the callback
		/// still runs.
		/// </summary>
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
			// Unsubscribing here stops later update events from touching a task that has finished.
			EventsHandler.OnDataUpdateStarted -= ShowDialog;
			if (_progressDialog != null && _progressDialog.IsShowing) {
				_progressDialog.Dismiss ();
				showDialog = false;
			}
			postExecuteHandler.Invoke ();
		
		}
	}

}
