/*
 * Shows the client's card: the number in the OCR font, the name, and the balance in points. The
 * singleton view fills its fields from ClientService when it is created. It then listens to
 * ClientService.AfterClientFieldUpdate and rewrites only the field that changed, on the UI thread.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	public class CardView : RelativeLayout
	{
		private static CardView instance;
		private TextView clientNumber;
		private TextView clientName;
		private TextView clientBalance;

		public CardView (Context context) : base (context)
		{
			Initialize ();
		}

		public CardView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}

		public CardView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}

		/// <summary>
		/// Created lazily on PlatformUtility.context, which must be set before the first read.
		/// </summary>
		public static CardView Instance {
			get {
				if (instance == null) {
					instance = new CardView (PlatformUtility.context);
				}
				return instance;
			}
		}

		private void Initialize ()
		{
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.CardView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);

			clientNumber = view.FindViewById<TextView> (Resource.Id.clientNumber);
			ScreenSizeUtility.UpdateRelativePosition (clientNumber);

			clientName = view.FindViewById<TextView> (Resource.Id.clientName);
			ScreenSizeUtility.UpdateRelativePosition (clientName);

			clientBalance = view.FindViewById<TextView> (Resource.Id.clientBalance);
			ScreenSizeUtility.UpdateRelativePosition (clientBalance);

			clientNumber.Typeface = MainActivity.OCRFont;
			clientNumber.Text = ClientService.ClientNumber;
			clientName.Text = ClientService.ClientName;
			// The " баллов" (points) suffix is added here and again in SetClientField, so the
			// balance keeps the same form after updates.
			clientBalance.Text = ClientService.ClientBalance + " баллов";

			ClientService.AfterClientFieldUpdate += SetClientField;

			AddView (view);
		}

		/// <summary>
		/// The update event may be raised off the UI thread, so the text is set through
		/// RunOnUiThread on PlatformUtility.context, which must be an Activity. A field other than
		/// NUMBER, NAME or BALANCE changes nothing.
		/// </summary>
		private void SetClientField (ClientFields field, string value)
		{
			((Activity)PlatformUtility.context).RunOnUiThread (() => {
				if (field == ClientFields.NUMBER) {
					clientNumber.Text = value;
				} else if (field == ClientFields.NAME) {
					clientName.Text = value;
				} else if (field == ClientFields.BALANCE) {
					clientBalance.Text = value + " баллов";
				}
			});
		}
	}
}
