/*
 * Shows the details of one promotion: it inflates actions_details_layout, scales each control, and
 * fills in the name, the short description, the background image and the start and stop dates.
 * Tapping the details panel slides it by 300 scaled units and switches between the short and the
 * full description. The two flags keep a slide from starting while one is still running. The use
 * button builds a barcode screen for the action. Depending on ClientService settings, it either
 * shows that screen at once or shows a registration form first and then the barcode screen.
 */
using System;

using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Runtime;
using Android.Graphics;
using Android.App;
using Android.Content.Res;
using Android.Net;
using Android.Text;
using Android.Text.Method;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;

using Evlelor;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;
using Evlelor.Core.Android;


namespace Evlelor.App
{
	class ActionDetailsView : RelativeLayout
	{
		private Core.Action action;
		GestureDetector gestureDetector; 
		
		/// <summary>
		/// Takes its context from PlatformUtility instead of from the caller, and stores the action
		/// before Initialize reads its fields.
		/// </summary>
		public ActionDetailsView (Core.Action action) : base(PlatformUtility.context)
		{
			this.action = action;
			
			Initialize();
		}

		public ActionDetailsView(Context context) : base(context)
		{
			Initialize();
		}

		public ActionDetailsView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public ActionDetailsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		/// <summary>
		/// True while the panel is expanded and showing the full description; flipped at the end of
		/// each slide animation.
		/// </summary>
		private bool isShowedFullDetails = false;
		/// <summary>
		/// Set for the length of a slide animation so that touches arriving in the meantime are
		/// ignored.
		/// </summary>
		private bool isShowingFullDetails = false;
		
		private void Initialize()
		{
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.actions_details_layout, null);
			// Inflated without a parent, so layout params are set here and the view is attached by
			// AddView at the end.
			view.LayoutParameters = new RelativeLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

			TextView actionNameTextView = view.FindViewById<TextView>(Resource.Id.actionsNameLabel);
			ScreenSizeUtility.UpdateRelativePosition(actionNameTextView);
			
			TextView actionDescription = view.FindViewById<TextView>(Resource.Id.actionsDescriptionLabel);
			ScreenSizeUtility.UpdateRelativePosition(actionDescription);
			
			CustomImageView actionImageView = view.FindViewById<CustomImageView>(Resource.Id.actionsImageView);
			
			TextView message = view.FindViewById<TextView>(Resource.Id.actionReadyMessage);
			ScreenSizeUtility.UpdateRelativePosition(message);
			
			Button backButton = view.FindViewById<Button>(Resource.Id.backFromActionDetailButton);
			ScreenSizeUtility.UpdateRelativePosition(backButton);
			
			Button useActionButton = view.FindViewById<Button>(Resource.Id.activateActionButton);
			ScreenSizeUtility.UpdateRelativePosition(useActionButton);
			
			actionNameTextView.Text = action.name;
			actionDescription.Text = action.description_short;

			RelativeLayout actionDetails = view.FindViewById<RelativeLayout>(Resource.Id.actionsDetails);
			ScreenSizeUtility.UpdateRelativePosition(actionDetails);
			
			actionDetails.Touch += delegate(object sender, TouchEventArgs e) {
				// Only a touch-down starts a slide; moves, lifts and any touch during a running
				// slide return at once.
				if (isShowingFullDetails || e.Event.Action != MotionEventActions.Down)
					return;
				
				isShowingFullDetails = true;
				
				// Collapsed (flag false) gives -300, so the panel moves up to expand; expanded
				// gives +300, so it moves down; both are scaled by ScreenSizeUtility.Get.
				int bottomMarginOffset = isShowedFullDetails ? 300 : -300;
				
				TranslateAnimation curAnimation = new TranslateAnimation(0f, 0f, 0, ScreenSizeUtility.Get(bottomMarginOffset));
				curAnimation.Duration = 200;
				curAnimation.Interpolator = new AccelerateInterpolator(0.8f);
				curAnimation.AnimationStart += delegate(object sender1, Animation.AnimationStartEventArgs e1) {
				};
				curAnimation.AnimationEnd += delegate(object sender2, Animation.AnimationEndEventArgs e2) 
				{
					// The translation only moves the drawing, so it is cleared and the bottom
					// margin is changed to keep the panel in its new place: 0 when expanding,
					// Get(-300) when collapsing.
					actionDetails.ClearAnimation();
					
					RelativeLayout.LayoutParams lp = ((RelativeLayout.LayoutParams)actionDetails.LayoutParameters);
					lp.BottomMargin = (isShowedFullDetails) ? ScreenSizeUtility.Get(-300) : 0;
					actionDetails.LayoutParameters = lp;
					
					// The text is swapped after the slide, using the flag's value from before the
					// toggle below.
					actionDescription.Text = (isShowedFullDetails) ? action.description_short : action.description_full;
					
					isShowedFullDetails = !isShowedFullDetails;
					isShowingFullDetails = false;
				};
				actionDetails.StartAnimation(curAnimation);
			};
			
			actionImageView.ImageURL = action.picture_background_url;
			
			// The message starts empty and each date is appended only when set; the start line
			// ends with a newline so the stop date goes on the next line.
			message.Text = string.Empty;
			
			backButton.Click += (sender, e) => {
				((MainActivity)Context).BackToPreviousView();
			};			
			
			if(action.datetime_start != null ) {
				message.Text = message.Text + "с " + action.datetime_start.Value.ToString(Configuration.DateFormat)+"\n";
			}
			if(action.datetime_stop != null) {
				message.Text = message.Text + "по " + action.datetime_stop.Value.ToString(Configuration.DateFormat);
			}
			
			// Together with the next check, the button stays visible only when
			// ignore_action_button is false and need_approve is true.
			if (action.ignore_action_button)
			{
				useActionButton.Visibility = ViewStates.Gone;
			}
			
			if (!action.need_approve)
			{
				useActionButton.Visibility = ViewStates.Gone;
			}
			
			useActionButton.Click += delegate {

				// Built and initialized before the branch, because all three paths below end on
				// this barcode screen.
				BarcodeView barcodeController = new BarcodeView(Context);
				barcodeController.CurrentOperationType = BarcodeView.OperationType.ACTION;
				barcodeController.ObjectId = action.IdAction.ToString();
				barcodeController.Info = "Предъявите " + Localization.str_официанту + ", чтобы воспользоваться акцией";
				barcodeController.Initialize();
				Console.WriteLine("ClientService.ShouldShowRegistrationForm = " + ClientService.ShouldShowRegistrationForm);
				// Registration first: when it finishes, the registration screen is popped and the
				// barcode screen is shown.
				if(ClientService.ShouldShowRegistrationForm && ClientService.ShowRegistrationOnAction)
				{
					RegistrationView registrationView = new RegistrationView(Context);
					registrationView.AfterFinishRegistration += delegate(object regSender, EventArgs regArgs)
					{ 
					((MainActivity)PlatformUtility.context).BackToPreviousView();
					MenuView.GoTo(barcodeController); 
					};
						
					MenuView.GoTo(registrationView);
				} 
				else if (ClientService.AllowSMS == 0)
				{
				 try
                 {   
                    ClientService.ClientRegStatus = ClientRegStatus.PRIVACY_POLICY;
                 
		  			// Starts registration at the privacy policy step. Any exception is written to
		  			// the console and swallowed, which leaves the user on this screen.
		  			RegistrationView registrationView = new RegistrationView(PlatformUtility.context);
		  			ClientService.CleintRegistrationStep = (int)Block.PrivacyPolicy;
		  			registrationView.AfterFinishRegistration += delegate(object regSender, EventArgs regArgs)
		  			{ 
						((MainActivity)PlatformUtility.context).BackToPreviousView();
						MenuView.GoTo(barcodeController); 
					};
						
					MenuView.GoTo(registrationView);	
				 }	
				 catch(Exception e)
				 {
				 	Console.WriteLine(e.ToString());
				 }			
				}
				else
				{
						// No registration is needed, so the barcode screen opens directly.
						MenuView.GoTo(barcodeController);
				}	
		    };
		
		
			
			this.AddView(view);
		}
	}
}
