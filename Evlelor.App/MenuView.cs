/*
 * Slide-out side menu that routes navigation and shows the client's name and balance. Constructing
 * it inflates the MenuView layout and wires each button to a screen or action. It rescales child
 * views, fills the name and balance, and subscribes to client field updates. GoTo swaps the main
 * activity's work view and then closes the menu. It relies on the static Instance, so a MenuView
 * must be constructed before GoTo is called. The menu opens and closes with a 400 ms horizontal
 * slide. After the slide, the position is held by the left margin: 0 when open, minus the scaled
 * hidden width when closed.
 */
using System;
using System.Runtime;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Locations;
using Android.Views.Animations;

namespace Evlelor.App
{
	public class MenuView : RelativeLayout
	{
		/// <summary>
		/// Points to the most recently constructed MenuView. GoTo uses it to close the menu.
		/// </summary>
		private static MenuView instance = null;
		/// <summary>
		/// isOpened changes as soon as an animation starts. isOpening stays true until the
		/// animation ends, so ShowHideMenu ignores clicks during a slide.
		/// </summary>
		public bool isOpened = false;
		public bool isOpening = false;
		private TextView clientName;
		private TextView clientBalance;
		private Button buttonShowHide;
		/// <summary>
		/// This is in unscaled units. ScreenSizeUtility.Get converts it to the width the menu
		/// slides by, and the negative of that is the closed left margin.
		/// </summary>
		private int menuHiddenWidth = 440;

		public MenuView (Context context) : base (context) {
			Initialize ();
		}

		public MenuView (Context context, IAttributeSet attrs) : base (context, attrs) {
			Initialize ();
		}
		public MenuView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
			Initialize ();
		}

		public static MenuView Instance {
			get {
				return instance;
			}
		}

		private void Initialize () {
			instance = this;

			LayoutInflater inflater = (LayoutInflater)base.Context.GetSystemService (Context.LayoutInflaterService);
			// The layout is inflated without a parent, so it is sized with explicit match-parent
			// params and attached at the end by AddView.
			View view = inflater.Inflate (Resource.Layout.MenuView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

			buttonShowHide = view.FindViewById<Button> (Resource.Id.btn_showhide_menu);
			buttonShowHide.Click += delegate {
				ShowHideMenu ();
			};

			Button btnGetClientDiscount = view.FindViewById<Button> (Resource.Id.menu_button_client_discount);
			btnGetClientDiscount.Click += (object sender, EventArgs e) => {
				BarcodeView barcodeController = new BarcodeView(base.Context) {
					CurrentOperationType = BarcodeView.OperationType.PRESENT,
					ObjectId = "1",
					Info = "Предъявите " + Localization.str_официанту + " для получения скидки"
				};
				barcodeController.Initialize();

				Console.WriteLine("ClientService.ShouldShowRegistrationForm = " + Core.ClientService.ShouldShowRegistrationForm);
				// Registration is shown first only when it is not skipped, is pending, and is
				// enabled for the present flow. Once registration finishes, the view stack goes
				// back one step before the barcode is shown, so registration is not left
				// underneath it.
				if(!Core.ClientService.SkipRegistrationForm && Core.ClientService.ShouldShowRegistrationForm && Core.ClientService.ShowRegistrationOnPresent) {
					RegistrationView registrationController = new RegistrationView(base.Context);
					registrationController.AfterFinishRegistration += delegate(object regSender, EventArgs regArgs) {
						((MainActivity)Core.PlatformUtilities.PlatformUtility.context).BackToPreviousView();
						MenuView.GoTo(barcodeController);
					};
					MenuView.GoTo(registrationController);
				} else {
					// A client with AllowSMS equal to 0 is sent to the privacy-policy step of
					// registration before the barcode. If setting this up throws, the exception is
					// logged and the barcode is not shown.
					if(Core.ClientService.AllowSMS == 0) {
						try {
							Core.ClientService.ClientRegStatus = Core.ClientRegStatus.PRIVACY_POLICY;

							RegistrationView registrationController = new RegistrationView(Core.PlatformUtilities.PlatformUtility.context);
							Core.ClientService.CleintRegistrationStep = (int)Core.Block.PrivacyPolicy;
							registrationController.AfterFinishRegistration += delegate(object regSender, EventArgs regArgs) {
								((MainActivity)Core.PlatformUtilities.PlatformUtility.context).BackToPreviousView();
								MenuView.GoTo(barcodeController);
							};
							MenuView.GoTo(registrationController);
						} catch(Exception ex) {
							Console.WriteLine(ex.ToString());
						}
					} else {
						MenuView.GoTo(barcodeController);
					}
				}
			};
			
			Button btnAddClientDiscountEvent = view.FindViewById<Button> (Resource.Id.menu_button_client_discount_event);
			btnAddClientDiscountEvent.Click += (object sender, EventArgs e) => {
				// The sale barcode skips the registration checks and has no ObjectId set, unlike
				// the present barcode above.
				BarcodeView barcodeController = new BarcodeView(base.Context) {
					CurrentOperationType = BarcodeView.OperationType.SALE,
					Info = "Предъявите " + Localization.str_официанту + " для получения баллов"
				};
				barcodeController.Initialize();

				Console.WriteLine("ClientService.ShouldShowRegistrationForm = " + Core.ClientService.ShouldShowRegistrationForm);
				MenuView.GoTo(barcodeController);
			};

			Button btActionList = view.FindViewById<Button>(Resource.Id.menu_button_actions);
			btActionList.Click += delegate(object sender, EventArgs e) {
				GoTo(ActionListView.Instance);
			};
			
			Button btNewsList = view.FindViewById<Button>(Resource.Id.menu_button_news);
			btNewsList.Click += delegate(object sender, EventArgs e) {
				GoTo(NewsListView.Instance);
			};
			
			Button btPresentList = view.FindViewById<Button>(Resource.Id.menu_button_presents);
			btPresentList.Click += delegate(object sender, EventArgs e) {
				GoTo(PresentListView.Instance);
			};
			
			Button btShareList = view.FindViewById<Button>(Resource.Id.menu_button_share);
			btShareList.Click += delegate(object sender, EventArgs e) {
				GoTo(ShareView.Instance);
			};
			
			Button btInfoList = view.FindViewById<Button>(Resource.Id.menu_button_info);
			btInfoList.Click += delegate(object sender, EventArgs e) {
				GoTo(InfoView.Instance);
			};

			TextView clientStatusTextView = view.FindViewById<TextView>(Resource.Id.RightPannelTextView1);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(clientStatusTextView, ScreenSizeUtility.Orientation.HEIGHT);
			clientStatusTextView.Click += delegate(object sender, EventArgs e) {
				GoTo(CardView.Instance);
			};
			
			Button btCall = view.FindViewById<Button>(Resource.Id.menu_button_row1);
			btCall.Click += delegate(object sender, EventArgs e) {
				String uri = Core.Constants.GetStringConstant("booking_phone_number");

				// A null or blank phone constant leaves the click with no effect. Otherwise a tel:
				// URI is built, and ActionCall dials it directly instead of opening the dialer.
				if((uri != null) && (uri.Trim() != String.Empty)) {
					Intent intent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + uri));
					base.Context.StartActivity (intent);
				}
			};

			Button btShopList = view.FindViewById<Button>(Resource.Id.menu_button_row2);
			btShopList.Click += delegate(object sender, EventArgs e) {
				GoTo(ShopListView.Instance);
			};

			Button btMenu = view.FindViewById<Button>(Resource.Id.menu_button_row3);
			btMenu.Click += delegate(object sender, EventArgs e) {
				GoTo(PDFView.Instance);
			};

			Button showHideView = view.FindViewById<Button>(Resource.Id.menu_button_hide);
			showHideView.Click += delegate(object sender, EventArgs e) {
			};

			clientBalance = view.FindViewById<TextView> (Resource.Id.MenuTextViewRow21);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(clientBalance, ScreenSizeUtility.Orientation.HEIGHT);

			clientName = view.FindViewById<TextView> (Resource.Id.MenuTextViewRow11);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(clientName, ScreenSizeUtility.Orientation.HEIGHT);

			LinearLayout topLayout = view.FindViewById<LinearLayout> (Resource.Id.menu_top_layout);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(topLayout, ScreenSizeUtility.Orientation.HEIGHT);
			topLayout.Touch += delegate(object sender, View.TouchEventArgs e) {
				Console.WriteLine("topLayout.Touch");
			};
			
			LinearLayout mainLayout = view.FindViewById<LinearLayout> (Resource.Id.menu_main_layout);
			mainLayout.Touch += delegate(object sender, View.TouchEventArgs e) {
				Console.WriteLine("mainLayout.Touch");
			};


			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_client_discount), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_client_discount_event), ScreenSizeUtility.Orientation.HEIGHT);

			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_actions), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_presents), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_news), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_share), ScreenSizeUtility.Orientation.HEIGHT);

			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_row1), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_row2), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_row3), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePositionForLinearLayout(view.FindViewById<Button> (Resource.Id.menu_button_hide), ScreenSizeUtility.Orientation.HEIGHT);
			ScreenSizeUtility.UpdateRelativePosition(view.FindViewById<Button> (Resource.Id.menu_button_info));

			// The current values are shown once here, and later changes arrive through
			// AfterClientFieldUpdate.
			SetClientName(Core.ClientService.ClientName);
			SetClientBalance(Core.ClientService.ClientBalance.ToString());
			Core.ClientService.AfterClientFieldUpdate += SetClientFeild;
			if(Configuration.APP_NAME_IPHONE.Contains("modis")) {
				clientStatusTextView.Text = "Привет,";
			}

			AddView (view);
		}

		/// <summary>
		/// Only the name and balance fields are handled, and any other field is ignored. Each
		/// update is posted with RunOnUiThread on the platform context, so the TextViews are
		/// changed on the UI thread.
		/// </summary>
		public void SetClientFeild(Core.ClientFields field, String value) {
			if(field == Core.ClientFields.NAME) {
				((Activity)(Core.PlatformUtilities.PlatformUtility.context)).RunOnUiThread(() => {
					SetClientName(value);
				} );
			}
			else if(field == Core.ClientFields.BALANCE) {
				((Activity)(Core.PlatformUtilities.PlatformUtility.context)).RunOnUiThread(() => {
					SetClientBalance(value);
				} );
			}
		}
		public void SetClientName(String name) {
			clientName.Text = name;
		}
		public void SetClientBalance(String balance) {
			// A balance of "120" is shown as "Баланс: 120 баллов".
			clientBalance.Text = "Баланс: " + balance + " баллов";
		}

		/// <summary>
		/// The new view is set first, then the menu slides closed. If the menu is already closed,
		/// HideMenu does nothing.
		/// </summary>
		public static void GoTo(View view) {
			((MainActivity)Core.PlatformUtilities.PlatformUtility.context).SetAsWorkView(view);
			Instance.HideMenu();
		}

		/* Layout */

		public void ShowHideMenu () {
			// isOpening is set here and cleared only in the animation-end handlers, so a second
			// click during a slide is dropped.
			if(isOpening)
				return;

			isOpening = true;

			if(isOpened) {
				HideMenu();
			} else {
				ShowMenu();
			}
		}

		private void ShowMenu() {
			if(isOpened == false) {
				buttonShowHide.Enabled = false;
				TranslateAnimation showAnimation;
				// This slides from the current spot right by the scaled width. If that width is W,
				// the closed menu at margin -W ends visually at 0. The end handler then clears the
				// animation and sets the margin to 0, so the view stays there.
				showAnimation = new TranslateAnimation(0, ScreenSizeUtility.Get(menuHiddenWidth, ScreenSizeUtility.Orientation.WIDTH), 0, 0);

				showAnimation.Interpolator = new AccelerateInterpolator(0.8f);
				showAnimation.Duration = 400;

				showAnimation.AnimationStart += delegate(object sender, Animation.AnimationStartEventArgs e) {
					buttonShowHide.Enabled = false;
				};

				showAnimation.AnimationEnd += delegate(object sender, Animation.AnimationEndEventArgs e) {
					this.ClearAnimation();
					RelativeLayout.LayoutParams layout = (RelativeLayout.LayoutParams)this.LayoutParameters;
					layout.LeftMargin = 0;
					this.LayoutParameters = layout;
					buttonShowHide.Enabled = true;
					isOpening = false;
				};

				this.StartAnimation(showAnimation);
				isOpened = true;
			}
		}
		
		private void HideMenu() {
			if(isOpened == true) {
				buttonShowHide.Enabled = false;
				TranslateAnimation hideAnimation;
				// This is the mirror of ShowMenu: slide left by W, then set the margin to -W.
				hideAnimation = new TranslateAnimation(0, -ScreenSizeUtility.Get(menuHiddenWidth, ScreenSizeUtility.Orientation.WIDTH), 0, 0);

				hideAnimation.Interpolator = new AccelerateInterpolator(0.8f);
				hideAnimation.Duration = 400;
				// This linear interpolator replaces the accelerate one set two lines above, so the
				// hide slide moves at a constant speed.
				hideAnimation.Interpolator = new LinearInterpolator();
				hideAnimation.AnimationStart += delegate(object sender, Animation.AnimationStartEventArgs e) {
					buttonShowHide.Enabled = false;
				};

				hideAnimation.AnimationEnd += delegate(object sender, Animation.AnimationEndEventArgs e) {
					this.ClearAnimation();
					RelativeLayout.LayoutParams layout = (RelativeLayout.LayoutParams)this.LayoutParameters;
					layout.LeftMargin = -ScreenSizeUtility.Get(menuHiddenWidth, ScreenSizeUtility.Orientation.WIDTH);
					this.LayoutParameters = layout;
					buttonShowHide.Enabled = true;
					isOpening = false;
				};
				
				this.StartAnimation(hideAnimation);
				isOpened = false;
			}
		}
	}
}
