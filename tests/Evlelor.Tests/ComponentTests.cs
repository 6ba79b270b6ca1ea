/*
 * Exercises app components that no screen uses yet by calling them directly in the test process,
 * with ServerFixture serving images, PDF files and sync data and counting requests per resource.
 * xUnit builds a new instance for each test, so the constructor reinstalls the platform under the
 * class name and points the core at the server before every test. Work pushed to the UI thread
 * goes through AndroidHost.Invoke, and the test then waits on a reset event or on
 * AndroidHost.WaitIdle before it asserts. The "core" collection keeps these tests from running in
 * parallel with other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Evlelor.App;
using Evlelor.App.Experemental;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;
using Mono.Data.Sqlite;
using Xunit;

namespace Evlelor.Tests
{
	// The app's components that no screen uses yet, through their public members on the Android stand-in:
	// [A22] ImageUtility, [A23] the upload-database mode, [A26] PDFView, [A27] DownloadService, [A28] LoadingTask,
	// [A29] the scrolling grid, [A30] VerticalTextView, [A31] CustomDialog.
	[Collection ("core")]
	public class ComponentTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// Shared fixture whose Url and per-resource request counters let a test tell a read from
		/// the stored file from a new download.
		/// </summary>
		readonly ServerFixture server;

		public ComponentTests (ServerFixture server)
		{
			this.server = server;
			Platform.Install (GetType ().Name);
			// Done after Install. The upload test calls it again once it has changed the
			// configuration mode.
			server.UseForCore ();
		}


		[Fact]
		public void PicturesAreKeptInTheirFileAndDecodedWithASampleSize ()
		{
			string url = server.Url + "/images/component.png";
			Bitmap bitmap = ImageUtility.getImageBitmap (url);
			Assert.Equal (200, bitmap.Width);
			// The first fetch must leave a copy under the personal folder's img subfolder, named
			// after the last segment of the URL.
			string file = System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "img", "component.png");
			Assert.True (File.Exists (file));
			// The count is taken after the first fetch and must not change after the second, which
			// shows that the second bitmap came from the stored file.
			int requests = server.Requests ("image component.png");
			Assert.Equal (200, ImageUtility.getImageBitmap (url).Height);
			Assert.Equal (requests, server.Requests ("image component.png"));
			// A blank URL returns null rather than throwing.
			Assert.Null (ImageUtility.getImageBitmap (" "));

			// The stored picture is 200 wide. A 50x50 request gives 50, a single limit of 90 gives
			// 100, and a 300x300 request larger than the picture keeps the full 200.
			Assert.Equal (50, ImageUtility.DecodeSmallFile (file, 50, 50).Width);
			Assert.Equal (100, ImageUtility.DecodeSmallFile (file, 90).Width);
			Assert.Equal (200, ImageUtility.DecodeSmallFile (file, 300, 300).Width);
			Assert.Equal (50, ImageUtility.DecodeImageFile (file, 60, 40).Width);
			// A 300x200 source with a 100x100 target is expected to give a sample size of 3, and
			// an 80x60 source already inside the target gives 1.
			Assert.Equal (3, ImageUtility.CalculateInSampleSize (new BitmapFactory.Options { OutWidth = 300, OutHeight = 200 }, 100, 100));
			Assert.Equal (1, ImageUtility.CalculateInSampleSize (new BitmapFactory.Options { OutWidth = 80, OutHeight = 60 }, 100, 100));
			Assert.Equal (1136, ImageUtility.FormatARGB8888 (Resource.Drawable.splash).Bitmap.Height);
		}

		[Fact]
		public void UploadModeSendsTheDatabaseAfterASync ()
		{
			// The mode is static, so the finally block restores production mode and clears
			// UPLOAD_DB_MODE even if the sync throws, which leaves later tests in the collection
			// unaffected.
			Configuration.CONFIGURATION_MODE = ConfigurationMode.UPLOAD_CONTENT_MODE;
			try {
				// Repeated after the mode change, so that ContentUtility.Init and the sync run
				// under upload mode.
				server.UseForCore ();
				ContentUtility.Init ();
				DataUpdateUtil.UpdateData ();
			} finally {
				Configuration.CONFIGURATION_MODE = ConfigurationMode.PRODUCTION;
				Configuration.UPLOAD_DB_MODE = false;
			}
			// After the sync, the server must hold the uploaded database file. Opening it and
			// counting its news rows shows that it was sent with the synced data already in it.
			Assert.True (File.Exists (server.Server.UploadedDatabase));
			using (var connection = new SqliteConnection ("Data Source=" + server.Server.UploadedDatabase)) {
				connection.Open ();
				using (SqliteCommand command = connection.CreateCommand ()) {
					command.CommandText = "SELECT count(*) FROM news";
					// SQLite returns count(*) as a long, hence 2L.
					Assert.Equal (2L, command.ExecuteScalar ());
				}
			}
		}

		[Fact]
		public void PdfViewShowsTheMenuDocumentInTheViewer ()
		{
			// Registration and a sync come first because the document that PDFView shows comes
			// from the stored data.
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			DataUpdateUtil.UpdateData ();
			PDFView view = PDFView.Instance;
			Assert.Equal (server.Url + "/images/menu.pdf", view.GetDocument ());
			var web = view.FindViewById<WebView> (Resource.Id.pdfWebView);
			// The WebView is not given the PDF itself. Its URL wraps the document URL as the url
			// parameter of an embedded viewer page.
			Assert.Equal ("http://docs.google.com/gview?embedded=true&url=" + server.Url + "/images/menu.pdf", web.Url);
			Assert.True (web.Settings.JavaScriptEnabled);
		}

		[Fact]
		public void PdfDocumentIsDownloadedOnceThenServedFromItsFile ()
		{
			// The first call uses an escaped space and the second a literal one. Both must return
			// the same path with a single request, so both spellings map to one stored file.
			string path = DownloadService.DownloadPDFDocument (server.Url + "/images/menu%20one.pdf");
			// The file begins with the PDF header, so the response body was written as received.
			Assert.StartsWith ("%PDF", File.ReadAllText (path));
			Assert.Equal (path, DownloadService.DownloadPDFDocument (server.Url + "/images/menu one.pdf"));
			Assert.Equal (1, server.Requests ("image menu%20one.pdf"));
			// Null and a URL the server lacks both give an empty string instead of an exception.
			Assert.Equal (string.Empty, DownloadService.DownloadPDFDocument (null));
			Assert.Equal (string.Empty, DownloadService.DownloadPDFDocument (server.Url + "/missing/menu.pdf"));
		}

		[Fact]
		public void LoadingTaskShowsItsProgressWhileItWorksThenCallsItsHandler ()
		{
			// workedOnUiThread starts as true, so its later assertion passes only if the work
			// delegate actually ran and saw a thread other than the UI thread.
			bool workedWithProgress = false, workedOnUiThread = true, handledOnUiThread = false;
			var done = new ManualResetEventSlim ();
			// Built and started on the UI thread. The first delegate is the work and the second is
			// the completion handler.
			AndroidHost.Invoke (() => new LoadingTask (Application.Context, "Меню", "Загружаем меню", () => {
				workedOnUiThread = AndroidHost.IsUiThread;
				// While the work runs, a dialog with the task's title and message must already be
				// showing.
				workedWithProgress = AndroidHost.Dialogs.Any (d => d.Title == "Меню" && d.Message == "Загружаем меню");
			}, () => {
				handledOnUiThread = AndroidHost.IsUiThread;
				done.Set ();
			}).Execute ());
			// Waits up to ten seconds for the handler. WaitIdle then lets the UI thread finish
			// closing the dialog before the dialog list is checked.
			Assert.True (done.Wait (10000));
			AndroidHost.WaitIdle ();
			Assert.True (workedWithProgress);
			Assert.False (workedOnUiThread);
			Assert.True (handledOnUiThread);
			Assert.DoesNotContain (AndroidHost.Dialogs, d => d.Title == "Меню");
		}

		[Fact]
		public void GridLaysItsCellsInColumnsOfRowsAndReportsTheTappedIndex ()
		{
			var grid = new CustomHorisontalScrollGridView (Application.Context);
			int tapped = -1;
			// Initialize takes the cell layout, a tap callback that receives the item index, a
			// binder that fills a cell from its item, and the number 50.
			grid.Initialize (Resource.Layout.ActionCellView, (view, index) => tapped = index,
				(view, item) => view.FindViewById<TextView> (Resource.Id.actionName).Text = (string)item, 50);
			// The grid gets its 640x400 bounds before the items are set. With this size, ten items
			// are expected to fill three columns of 4, 4 and 2 cells.
			grid.Layout (0, 0, 640, 400);
			grid.SetObjectList (Enumerable.Range (0, 10).Select (i => (object)("Ячейка " + i)).ToList ());

			var columns = (LinearLayout)grid.GetChildAt (0);
			Assert.Equal (3, columns.ChildCount);
			Assert.Equal (new[] { 4, 4, 2 }, Enumerable.Range (0, 3).Select (i => ((ViewGroup)columns.GetChildAt (i)).ChildCount));
			// Column 1, row 1 holds the sixth item (4 cells in column 0 plus 1), so its text ends
			// in 5 and tapping it reports index 5.
			View cell = ((ViewGroup)columns.GetChildAt (1)).GetChildAt (1);
			Assert.Equal ("Ячейка 5", cell.FindViewById<TextView> (Resource.Id.actionName).Text);
			cell.PerformClick ();
			Assert.Equal (5, tapped);

			// A null list removes every child instead of failing.
			grid.SetObjectList (null);
			Assert.Equal (0, grid.ChildCount);
		}

		[Fact]
		public void VerticalTextSwapsItsMeasureAndDrawsTurnedAQuarter ()
		{
			var plain = new TextView (Application.Context) { Text = "Баллы" };
			var vertical = new VerticalTextView (Application.Context) { Text = "Баллы" };
			// A spec of 0 is unspecified, so each view takes its natural size. Because the plain
			// view's sides differ, the swapped sides of the vertical view are a real check.
			plain.Measure (0, 0);
			vertical.Measure (0, 0);
			Assert.NotEqual (plain.MeasuredWidth, plain.MeasuredHeight);
			Assert.Equal (plain.MeasuredHeight, vertical.MeasuredWidth);
			Assert.Equal (plain.MeasuredWidth, vertical.MeasuredHeight);

			var canvas = new Canvas ();
			// Drawing records the text once, turned by -90 degrees.
			vertical.Draw (canvas);
			Assert.Equal ("Баллы", canvas.Texts.Single ().Text);
			Assert.Equal (-90, canvas.Texts.Single ().Rotation);
		}

		[Fact]
		public void DialogButtonsRunTheirActionsAndFreeTheModalLockAsACancelDoes ()
		{
			string pressed = null;
			// ShowDialog takes a context, title, message, a flag, an OK action, a cancel action
			// and the two button labels.
			AndroidHost.Invoke (() => CustomDialog.ShowDialog (Application.Context, "Выход", "Выйти?", true, () => pressed = "ok", () => pressed = "cancel", "Да", "Нет"));
			Dialog dialog = AndroidHost.Dialogs.Last ();
			Assert.Equal (new[] { "Да", "Нет" }, dialog.Buttons.Select (b => b.Key));
			// Pressing the second label runs the cancel action and closes the dialog.
			AndroidHost.Invoke (() => dialog.PressButton ("Нет"));
			Assert.Equal ("cancel", pressed);
			Assert.False (dialog.IsShowing);

			AndroidHost.Invoke (() => CustomDialog.ShowAlrert (Application.Context, "Готово", "Сохранено", () => pressed = "alert"));
			dialog = AndroidHost.Dialogs.Last ();
			// Without labels, ShowAlrert shows a single OK button.
			Assert.Equal (new[] { "OK" }, dialog.Buttons.Select (b => b.Key));
			AndroidHost.Invoke (() => dialog.PressButton ("OK"));
			Assert.Equal ("alert", pressed);
			// The lock is checked from the test thread and from the UI thread because
			// IsWriteLockHeld reports only on the calling thread.
			Assert.False (Synchronizer.ModalDialogsLock.IsWriteLockHeld);
			AndroidHost.Invoke (() => Assert.False (Synchronizer.ModalDialogsLock.IsWriteLockHeld));

			// With null actions, and with Cancel instead of a button press, both dialog kinds must
			// still release the lock.
			AndroidHost.Invoke (() => CustomDialog.ShowDialog (Application.Context, "Выход", "Выйти?", true, null, null));
			AndroidHost.Invoke (() => AndroidHost.Dialogs.Last ().Cancel ());
			AndroidHost.Invoke (() => CustomDialog.ShowAlrert (Application.Context, "Готово", "Сохранено"));
			AndroidHost.Invoke (() => AndroidHost.Dialogs.Last ().Cancel ());
			AndroidHost.Invoke (() => Assert.False (Synchronizer.ModalDialogsLock.IsWriteLockHeld));
		}
	}
}
