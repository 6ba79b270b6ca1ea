/*
 * The launcher activity for the app. On the first creation in a process it shows a splash image
 * and sets up static services, then opens the database on a background thread before building the
 * main layout on the UI thread. Screens are swapped inside one container with a back stack of
 * earlier views, and the back key pops that stack. OnResume checks the network, starts data
 * loading and client registration, and requests location updates, which OnPause stops. Modal
 * progress and alert dialogs take ModalDialogsLock's write lock while shown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Android.Net;

using Android.Locations;
using Android.Graphics;
using Evlelor.Core;
using Evlelor.Core.Android.Service;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	[Activity (MainLauncher = true, HardwareAccelerated = true, ScreenOrientation  = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class MainActivity : Activity , global::Android.Locations.ILocationListener
	{
		#region Properties
		private View currentWorkView;
		private RelativeLayout menu;
		private RelativeLayout contentView;

		/// <summary>
		/// Loaded once on first creation, so OCRFont is null until then.
		/// </summary>
		private static Typeface font;
		public static Typeface OCRFont
		{
			get {return font;}
		}

		/// <summary>
		/// True from the first OnCreate until the splash thread's UI callback has built the
		/// content. OnResume uses it to defer notification handling.
		/// </summary>
		private static bool withSplash;
		private static bool alreadyRun; 			// To prevent start content generation after reassign by OS
		/// <summary>
		/// Start intent extras, handed over once by HandleNotifications and then set to null.
		/// </summary>
		private Android.OS.Bundle notificationExtras;
		
		/// <summary>
		/// Polled every 100 ms by splash threads so only one calls DBManager.GetConnection at a
		/// time.
		/// </summary>
		private static bool	gettingConnection;
		/// <summary>
		/// Stops UpdateData from starting a second loading task. It is reset in the task's
		/// completion callback.
		/// </summary>
		private static bool loadingTaskInProcess;

		private global::Android.Locations.LocationManager	locMgr;
		/// <summary>
		/// Null until the first fix. RegisterClient then sends 0, 0 as coordinates.
		/// </summary>
		public static Location currentLocation;
		/// <summary>
		/// Pending deep-link target. TryToShow clears it only after the item was found.
		/// </summary>
		private string	needToShowObjectType;
		private int		needToShowIdObject;
		private bool	isUpdatingLocation;
		private bool	contentInited;
		/// <summary>
		/// Empty when no provider matched, and OnResume then skips location updates.
		/// </summary>
		private String		   locationProvider;

		/// <summary>
		/// The back stack. The last element is the most recently replaced view.
		/// </summary>
		private List<View> previousWorkViews = new List<View>();
		/// <summary>
		/// Goes false while an interview is on screen and back to true after its last answer, so
		/// the interview is not started twice.
		/// </summary>
		private bool	isInterviewShow = true;

		/// <summary>
		/// True between OnStart and OnStop.
		/// </summary>
		public static bool isShowed = false;
		#endregion

		public MainActivity()
		{
		}

		#region Life circle
		protected override void OnStop ()
		{
			base.OnStop ();
			isShowed = false;
		}
		
		protected override void OnStart ()
		{
			base.OnStart ();	
			isShowed = true;
		}
		#endregion

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);


			notificationExtras = this.Intent.Extras;

			// Set before anything else, because TryToShow, registration callbacks and other code
			// cast this static back to MainActivity.
			PlatformUtility.context = this;
			InitializeLocationManager ();
			
			// alreadyRun is static and survives activity recreation in the same process. A new
			// instance therefore skips the splash and one-time setup and builds content directly.
			if (alreadyRun)
			{
				initContent ();
				return;
			}
			
			alreadyRun = true;
			withSplash = true;	
				
			// Must run before initContent, which reads ScreenSizeUtility.OriginalHeight and
			// UpdateRelativePosition.
			ScreenSizeUtility.Init (1136, 640, this);
			ImageView splash = new ImageView (this);
			splash.SetScaleType (ImageView.ScaleType.CenterCrop);
			splash.SetImageResource (Resource.Drawable.beeFoundBackground);
			SetContentView (splash);

			IPlatformUtility.Instance = new PlatformUtility();
			Configuration.Init();
			// Returns at once. The rest of OnCreate runs while the splash image stays on screen.
			splashScreenTread();
			
			font = Typeface.CreateFromAsset (this.Assets, "OCR_A_Std.ttf");
			
			Evlelor.App.Experemental.ContentUtility.Init ();
			//restore content in parallel thread
			new System.Threading.Thread (new System.Threading.ThreadStart (() =>  Evlelor.App.Experemental.ContentUtility.RestoreBundleContent ())).Start ();
			
			ImageLoaderUtility.Start ();
			RemoteBusinessService.UpdateClientAppVersion ();

			#region Events
			// These static event subscriptions are reached only on the first creation, since
			// recreated instances return above.
			EventsHandler.OnDataUpdateStarted += (object sender, DataUpdateStartedEvent e) => {
				System.Console.WriteLine("EventsHandler.OnDataUpdateStarted");
			};
			
			EventsHandler.OnDataUpdateFinished += (object sender, DataUpdateFinishedEvent e) => {
				System.Console.WriteLine("EventsHandler.OnDataUpdateFinished");
			};
			
			EventsHandler.OnRiseMessage += (object sender, RiseMessageEvent e) =>
			{
				System.Console.WriteLine("AppDelegate EventsHandler.OnErrorOccured");
			};
			#endregion
		}
		
		/// <summary>
		/// Picks an enabled provider that meets fine accuracy. It prefers one whose lowercased name
		/// contains "netw", otherwise the first one, and otherwise an empty string. For example,
		/// ["gps", "network"] gives "network".
		/// </summary>
		private void InitializeLocationManager() {
			locMgr = GetSystemService (Android.Content.Context.LocationService) as LocationManager;
			var locCriteriaForGPS = new Criteria {Accuracy = Accuracy.Fine};
			var acceptableLocationProviders = new List<string>(locMgr.GetProviders(locCriteriaForGPS, true));
			
			if (acceptableLocationProviders.Any()) {
				foreach ( string s  in acceptableLocationProviders )
				{
					if ( s.ToLower().Contains("netw") )
					{
						locationProvider =  s;
						return ;
					}
				}
				
				locationProvider =  acceptableLocationProviders.First();
			} else {
				locationProvider = string.Empty;
			}
		}

		private void splashScreenTread ()
		{	
			// On a background thread, waits for any other connection attempt, opens the database,
			// and keeps the splash up for about a second. It then loads preferences and builds
			// content on the UI thread. An exception is only logged, and the UI step still runs.
			new System.Threading.Thread(new System.Threading.ThreadStart (() => {          
				#region Wait for synchronize database
				try {
					while (gettingConnection) {
						System.Threading.Thread.Sleep (100);
					}

					gettingConnection = true;
					DBManager.GetConnection ();
					gettingConnection = false;
					
					// i takes the values 0, 100 … 900, which is 10 sleeps of 100 ms, or about 1000
					// ms.
					for (int i=0; i < 1000; i += 100)
						System.Threading.Thread.Sleep(100); // show slapsh at least
				}
				catch (Exception e)
				{
					System.Console.WriteLine (e.ToString());
				}
				#endregion
								
				Evlelor.Core.Preferences.Load();	
				this.RunOnUiThread(() =>
				{
					// SetContentView must run on the UI thread. Notifications are handled only
					// once content exists, and withSplash is cleared last.
					initContent ();
					HandleNotifications();
					withSplash = false;	
				});
			})).Start();
		}
		
		private void initContent ()
		{
			SetContentView (Resource.Layout.Main);

			// The menu is sized to the reference screen height before being positioned relative to
			// the real screen.
			menu = FindViewById<RelativeLayout>(Resource.Id.menu);
			var layoutParams = (RelativeLayout.LayoutParams)menu.LayoutParameters;
			layoutParams.Height = ScreenSizeUtility.OriginalHeight;
			menu.LayoutParameters = layoutParams;
			ScreenSizeUtility.UpdateRelativePosition(menu);

			// Starts the navigation stack with the card view.
			SetAsWorkView(CardView.Instance);

			ClientService.GetClientInfoFromServer ();
			UpdateData ();
			
			contentInited = true;
		}

		/// <summary>
		/// Replaces the shown view and pushes the old one onto the back stack. If both the old and
		/// new views are RegistrationViews, the current one is only redrawn and the new one is not
		/// shown. A new RegistrationView first drops older registration views from history. The
		/// method does nothing until the main layout provides contentView.
		/// </summary>
		public void SetAsWorkView(View view)
		{
			if (contentView == null)
				contentView = FindViewById<RelativeLayout>(Resource.Id.contentView);
			if (contentView == null)
				return;

			if (currentWorkView != null) 
			{
				if (view is RegistrationView) {
					if (currentWorkView is RegistrationView) {
						currentWorkView.Invalidate ();
						return;
					}
					RemoveAllRegViews ();
				}
				contentView.RemoveView (currentWorkView);
				previousWorkViews.Add (currentWorkView);
			}

			currentWorkView = view;

			// A view that still has a parent cannot be added to another group, so it is detached
			// first.
			if (view.Parent != null &&  view.Parent is ViewGroup)
				((ViewGroup)view.Parent).RemoveView (view);

			contentView.AddView (view);
			view.Invalidate ();
		}


		/// <summary>
		/// Stores the target and tries to show it at once. A call with (null, 0) clears it.
		/// </summary>
		public void NeedToShow(string objectType, int idObject)
		{
			needToShowObjectType = objectType;
			needToShowIdObject = idObject;
			
			TryToShow ();
		}
		
		/// <summary>
		/// For "action", "present" or "news" with a nonzero id, looks the item up on the caller's
		/// thread and posts its details view to the UI thread. It then clears the target, and the
		/// inner TryToShow matches no branch. If the item is not found, the target stays pending so
		/// UpdateData can retry after loading.
		/// </summary>
		protected void TryToShow()
		{
			if (needToShowObjectType == "action")
			{
				if (needToShowIdObject != 0) 
				{
					Evlelor.Core.Action theAction = ActionController.GetAction (needToShowIdObject);
					if (theAction != null)
					{
						RunOnUiThread (() => {
							ActionDetailsView actionDetails = new ActionDetailsView(theAction);
							((MainActivity)PlatformUtility.context).SetAsWorkView(actionDetails);
						});

						NeedToShow (null, 0);
					}
				}
			}

			if (needToShowObjectType == "present")
			{
				if (needToShowIdObject != 0) 
				{
					Present thePresent = PresentController.GetPresent (needToShowIdObject);
					if (thePresent != null)
					{
						((MainActivity)PlatformUtility.context).RunOnUiThread (() => {
							PresentDetailsView presentDetails = new PresentDetailsView (thePresent);
							((MainActivity)PlatformUtility.context).SetAsWorkView(presentDetails);
						});

						NeedToShow (null, 0);
					}
				}
			}

			if (needToShowObjectType == "news")
			{
				if (needToShowIdObject != 0) 
				{
					News theNews = NewsController.GetNews (needToShowIdObject);
					if (theNews != null)
					{
						((MainActivity)PlatformUtility.context).RunOnUiThread (() => {
							NewsDetailsView newsDetails = new NewsDetailsView (theNews);
							((MainActivity)PlatformUtility.context).SetAsWorkView(newsDetails);
						});
						NeedToShow (null, 0);
					}
				}
			}
		}
		
		/// <summary>
		/// Pops the latest history entry into view, and does nothing when history is empty. The
		/// popped view is not pushed again, so history shrinks by one.
		/// </summary>
		public void BackToPreviousView()
		{
			if (previousWorkViews.Count > 0)
			{
				if (currentWorkView != null)
					contentView.RemoveView (currentWorkView);

				currentWorkView = previousWorkViews[previousWorkViews.Count - 1];
				previousWorkViews.RemoveAt (previousWorkViews.Count - 1);

				contentView.AddView (currentWorkView);
			}
		}	

		private void RemoveAllRegViews()
		{
			// Runs only when history has more than one entry and a view is shown. Matches are
			// collected first because removing during the foreach would throw.
			if (previousWorkViews.Count > 1 && currentWorkView != null) 
			{
				List<View> toRemove = new List<View>();
				foreach (View view in previousWorkViews) 
				{
					if (view != null && view is RegistrationView)
						toRemove.Add (view);
				}
				foreach (View view in toRemove)
				{
					previousWorkViews.Remove (view);
				}
			}
		}

		public override void OnBackPressed ()
		{
			if (previousWorkViews.Count > 0)
				BackToPreviousView();
			else
				base.OnBackPressed();
		}

		public override bool OnKeyDown (global::Android.Views.Keycode keyCode, KeyEvent e)
		{
			// Back is consumed here while history is non-empty. Otherwise the base handling runs
			// and can close the activity.
			if (keyCode == Keycode.Back)
			{
				if (previousWorkViews.Count > 0) 
				{
					BackToPreviousView();
					return true;
				}
			} 
			else if (keyCode == Keycode.Menu) 
			{
				// The Menu key toggles the side menu instead of the options menu.
				MenuView.Instance.ShowHideMenu();
				return true;
			}

			return base.OnKeyDown (keyCode, e);
		}

		public void TryRegisterClient()
		{
			if (ClientService.ShouldRegisterClient()) 
			{
				// RegisterClient checks the condition again on its own thread, since the state can
				// change before the thread starts.
				new System.Threading.Thread(new System.Threading.ThreadStart(RegisterClient)).Start();
			}
		}

		/// <summary>
		/// Runs on a background thread. The progress dialog is created by a posted UI action, and
		/// both callbacks below reach it through the captured variable.
		/// </summary>
		private void RegisterClient()
		{
			if (ClientService.ShouldRegisterClient()) 
			{
				ProgressDialog loadingView = null;
				this.RunOnUiThread(() =>
				{
					loadingView = new ProgressDialog(this);
					loadingView.SetCancelable(false);
					loadingView.SetCanceledOnTouchOutside(false);
				});

				string title = string.Empty;
				int dots = 0;
				// The first callback receives the elapsed query time. The title is chosen by
				// range: 1000 up to 9999, 10000 up to 100000 inclusive, or above 100000.
				ClientService.RegisterClient(   (AddTimeToQuery) => {		//progress bar
					if (AddTimeToQuery >=1000 && AddTimeToQuery < 10000)
					{
						title = "Выпускаем для Вас карту постоянного гостя\n";
					} else if (AddTimeToQuery >=10000 && AddTimeToQuery <= 100000)
					{
						title = "Медленный Интернет\nпожалуйста, подождите немного\n";
					} else if (AddTimeToQuery >=100000)
					{
						title = "Отсутствует подключение к Интернет\nПожалуйста, попробуйте позднее\n";
					}
					
					this.RunOnUiThread(() =>
					{
							// From 5000 on, on every multiple of 500, the message shows 1 to 5
							// dots. dots%5+1 maps 0 to 1 dot, 4 to 5 dots and 5 back to 1 dot.
							if( AddTimeToQuery >= 5000 && AddTimeToQuery %500 == 0 )
							{
							loadingView.SetMessage(title + new string('.', dots%5+1));
							dots++;
							}
					});

					// At exactly 1000 the modal lock is taken and the dialog is shown, so short
					// registrations never show a dialog.
					if (AddTimeToQuery == 1000)
					{
						Evlelor.Core.Synchronizer.ModalDialogsLock.TryEnterWriteLock(System.Threading.Timeout.Infinite);
						this.RunOnUiThread(() =>
						{
							loadingView.SetMessage(title);
							loadingView.Show();
						});
					}
				},
				(result) => { 
						this.RunOnUiThread(() => {
							loadingView.Hide ();
							Console.WriteLine("result is = " + result);
							// After a successful registration, the first-present action opens only
							// if it has never been used.
							if (result) {
						
								Evlelor.Core.Action action = Evlelor.Core.ActionController.GetAction (Evlelor.Core.Action.SpecialType.first_present);
								Console.WriteLine ("first present is = " + action);
								if (action != null && ActionController.GetActionUsageCount (action.IdAction) == 0) {
									ActionDetailsView actionDetails = new ActionDetailsView (action);
									SetAsWorkView (actionDetails);
								}
							}
						});

						// Released only if still held, since it is taken only when the 1000 mark
						// was reached.
						if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld)
					{
							Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock();
					}
					}, currentLocation == null ? 0 : currentLocation.Latitude, currentLocation == null ? 0 : currentLocation.Longitude );
			}

			// If registration is still pending after the call returns, an alert holds the modal
			// lock until OK or cancel. OK starts another RegisterClient thread.
			if (ClientService.ShouldRegisterClient())
			{
				this.RunOnUiThread(() => {
					var alert = new AlertDialog.Builder(this);
					alert.SetTitle("Регистрация");
					alert.SetMessage("Возможно, из-за медленного соединения с Интернет произошла ошибка. Будет произведена повторная попытка");
					alert.SetPositiveButton("OK", (s, e) =>
					                           {
						alert.Dispose();
						if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld)
						{
							Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock();
						}
					
						new System.Threading.Thread(new System.Threading.ThreadStart(RegisterClient)).Start();
					});
					Evlelor.Core.Synchronizer.ModalDialogsLock.TryEnterWriteLock(System.Threading.Timeout.Infinite);
					alert.Show().CancelEvent += (s, e) => { if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld) Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock(); };
				});

				ClientService.GetClientInfoFromServer();
			} else {
				// Once registered, data loading can start, since UpdateData refuses to run while
				// registration is pending.
				UpdateData ();
				ClientService.GetClientInfoFromServer();
			}
		}

		protected override void OnResume()
		{
			base.OnResume ();
			
			Evlelor.Core.Preferences.Load();

			Evlelor.Core.ClientService.GetClientInfoFromServer();
			ConnectivityManager cm = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
			NetworkInfo ni = cm.ActiveNetworkInfo;
			// Data loading and registration start only with an active connection. Otherwise a
			// warning dialog is shown.
			if (ni != null && ni.IsConnected) {
				this.UpdateData ();
				new System.Threading.Thread(new System.Threading.ThreadStart(RegisterClient)).Start();
			}
			else {
				AlertDialog.Builder alert = new AlertDialog.Builder(this);
				alert.SetTitle("Предупреждение");
				alert.SetMessage("Отсутствует подключение к сети Интернет. Вам будут доступны не все функции приложения");
				alert.SetPositiveButton("ОК", (s, e) => {return ;});
				alert.Create();
				alert.Show();
			}
			if (locationProvider != null && locationProvider != string.Empty)
			{
				// Updates arrive at most every 5 * 60 * 1000 = 300000 ms, or after 100 m of
				// movement.
				locMgr.RequestLocationUpdates (locationProvider, 5 * 60 * 1000, 100, this); 
			}
			
			
			if (withSplash == false)
			{
				// While the registration form will show at start, notifications wait. That form's
				// finish handler calls HandleNotifications.
				if (!Evlelor.Core.ClientService.ShouldRegisterClient ()
				    && Evlelor.Core.ClientService.ShouldShowRegistrationForm
				    && Evlelor.Core.ClientService.ShowRegistrationOnApplicationStart) {
					return;
				}

				HandleNotifications ();
			}
			else {
				Evlelor.Core.ClientService.GetClientInfoFromServer();
			}
		}
		
		protected void RegisterAndroidToken()
		{
			string SenderID = "YOUR_GCM_SENDER_ID";

			// Sends a registration intent to the Google services package with this app's
			// PendingIntent and the sender id.
			Intent registrationIntent = new Intent ("com.google.android.c2dm.intent.REGISTER");
			registrationIntent.SetPackage ("com.google.android.gsf");
			registrationIntent.PutExtra ("app", PendingIntent.GetBroadcast (this.BaseContext,0,new Intent (),0));
			registrationIntent.PutExtra ("sender", SenderID);
			
			this.BaseContext.StartService (registrationIntent);
		}

		private void UpdateData()
		{
			// Runs only when no load is in progress and the client is registered.
			if (loadingTaskInProcess == false && ClientService.ShouldRegisterClient() == false)
			{
				loadingTaskInProcess = true;
				this.RunOnUiThread(() =>
				{
					// The task is started from a posted UI action. Its completion clears the flag,
					// checks the app version in a BackgroundWorker, then retries any pending deep
					// link.
					new DataLoadingTask(() =>
					{
						loadingTaskInProcess = false;
						var worker = new System.ComponentModel.BackgroundWorker();
						worker.DoWork += new System.ComponentModel.DoWorkEventHandler(VersionService.CheckForUpdateVersion);

						worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler((sender, args) => {
							// Only one follow-up is shown: the registration form, the
							// privacy-policy step when SMS is not allowed, or, failing both, the
							// interview.
							if (!Evlelor.Core.ClientService.SkipRegistrationForm
							        && Evlelor.Core.ClientService.ShouldShowRegistrationForm
							        && Evlelor.Core.ClientService.ShowRegistrationOnApplicationStart) {
								try {
									RegistrationView registrationView = new RegistrationView (this);
									// After registration finishes, the registration view is
									// popped, the card view is shown and startup notifications are
									// handled.
									registrationView.AfterFinishRegistration += (regSender, regArgs) => {
										((MainActivity)Evlelor.Core.PlatformUtilities.PlatformUtility.context).BackToPreviousView();
											SetAsWorkView (CardView.Instance);
											HandleNotifications ();
									};
									SetAsWorkView (registrationView);
								} catch (Exception e) {
									Console.WriteLine (e.ToString ());
								}
							} else if (ClientService.AllowSMS == 0) {
								try {
									ClientService.ClientRegStatus = ClientRegStatus.PRIVACY_POLICY;
									RegistrationView registrationView = new RegistrationView (this);

									// Set phone registred step
									ClientService.CleintRegistrationStep = (int)Block.PrivacyPolicy;	// phone registered
									registrationView.AfterFinishRegistration += (regSender, regArgs) => {
										((MainActivity)Evlelor.Core.PlatformUtilities.PlatformUtility.context).BackToPreviousView();
											SetAsWorkView (CardView.Instance);
											HandleNotifications ();
									};

									SetAsWorkView (registrationView);
								} catch (Exception e) {
									Console.WriteLine (e.ToString ());
								}
							} else {
									// Don't show the interview if it is not the first time show, in the middle it was another dialog, as update for example
								if (!isInterviewShow)
									return;

									var interview = Evlelor.Core.InterviewController.GetInterview ();
									if (interview != null && interview.Questions != null && interview.Questions.Count != 0) 
									{
										isInterviewShow = false;
										ShowInterviewDialog (0, interview);
									}
								}
						});
						worker.RunWorkerAsync ();

						TryToShow ();
					}).Execute ();
				});
				// Called each time the guard passes, right after the task is posted.
				RegisterAndroidToken ();
			}
		}

		/// <summary>
		/// Shows one single-choice dialog per question, one after another.
		/// </summary>
		private void ShowInterviewDialog(int questionIndex, Interview interview)
		{
			AlertDialog interviewDialog = null;
			var alert = new AlertDialog.Builder (this);
			alert.SetTitle (interview.Questions[questionIndex].Text);

			Question question = interview.Questions [questionIndex];
			var arrayAdapter = new List<string> ();
			// Maps list position to answer key, because the dialog reports positions. For example,
			// answers {7: "A", 9: "B"} give 0→7 and 1→9, so picking "B" sends answer 9.
			var answersDict = new Dictionary<int, int>();
			int counter = 0;
			foreach (KeyValuePair<int, string> answ in interview.Questions [questionIndex].Answers) {
				arrayAdapter.Add (answ.Value);
				answersDict.Add (counter++, answ.Key);
			}

			int selectedIndex = -1;
			alert.SetSingleChoiceItems (arrayAdapter.ToArray (), -1, (dialogSender, dialogArgs) => { selectedIndex = dialogArgs.Which; });
			alert.SetPositiveButton ("Ok", (button, args) => {
				// OK with nothing selected leaves selectedIndex at -1. Nothing is uploaded and no
				// next question opens.
				if (!answersDict.ContainsKey (selectedIndex))
					return;
				int answerId = answersDict [selectedIndex];
				questionIndex++;
				if (questionIndex == interview.Questions.Count)
				{
					// On the last answer, a reply with "ok" status stores it locally and ends the
					// interview.
					RemoteBusinessService.UploadAnswer (question.Id, answerId, (jsonObj) => {
						if (jsonObj != null && (string)jsonObj ["status"] == "ok")
						{
							InterviewController.SetAnswer (question.Id, answerId);
							RemoteBusinessService.EndInterview (interview.Id);
						}
					});
					isInterviewShow = true;
				} else 
				{
							// The next question opens before the current answer is uploaded. The
							// answer is stored locally only after an "ok" reply.
							ShowInterviewDialog (questionIndex, interview);
							RemoteBusinessService.UploadAnswer (question.Id, answerId, (jsonObj) => {
						if (jsonObj != null && (string)jsonObj ["status"] == "ok")
						{
							InterviewController.SetAnswer (question.Id, answerId);
						}
					});
				}
				interviewDialog.Dismiss ();
			});

			interviewDialog = alert.Create ();
			interviewDialog.Show ();
		}

		protected override void OnPause()
		{
			base.OnPause ();
			// Pairs with the location request in OnResume.
			locMgr.RemoveUpdates (this);
		}

		/// <summary>
		/// Hands over the start extras once and clears them. Repeated calls from the splash,
		/// OnResume and registration paths therefore do nothing.
		/// </summary>
		private void HandleNotifications()
		{
			if (notificationExtras != null)
			{
				EvlelorIntentService.HandleAdditionalDataFromStart (notificationExtras);
				notificationExtras = null;
			}
		}
		#region ILocationListener implementation
		/// <summary>
		/// Stores the fix in the static field and raises the app-wide location event, even when the
		/// fix is null.
		/// </summary>
		public void OnLocationChanged(global::Android.Locations.Location location)
		{
			currentLocation = location;
       		if (currentLocation == null){
       			Console.WriteLine("ошибка геолокации");
			}

			Evlelor.Core.EventsHandler.ReachedOnLocationUpdated (null);
		}
		
		public void OnProviderDisabled(string provider)
		{
		}
        
		public void OnProviderEnabled(string provider)
		{
		}
        
		public void OnStatusChanged(string provider, global::Android.Locations.Availability status, global::Android.OS.Bundle extras)
		{
		}
		#endregion
	}
}
