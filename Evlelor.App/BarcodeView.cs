/*
 * Shows a QR code for the cashier's scanner, with an info text and a back button. The constructor
 * does not build anything. The caller sets CurrentOperationType, ObjectId and Info and then calls
 * Initialize, which reads them once. The code encodes the client's number, the operation and the
 * object, joined by semicolons.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Evlelor.Core;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

namespace Evlelor.App
{
	public class BarcodeView : RelativeLayout
	{
		public enum OperationType
		{
			PRESENT,
			SALE,
			ACTION
		}

		public OperationType CurrentOperationType { get; set; }

		public string ObjectId { get; set; }

		public string Info { get; set; }

		public BarcodeView (Context context) : base (context)
		{
		}

		/// <summary>
		/// The text for the cashier's scanner: the client's card number, the operation and its object.
		/// </summary>
		private string BarcodeText {
			// The enum prints by name. Example: client number 123, SALE and object 7 give
			// "123;SALE;7".
			get { return ClientService.ClientNumber + ";" + CurrentOperationType + ";" + ObjectId; }
		}

		/// <summary>
		/// Must run after the properties are set, because Info and BarcodeText are read here once
		/// and the view is not refreshed when they change later.
		/// </summary>
		public void Initialize ()
		{
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.BarcodeView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);

			TextView info = view.FindViewById<TextView> (Resource.Id.info);
			ScreenSizeUtility.UpdateRelativePosition (info);
			info.Text = Info;

			ImageView barcode = view.FindViewById<ImageView> (Resource.Id.barcode);
			ScreenSizeUtility.UpdateRelativePosition (barcode);
			// The size of 400 is in design pixels and is scaled by the screen width, so the code
			// fills the same share of the width on any screen.
			var writer = new BarcodeWriter {
				Format = BarcodeFormat.QR_CODE,
				Options = new EncodingOptions { Width = ScreenSizeUtility.Get (400), Height = ScreenSizeUtility.Get (400) }
			};
			barcode.SetImageBitmap (writer.Write (BarcodeText));

			Button backButton = view.FindViewById<Button> (Resource.Id.backButton);
			ScreenSizeUtility.UpdateRelativePosition (backButton);
			backButton.Click += (sender, e) => {
				((MainActivity)Context).BackToPreviousView ();
			};

			AddView (view);
		}
	}
}
