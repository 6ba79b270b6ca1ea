/*
 * Runs a multi-step registration form on Android. One inflated layout holds every step block side
 * by side, and a step is shown by shifting this view's left margin to minus the current block
 * index times a screen-scaled 640 width. The shift is either animated through ObjectAnimator on
 * the exported RegistrationFormPosition property or set directly. A RegistrationSequence built
 * over this view holds CurrentBlock; every "next" button goes through HandleClick, which debounces
 * and calls its Sequence method. The Show methods load label texts by key and then move the form,
 * other buttons raise events, and the entered values are read back through the properties.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Interop;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

using Android.Content.PM;
using Xamarin.Auth;
using ZXing.Mobile;
using Android.Animation;
using System;

namespace Evlelor.App
{
	/// <summary>
	/// Implements IRegistrationView so the RegistrationSequence can drive it; all widget fields are
	/// filled by Initialize and stay null otherwise.
	/// </summary>
	public class RegistrationView : RelativeLayout, IRegistrationView
	{
		View root;
		TextView nameText;
		EditText telText;
		EditText smsText;
		EditText emailText;
		DatePicker dateTime;
		/// <summary>
		/// Toggled only by tapping the check image; it starts false, so PrivacyPolicy reports false
		/// until the user taps it an odd number of times.
		/// </summary>
		bool ppIsSelected;
		EditText couponText;

		/// <summary>
		/// Last view that triggered HandleClick. MoveWithAnimation disables it while the form
		/// slides if it is a Button, then re-enables it and clears this field when the animation
		/// ends.
		/// </summary>
		View senderButton;

		Button recoveryCardButton;
		TextView recoveryCardButtonName;
		TextView recoveryCardButtonPhone;
		TextView recoveryCardButtonSMS;

		TextView nameBlockFirstLabel;
		TextView registrationLabel;
		TextView registrationDisclaimer;
		Button startRegistrationButton;
		TextView telBlockFirstLabel;
		TextView smsFirstLabel;
		TextView emailBlockFirstLabel;
		TextView dateBlockFirstLabel;
		TextView ppRegLabel;
		TextView checkPPText;
		TextView ppShowButton;
		TextView couponBlockFirstLabel;
		/// <summary>
		/// Elapsed-realtime milliseconds of the last accepted click. Every button shares it through
		/// CheckTimer, so one debounce window covers the whole form, not each button separately.
		/// </summary>
		long lastClickTime = 0;
		public string Name { get { return nameText.Text; } }
		public string Phone { get { return telText.Text; } }
		public string ConfirmSMS { get { return smsText.Text; } }
		public string Email { get { return emailText.Text; } }
		/// <summary>
		/// Formatted by DateTime.ToString(), so the text follows the current culture's date format.
		/// </summary>
		public string Birthday { get { return dateTime.DateTime.ToString (); } }
		public bool PrivacyPolicy { get { return ppIsSelected; } }
		public string Coupon { get { return couponText.Text; } }

		RegistrationSequence registrationSequence;
		Android.App.ProgressDialog loadingView;

		/// <summary>
		/// Last text seen in the phone field; AfterTextChanged compares lengths against it to tell
		/// typing from deleting.
		/// </summary>
		string phoneNumber = string.Empty;

		public event EventHandler<EventArgs> BackFromSMSButtonEvent;
		public event EventHandler<EventArgs> NameRegistrationStepEnterEvent;
		public event EventHandler<EventArgs> EmailRegistrationStepEvent;
		public event EventHandler<EventArgs> StartViewStartRegButtonEvent;
		public event EventHandler<EventArgs> StartViewRecoveryCardButtonEvent;
		public event EventHandler<EventArgs> PPButtonEvent;
		public event EventHandler<EventArgs> AfterFinishRegistration;
		public event EventHandler<EventArgs> CloseButtonEvent;
		public event EventHandler<EventArgs> RecoveryCardButtonEvent;

		public RegistrationView (Context context) : base (context)
		{
			Initialize ();
		}

		public RegistrationView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}

		public RegistrationView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}

		/// <summary>
		/// This constructor does not call Initialize, so every widget field and
		/// registrationSequence stay null on a view created from an existing Java handle.
		/// </summary>
		public RegistrationView (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		void Initialize ()
		{
			// The layout is inflated with no parent, so layout_* attributes on its root are not
			// applied from XML; AddView later attaches it with default parameters.
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			var view = inflater.Inflate (Resource.Layout.RegistrationView, null);
			root = view;



			// Created before the blocks are wired, because HandleClick and the Show methods called
			// during navigation need it; it receives this view to call back into.
			registrationSequence = new RegistrationSequence (this);
			InitDisclaimerBlock (view);
			InitNameBlock (view);
			InitPhoneBlock (view);
			InitSMSBlock (view);
			InitEmailBlock (view);
			InitBirthdayBlock (view);
			InitPPBlock (view);
			InitCouponBlock (view);
			AddView (view);
		}

		/// <summary>
		/// Every invalidation snaps the form back to the current block's offset; the null check in
		/// MoveToCurrentBlock covers calls arriving before Initialize has run or on a
		/// handle-constructed view.
		/// </summary>
		public override void Invalidate ()
		{
			base.Invalidate ();
			MoveToCurrentBlock ();
		}

		public void MoveToCurrentBlock ()
		{
			if (registrationSequence != null) {
				registrationSequence.MoveToCurrentBlock ();
			}
		}

		/// <summary>
		/// Accepts a click only if at least 1000 ms passed since the last accepted one, and only
		/// accepted clicks move the timestamp. For example, clicks at 5000, 5600 and 6100 ms give
		/// accepted, rejected (stamp stays 5000), accepted.
		/// </summary>
		bool CheckTimer ()
		{
			if ((SystemClock.ElapsedRealtime () - lastClickTime) < 1000) {
				return false;
			}
			lastClickTime = SystemClock.ElapsedRealtime ();
			return true;
		}

		/// <summary>
		/// Shared handler for every "next" button: after the debounce it remembers the sender so
		/// the animation can lock it, then advances the sequence.
		/// </summary>
		void HandleClick (object sender, EventArgs e)
		{
			if (!CheckTimer ()) {
				return;
			}
			if (sender is View) {
				senderButton = (View)sender;
			}
			registrationSequence.Sequence ();
		}

		void InitDisclaimerBlock (View view)
		{
			registrationLabel = view.FindViewById<TextView> (Resource.Id.registration_form_start_label);
			registrationDisclaimer = view.FindViewById<TextView> (Resource.Id.registration_form_start_disclaimer);
			startRegistrationButton = view.FindViewById<Button> (Resource.Id.registration_form_start_button);
			recoveryCardButton = view.FindViewById<Button> (Resource.Id.registration_form_restore_card_button);


			ScreenSizeUtility.UpdateRelativePosition (registrationLabel);
			ScreenSizeUtility.UpdateRelativePosition (registrationDisclaimer);
			ScreenSizeUtility.UpdateRelativePosition (startRegistrationButton);
			ScreenSizeUtility.UpdateRelativePosition (recoveryCardButton);

			// Start and recovery buttons do not advance the sequence themselves; they only raise
			// events for whoever listens.
			startRegistrationButton.Click += (sender, e) => {
				if (!CheckTimer ()) {
					return;
				}
				if (StartViewStartRegButtonEvent != null) {
					StartViewStartRegButtonEvent (this, EventArgs.Empty);
				}
			};

			recoveryCardButton.Click += (sender, e) => {
				if (!CheckTimer ()) {
					return;
				}
				if (StartViewRecoveryCardButtonEvent != null) {
					StartViewRecoveryCardButtonEvent (this, EventArgs.Empty);
				}
			};

		}

		void InitNameBlock (View view)
		{
			nameBlockFirstLabel = view.FindViewById<TextView> (Resource.Id.registration_form_name_first_label);
			nameText = view.FindViewById<EditText> (Resource.Id.registration_form_firstname_field);
			Button nameButton = view.FindViewById<Button> (Resource.Id.registration_form_name_next_button);
			recoveryCardButtonName = view.FindViewById<TextView> (Resource.Id.registration_form_restore_name);

			ScreenSizeUtility.UpdateRelativePosition (nameBlockFirstLabel);
			ScreenSizeUtility.UpdateRelativePosition (nameText);
			ScreenSizeUtility.UpdateRelativePosition (nameButton);
			ScreenSizeUtility.UpdateRelativePosition (recoveryCardButtonName);

			nameButton.Click += HandleClick;
			// All three recovery links (name, phone, SMS blocks) raise the same
			// RecoveryCardButtonEvent.
			recoveryCardButtonName.Click += (sender, e) => {
				if (!CheckTimer ()) {
					return;
				}
				if (RecoveryCardButtonEvent != null) {
					RecoveryCardButtonEvent (this, EventArgs.Empty);
				}
			};

		}

		void InitPhoneBlock (View view)
		{
			telBlockFirstLabel = view.FindViewById<TextView> (Resource.Id.registration_form_phone_first_label);
			telText = view.FindViewById<EditText> (Resource.Id.registration_form_phone_field);
			Button telButton = view.FindViewById<Button> (Resource.Id.registration_form_phone_next_button);
			recoveryCardButtonPhone = view.FindViewById<TextView> (Resource.Id.registration_form_restore_phone);

			ScreenSizeUtility.UpdateRelativePosition (telBlockFirstLabel);
			ScreenSizeUtility.UpdateRelativePosition (telText);
			ScreenSizeUtility.UpdateRelativePosition (telButton);
			ScreenSizeUtility.UpdateRelativePosition (recoveryCardButtonPhone);

			telButton.Click += HandleClick;
			recoveryCardButtonPhone.Click += (sender, e) => {
				if (!CheckTimer ()) {
					return;
				}
				if (RecoveryCardButtonEvent != null) {
					RecoveryCardButtonEvent (this, EventArgs.Empty);
				}
			};
			// Reformats only when the text grew compared with phoneNumber. Writing Text fires this
			// handler again, but then lengths match, so the else branch just stores the text and
			// the recursion stops. Deletions are kept as typed without reformatting, and the
			// cursor is forced to the end, so edits made mid-number jump to the end.
			telText.AfterTextChanged += (sender, e) => {
				if (telText.Text.Length > phoneNumber.Length) {
					phoneNumber = CoreUtility.FormatPhoneNumber(telText.Text);
					telText.Text = phoneNumber;
				} else {
					phoneNumber = telText.Text;
				}
				telText.SetSelection(telText.Text.Length);
			};
			// Phone keyboard for digits; ShowKeyboard sets it again each time this block gets
			// focus.
			telText.InputType = Android.Text.InputTypes.ClassPhone;
		}

		void InitSMSBlock (View view)
		{
			smsFirstLabel = view.FindViewById<TextView> (Resource.Id.registration_form_sms_first_label);
			smsText = view.FindViewById<EditText> (Resource.Id.registration_form_sms_field);
			Button backButton = view.FindViewById<Button> (Resource.Id.registration_form_sms_back_button);
			Button smsButton = view.FindViewById<Button> (Resource.Id.registration_form_sms_next_button);
			recoveryCardButtonSMS = view.FindViewById<TextView> (Resource.Id.registration_form_restore_sms);

			ScreenSizeUtility.UpdateRelativePosition (smsFirstLabel);
			ScreenSizeUtility.UpdateRelativePosition (smsText);
			ScreenSizeUtility.UpdateRelativePosition (backButton);
			ScreenSizeUtility.UpdateRelativePosition (smsButton);
			ScreenSizeUtility.UpdateRelativePosition (recoveryCardButtonSMS);

			backButton.Click += (sender, e) => {
				if (!CheckTimer ()) {
					return;
				}
				if (BackFromSMSButtonEvent != null) {
					BackFromSMSButtonEvent (this, EventArgs.Empty);
				}
			};
			smsButton.Click += HandleClick;
			recoveryCardButtonSMS.Click += (sender, e) => {
				if (!CheckTimer ()) {
					return;
				}
				if (RecoveryCardButtonEvent != null) {
					RecoveryCardButtonEvent (this, EventArgs.Empty);
				}
			};
			// The SMS code field also uses the phone keyboard class so only a numeric pad is
			// offered.
			smsText.InputType = Android.Text.InputTypes.ClassPhone;
		}

		void InitEmailBlock (View view)
		{
			emailBlockFirstLabel = view.FindViewById<TextView> (Resource.Id.registration_form_email_first_label);
			emailText = view.FindViewById<EditText> (Resource.Id.registration_form_email_field);
			Button emailButton = view.FindViewById<Button> (Resource.Id.registration_form_email_next_button);

			ScreenSizeUtility.UpdateRelativePosition (emailBlockFirstLabel);
			ScreenSizeUtility.UpdateRelativePosition (emailText);
			ScreenSizeUtility.UpdateRelativePosition (emailButton);

			emailButton.Click += HandleClick;
		}

		void InitBirthdayBlock (View view)
		{
			dateBlockFirstLabel = view.FindViewById<TextView> (Resource.Id.registration_form_date_first_label);

			LinearLayout datePickerBlock = view.FindViewById<LinearLayout> (Resource.Id.registration_form_birth_cover);

			dateTime = view.FindViewById<DatePicker> (Resource.Id.registration_birthday_field);
			Button dateButton = view.FindViewById<Button> (Resource.Id.registration_form_birthday_next_button);

			ScreenSizeUtility.UpdateRelativePosition (dateBlockFirstLabel);
			ScreenSizeUtility.UpdateRelativePosition (datePickerBlock);
			ScreenSizeUtility.UpdateRelativePosition (dateTime);
			ScreenSizeUtility.UpdateRelativePosition (dateButton);

			// Moves the picker 20 years back from the date it starts with, so the default birthday
			// is that far in the past.
			dateTime.DateTime = dateTime.DateTime.AddYears (-20);

			dateButton.Click += HandleClick;
		}

		void InitPPBlock (View view)
		{
			ppRegLabel = view.FindViewById<TextView> (Resource.Id.registration_form_pp_label);

			ImageView checkPPButton = view.FindViewById<ImageView> (Resource.Id.registration_form_pp_accept_checkbox);

			checkPPText = view.FindViewById<TextView> (Resource.Id.registration_form_pp_accept_checkbox_label);

			TextView ppButton = view.FindViewById<TextView> (Resource.Id.registration_form_pp_next_button);
			ppShowButton = view.FindViewById<TextView> (Resource.Id.registration_form_pp_btn);

			ScreenSizeUtility.UpdateRelativePosition (ppRegLabel);
			ScreenSizeUtility.UpdateRelativePosition (checkPPButton);
			ScreenSizeUtility.UpdateRelativePosition (checkPPText);
			ScreenSizeUtility.UpdateRelativePosition (ppButton);
			ScreenSizeUtility.UpdateRelativePosition (ppShowButton);

			// Not debounced: each tap flips ppIsSelected and swaps the checkbox image to match.
			checkPPButton.Click += (object sender, EventArgs e) => {
				if (ppIsSelected) {
					checkPPButton.SetImageResource (Resource.Drawable.RegistrationForm_PPCheckBoxUnchecked_graph);
					ppIsSelected = false;
				} else {
					checkPPButton.SetImageResource (Resource.Drawable.RegistrationForm_PPCheckBox_graph);
					ppIsSelected = true;
				}
			};

			// The next control here is a TextView, so HandleClick stores it but MoveWithAnimation
			// neither disables nor clears it, because it only acts on a Button.
			ppButton.Click += HandleClick;

			ppShowButton.Click += (object sender, EventArgs e) => {
				if (!CheckTimer ()) {
					return;
				}
				if (PPButtonEvent != null) {
					PPButtonEvent (this, EventArgs.Empty);
				}
			};
		}

		void InitCouponBlock (View view)
		{
			couponBlockFirstLabel = view.FindViewById<TextView> (Resource.Id.registration_form_coupon_label);
			couponText = view.FindViewById<EditText> (Resource.Id.registration_form_coupon_field);
			Button couponButton = view.FindViewById<Button> (Resource.Id.registration_form_coupon_next_button);

			ScreenSizeUtility.UpdateRelativePosition (couponBlockFirstLabel);
			ScreenSizeUtility.UpdateRelativePosition (couponText);
			ScreenSizeUtility.UpdateRelativePosition (couponButton);

			couponButton.Click += HandleClick;
		}

		/// <summary>
		/// Posts the action to the UI thread of the Activity held in PlatformUtility.context; the
		/// cast needs that context to be an Activity.
		/// </summary>
		public void ReturnInMainThread (System.Action action)
		{
			(PlatformUtility.context as Activity).RunOnUiThread (() => {
				if (action != null) {
					action ();
				}
			});
		}

		/// <summary>
		/// Moves to whatever block the sequence now reports, with animation; StartRecovery below
		/// does exactly the same.
		/// </summary>
		public void StartRegistration ()
		{
			MoveWithAnimation ();
		}

		public void StartRecovery ()
		{
			MoveWithAnimation ();
		}

		/// <summary>
		/// Each Show method reloads its labels by key from DatabaseLabelMapping every time it is
		/// shown, then slides or jumps to the current block; animation is false for immediate
		/// placement.
		/// </summary>
		public void ShowRegTypeBlock (bool animation = true)
		{
			registrationLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_title");
			registrationDisclaimer.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_disclaimer");
			startRegistrationButton.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_startreg");
			recoveryCardButton.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_startrecoverycard");
			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		public void ShowNameBlock (bool animation = true)
		{
			nameBlockFirstLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_stepname");
			recoveryCardButtonName.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard");
			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		/// <summary>
		/// The labels depend on ClientService.ClientRegStatus: IN_PROGRESS gives the registration
		/// texts, CARD_CONFIRMATION the recovery ones. Any other status leaves the heading empty
		/// and the recovery link text unchanged.
		/// </summary>
		public void ShowPhoneBlock (bool animation = true)
		{
			var text = string.Empty;
			if (ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
				text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_phone");
				recoveryCardButtonPhone.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard");
			} else if (ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
				text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_phone_recovery");
				recoveryCardButtonPhone.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard_new");
			}
			telBlockFirstLabel.Text = text;
			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		public void ShowSMSConfirmBlock (bool animation = true)
		{
			// With any status other than the two checked, neither label is updated and the
			// previous texts stay.
			if (ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
				smsFirstLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_phoneconfirm");
				recoveryCardButtonSMS.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard");
			} else if (ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
				smsFirstLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_phoneconfirm_recovery");
				recoveryCardButtonSMS.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard_new");
			}

			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		/// <summary>
		/// Runs the action synchronously on the calling thread; it adds no threading or animation.
		/// </summary>
		public void GoFromSMSBlock (System.Action action)
		{
			if (action != null) {
				action ();
			}
		}

		public void ShowEmailBlock (bool animation = true)
		{
			emailBlockFirstLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_email");
			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		public void ShowBirthdateBlock (bool animation = true)
		{
			dateBlockFirstLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_birthdate");
			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		public void ShowPrivacyPolicyBlock (bool animation = true)
		{
			// Only the PRIVACY_POLICY status switches the heading to its own key; every other
			// status gets the general one.
			if (ClientService.ClientRegStatus == ClientRegStatus.PRIVACY_POLICY) {
				ppRegLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_pp_pp");
			} else {
				ppRegLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_pp");
			}
			ppShowButton.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_pp_button");
			checkPPText.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_ppchecklabel");
			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		public void ShowCouponBlock (bool animation = true)
		{
			couponBlockFirstLabel.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_coupon");
			if (animation) {
				MoveWithAnimation ();
			} else {
				MoveWithoutAnimation ();
			}
		}

		/// <summary>
		/// Leaves the form by navigating the menu to the shared card screen instance.
		/// </summary>
		public void GotoCard ()
		{
			MenuView.GoTo (CardView.Instance);
		}

		/// <summary>
		/// Alert with an empty title and no callback.
		/// </summary>
		public void ShowSimpleAlert (string alertText)
		{
			CustomDialog.ShowAlrert (Context, string.Empty, alertText, null);
		}

		public void ShowAlertWithCallback (string title, string alertText, System.Action action)
		{
			// The wrapper lets callers pass a null action without the dialog failing when it
			// closes.
			CustomDialog.ShowAlrert (Context, title, alertText, () => {
				if (action != null) {
					action ();
				}
			}
			);
		}

		/// <summary>
		/// Exported to Java so ObjectAnimator can find the setter and getter by name for the
		/// "RegistrationFormPosition" property used in MoveWithAnimation.
		/// </summary>
		[Export]
		public void setRegistrationFormPosition (int i)
		{
			// Expects the parent to hand this view RelativeLayout parameters; reassigning
			// LayoutParameters triggers a new layout pass at the new margin.
			RelativeLayout.LayoutParams lp = (RelativeLayout.LayoutParams)LayoutParameters;
			lp.LeftMargin = i;
			LayoutParameters = lp;
		}

		[Export]
		public int getRegistrationFormPosition ()
		{
			// Read by ObjectAnimator as the start value, because the animation is given only a
			// target.
			RelativeLayout.LayoutParams lp = (RelativeLayout.LayoutParams)LayoutParameters;
			return lp.LeftMargin;
		}

		void MoveWithAnimation ()
		{
			// Property animators need API level 11 or later, so older devices jump straight to the
			// block.
			if ((int)Build.VERSION.SdkInt <= 10) {
				MoveWithoutAnimation ();
				return;
			}
			if (senderButton != null && senderButton is Button) {
				(senderButton as Button).Enabled = false;
			}
			// Target margin is minus the block's index times the scaled width. For example, if
			// CurrentBlock's value is 3 and ScreenSizeUtility.Get returns 720, the form animates
			// from its current margin to -2160.
			var animator = ObjectAnimator.OfInt (this, "RegistrationFormPosition", new int[]{ -(int)registrationSequence.CurrentBlock *
				ScreenSizeUtility.Get (640, ScreenSizeUtility.Orientation.WIDTH)
			});
			// Accelerates over 400 ms; the sender button is disabled both before and at start so
			// it cannot fire again mid-slide.
			animator.SetInterpolator (new AccelerateInterpolator (0.8f));
			animator.SetDuration (400);
			animator.AnimationStart += (object animSender, EventArgs animArgs) => {
				if (senderButton != null && senderButton is Button) {
					(senderButton as Button).Enabled = false;
				}
			};
			// On completion the sender is re-enabled and forgotten. Then the keyboard opens for
			// the text-entry blocks (name, phone, SMS code, email, coupon) and closes for the
			// others, such as birthday and privacy policy.
			animator.AnimationEnd += (object animSender, EventArgs animArgs) => {
				if (senderButton != null && senderButton is Button) {
					(senderButton as Button).Enabled = true;
					senderButton = null;
				}
				if (registrationSequence.CurrentBlock == Evlelor.Core.Block.Name
				    || registrationSequence.CurrentBlock == Evlelor.Core.Block.Phone
				    || registrationSequence.CurrentBlock == Evlelor.Core.Block.ConfirmSMS
				    || registrationSequence.CurrentBlock == Evlelor.Core.Block.Email
				    || registrationSequence.CurrentBlock == Evlelor.Core.Block.Coupon)
				   {
					ShowKeyboard ();
				} else {
					RemoveKeyboard ();
				}
			};
			animator.Start ();
		}

		/// <summary>
		/// Same offset as the animated path but applied at once; it does nothing while the view has
		/// no layout parameters, such as before it is attached to a parent.
		/// </summary>
		void MoveWithoutAnimation ()
		{
			RelativeLayout.LayoutParams lp = (RelativeLayout.LayoutParams)LayoutParameters;
			if (lp == null) {
				return;
			}
			lp.LeftMargin = -(int)registrationSequence.CurrentBlock * ScreenSizeUtility.Get (640, ScreenSizeUtility.Orientation.WIDTH);
			LayoutParameters = lp;
		}

		void ShowKeyboard ()
		{
			// Hides the keyboard and clears focus on every field first, so only the field of the
			// current block ends up focused.
			RemoveKeyboard ();
			switch (registrationSequence.CurrentBlock) {
			case Evlelor.Core.Block.Name:
				nameText.RequestFocus ();
				InputMethodManager imantm = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
				imantm.ShowSoftInput (nameText, Android.Views.InputMethods.ShowFlags.Implicit);
				break;
			case Evlelor.Core.Block.Phone:
				// The input type is reset to phone before focusing so the numeric keyboard shows
				// even if it was changed meanwhile.
				telText.InputType = Android.Text.InputTypes.ClassPhone;
				telText.RequestFocus ();
				InputMethodManager imantt = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
				imantt.ShowSoftInput (telText, Android.Views.InputMethods.ShowFlags.Implicit);
				break;
			case Evlelor.Core.Block.ConfirmSMS:
				smsText.InputType = Android.Text.InputTypes.ClassPhone;
				smsText.RequestFocus ();
				InputMethodManager imants = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
				imants.ShowSoftInput (smsText, Android.Views.InputMethods.ShowFlags.Implicit);
				break;
			case Evlelor.Core.Block.Email:
				emailText.RequestFocus ();
				InputMethodManager imante = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
				imante.ShowSoftInput (emailText, Android.Views.InputMethods.ShowFlags.Implicit);
				break;
			case Evlelor.Core.Block.Coupon:
				couponText.RequestFocus ();
				InputMethodManager imanti = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
				imanti.ShowSoftInput (couponText, Android.Views.InputMethods.ShowFlags.Implicit);
				break;
			}
		}

		public void RemoveKeyboard ()
		{
			// Each field drops focus and the keyboard is hidden through that field's window token;
			// the five fields are handled the same way.
			nameText.ClearFocus ();
			InputMethodManager imanem = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
			imanem.HideSoftInputFromWindow (nameText.WindowToken, 0);

			telText.ClearFocus ();
			imanem = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
			imanem.HideSoftInputFromWindow (telText.WindowToken, 0);

			smsText.ClearFocus ();
			imanem = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
			imanem.HideSoftInputFromWindow (smsText.WindowToken, 0);

			emailText.ClearFocus ();
			imanem = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
			imanem.HideSoftInputFromWindow (emailText.WindowToken, 0);

			couponText.ClearFocus ();
			imanem = (InputMethodManager)PlatformUtility.context.GetSystemService (Context.InputMethodService);
			imanem.HideSoftInputFromWindow (couponText.WindowToken, 0);
		}

		public void ShowPrivacyPolicy (string text)
		{
			CustomDialog.ShowAlrert (Context, string.Empty, text, null);
		}

		public void HidePrivacyPolicy ()
		{
		}

		public void RequestNotifications ()
		{
		}

		public void HideSMSBlockSpecificButtons ()
		{
		}

		public void SetRegistrationTypeToButton ()
		{
			// Resets the three recovery links to the registration wording; SetRecoveryTypeToButton
			// below sets the recovery wording instead.
			recoveryCardButtonName.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard");
			recoveryCardButtonPhone.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard");
			recoveryCardButtonSMS.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard");
		}

		public void SetRecoveryTypeToButton ()
		{
			recoveryCardButtonName.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard_new");
			recoveryCardButtonPhone.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard_new");
			recoveryCardButtonSMS.Text = DatabaseLabelMapping.GetLabelForRegistrationForm ("label_regview_recoverycard_new");
		}

		public void ShowLoadingView (string message)
		{
			// Builds a new dialog on every call and keeps only the latest in loadingView. It
			// cannot be cancelled by back or outside touch, so HideLoadingView must be called to
			// close it.
			loadingView = new Android.App.ProgressDialog (Context);
			loadingView.SetMessage (message);
			loadingView.SetCancelable (false);
			loadingView.SetCanceledOnTouchOutside (false);
			loadingView.Show ();
		}

		public void HideLoadingView ()
		{
			// Dismisses only the dialog from the most recent ShowLoadingView call.
			loadingView.Dismiss ();
		}

		/// <summary>
		/// Raises AfterFinishRegistration with null event args; the return value tells the caller
		/// whether any subscriber was there to handle it.
		/// </summary>
		public bool AfterFinishRegistrationEvent ()
		{
			if (AfterFinishRegistration != null) {
				AfterFinishRegistration (this, null);
				return true;
			} else {
				return false;
			}
		}
	}
}
