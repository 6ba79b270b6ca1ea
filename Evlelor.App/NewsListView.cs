/*
 * Builds two news screens from inflated layouts: a list whose adapter is refilled from
 * NewsController when EventsHandler reports a finished data update, and a details view for one
 * News item. The details view shows date, title and summary, swaps the summary for the body with a
 * slide animation on touch, and has two share buttons. Sharing opens a preview dialog. Confirming
 * posts through the matching OAuth singleton, logging in first if needed, reports the share to
 * RemoteBusinessService, and shows a thank-you alert that holds ModalDialogsLock until it is
 * dismissed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System.Collections.Generic;
using Evlelor.Core;
using Evlelor.Core.Android;
using Android.Util;
using Android.Graphics;
using static Evlelor.Core.Synchronizer;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.App
{
	public class NewsListView : FrameLayout
	{
		private static NewsListView instance;
		private ListView listView;
		private List<Evlelor.Core.News> itemList;

		public NewsListView (Context context) : base (context)
		{
			Initialize ();
		}

		public NewsListView(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}

		public NewsListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)  {
			Initialize();
		}


		/// <summary>
		/// The first access creates one shared list view with PlatformUtility.context, and every
		/// later access returns that same instance.
		/// </summary>
		public static NewsListView Instance {
			get {
				if (instance == null) {
					instance = new NewsListView(PlatformUtility.context);
				}
				return instance;
			}
		}

		private void Initialize() {
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
			View view = inflater.Inflate(Resource.Layout.NewsListView, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

			listView = view.FindViewById<ListView> (Resource.Id.ItemListView);

			var newsListAdapter = new NewsListAdapter (Context);
			// The same argument of 100 is passed here and in the update handler, so the first fill
			// and every refresh request the list in the same way.
			itemList = NewsController.GetList (100);
			newsListAdapter.SetObjectList (itemList);
			listView.Adapter = newsListAdapter;

			// The handler captures the adapter and list view. After each data update it re-reads
			// the list and assigns the adapter again, so the ListView rebuilds its rows from the
			// new items.
			Evlelor.Core.EventsHandler.OnDataUpdateFinished += (sender, e) => {
				itemList = NewsController.GetList (100);
				newsListAdapter.SetObjectList (itemList);
				listView.Adapter = newsListAdapter;
			};


			AddView(view);
		}
	}


	class NewsDetailsView : RelativeLayout
	{
		News news;
		GestureDetector gestureDetector;
		/// <summary>
		/// isShowedFullDetails is true while the body is shown. isShowingFullDetails is true while
		/// the slide animation runs, and it blocks further taps.
		/// </summary>
		bool isShowedFullDetails;
		bool isShowingFullDetails;
		CustomImageView newsImage;

		/// <summary>
		/// This constructor uses PlatformUtility.context and stores news before Initialize, which
		/// fills every field from it.
		/// </summary>
		public NewsDetailsView(News news) : base(PlatformUtility.context) {
			this.news = news;
			this.Initialize();
		}

		public NewsDetailsView(Context context) : base(context) {
			Initialize();
		}

		public NewsDetailsView(Context context, IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}

		public NewsDetailsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)  {
			Initialize();
		}

		private void Initialize() {
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
			View view = inflater.Inflate(Resource.Layout.NewsDetails, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

			TextView newsNameTxt = view.FindViewById<TextView>(Resource.Id.newsName);
			ScreenSizeUtility.UpdateRelativePosition (newsNameTxt);

			TextView newsText = view.FindViewById<TextView>(Resource.Id.newsText);
			ScreenSizeUtility.UpdateRelativePosition (newsText);

			TextView newsDate = view.FindViewById<TextView>(Resource.Id.newsDate);
			ScreenSizeUtility.UpdateRelativePosition (newsDate);

			TextView newsDay = view.FindViewById<TextView>(Resource.Id.newsDay);
			ScreenSizeUtility.UpdateRelativePosition (newsDay);

			Button backBtn = view.FindViewById<Button>(Resource.Id.backBtn);
			ScreenSizeUtility.UpdateRelativePosition (backBtn);

			Button shareVkBtn = view.FindViewById<Button> (Resource.Id.shareVkBtn);
			ScreenSizeUtility.UpdateRelativePosition (shareVkBtn);

			Button shareFbBtn = view.FindViewById<Button> (Resource.Id.shareFbBtn);
			ScreenSizeUtility.UpdateRelativePosition (shareFbBtn);

			RelativeLayout newsDetails = view.FindViewById<RelativeLayout>(Resource.Id.newsDetails);
			ScreenSizeUtility.UpdateRelativePosition (newsDetails);

			newsDate.Text = news.Date.ToString (Configuration.DateFormat);
			newsDay.Text = news.Date.ToString (Configuration.DayFormat);


			newsNameTxt.Text = news.Name;
			newsText.Text = news.Subject;

			shareVkBtn.Click += ((object sender, EventArgs e) => {
				ShareInSocNet("ВКонтакте");
			});

			shareFbBtn.Click += ((object sender, EventArgs e) => {
				ShareInSocNet("Facebook");
			});

			// Each touch-down toggles between subject and body: the panel slides, and its margin
			// and text change when the animation ends. Move and up events, and touches made while
			// an animation runs, are ignored.
			newsDetails.Touch += ((object sender, TouchEventArgs e) => {

				if(isShowingFullDetails || e.Event.Action != MotionEventActions.Down) return;
				isShowingFullDetails = true;

				// Example: while collapsed, isShowedFullDetails is false, so dy is -300 and the
				// panel slides up by the screen-scaled equivalent of 300. When expanded, it slides
				// down by the same amount.
				int dy = isShowedFullDetails ? 300 : -300;

				TranslateAnimation anim = new TranslateAnimation(0f, 0f, 0f, ScreenSizeUtility.Get(dy, ScreenSizeUtility.Orientation.WIDTH));
				anim.Duration = 200;
				anim.Interpolator = new AccelerateInterpolator(0.8f);
				anim.AnimationStart += ((sender1, e1) => {});
				anim.AnimationEnd += ((sender2, e2) => {

					// A TranslateAnimation moves only the drawing, not the layout. The animation
					// is therefore cleared and the bottom margin changed, so the panel stays at
					// its new place.
					newsDetails.ClearAnimation();

					var layoutParams = (RelativeLayout.LayoutParams)newsDetails.LayoutParameters;
					// The flag still holds the state from before the toggle. Going from collapsed
					// to expanded sets the margin to 0, and going back sets it to the scaled -300.
					layoutParams.BottomMargin = isShowedFullDetails ? ScreenSizeUtility.Get(-300, ScreenSizeUtility.Orientation.WIDTH) : 0;
					newsDetails.LayoutParameters = layoutParams;

					newsText.Text = isShowedFullDetails ? news.Subject : news.Body;

					// The flag flips only after the margin and text have been chosen from its old
					// value. Clearing isShowingFullDetails last lets the next touch through.
					isShowedFullDetails = !isShowedFullDetails;

					isShowingFullDetails = false;
				});

				newsDetails.StartAnimation(anim);

			});

			backBtn.Click += ((object sender, EventArgs e) => {
				((MainActivity)Context).BackToPreviousView();
			});
			
			newsImage = view.FindViewById<CustomImageView>(Resource.Id.newsImage);
			newsImage.ImageURL = news.PictureBackgroundURL;

			AddView(view);
		}


		/// <summary>
		/// Each time this view draws, it enables drawing on the picture and invalidates it, so the
		/// picture is redrawn as well.
		/// </summary>
		protected override void OnDraw(Canvas canvas) {
			base.OnDraw (canvas);
			newsImage.SetWillNotDraw (false);
			newsImage.Invalidate ();
		}

		/// <summary>
		/// Builds a preview dialog with the news title, body and list picture. The positive button
		/// posts to VK when socNet equals the VK button's label, and to Facebook for any other
		/// value.
		/// </summary>
		void ShareInSocNet(string socNet) {
			string appLink = Core.Constants.GetStringConstant("share_link");

			AlertDialog.Builder alert = new AlertDialog.Builder (Context);
			// The button lambdas capture this variable. It is assigned by Create below before
			// Show, so it already holds the dialog when any button is tapped.
			AlertDialog shareDialog = null;

			LayoutInflater li = LayoutInflater.From(Context);
			View promptsView = li.Inflate (Resource.Layout.ShareDialog, null);

			alert.SetView (promptsView);

			TextView shareTitle = promptsView.FindViewById<TextView> (Resource.Id.share_title);
			shareTitle.Text = news.Name;

		

			TextView share_body = promptsView.FindViewById<TextView> (Resource.Id.share_body);
			share_body.Text = news.Body;

			Evlelor.App.CustomImageView news_image = promptsView.FindViewById<Evlelor.App.CustomImageView> (Resource.Id.news_image);
			news_image.ImageURL = news.PictureListURL;

			if (socNet == "ВКонтакте") {
				alert.SetTitle ("Поделиться " + socNet);
				alert.SetPositiveButton ("Поделиться", (object sender, DialogClickEventArgs e) => {
					// When already logged in, the post is sent at once. The share is then reported
					// with the news id and the thank-you alert appears.
					if (VKOAuth2.Instance.IsLogined (Context)) {
						VKOAuth2.Instance.PostOnWall (news.Name, string.Empty, news.PictureListURL, news.Body, appLink, Context);
						Core.RemoteBusinessService.SocialNetworkShare (Core.RemoteBusinessService.SocialNetworkName.VK, Core.RemoteBusinessService.SocialNetworkShareType.News, news.Id);

						okAlert (socNet);
					}else {
						// The callback checks IsLogined again instead of using its bool argument,
						// so nothing is posted unless the login succeeded.
						VKOAuth2.Instance.Login(Context, (bool a) => {
							if (VKOAuth2.Instance.IsLogined (Context)) {
								VKOAuth2.Instance.PostOnWall (news.Name, string.Empty, news.PictureListURL, news.Body, appLink, Context);
								Core.RemoteBusinessService.SocialNetworkShare (Core.RemoteBusinessService.SocialNetworkName.VK, Core.RemoteBusinessService.SocialNetworkShareType.News, news.Id);

								okAlert (socNet);
							}
						});
					}

					// The dialog closes right after posting or after Login is started. The login
					// callback runs later, on its own.
					shareDialog.Cancel ();
				});

				alert.SetNegativeButton ("Отмена", (object sender, DialogClickEventArgs e) => {
					shareDialog.Cancel ();
				});
			}else {
				alert.SetTitle ("Поделиться в " + socNet);
				alert.SetPositiveButton ("Поделиться", (object sender, DialogClickEventArgs e) => {
					if (FacebookOAuth2.Instance.IsLogined (Context)) {
						FacebookOAuth2.Instance.PostOnWall (news.Name, string.Empty, news.PictureListURL, news.Body, appLink, Context);
						Core.RemoteBusinessService.SocialNetworkShare (Core.RemoteBusinessService.SocialNetworkName.Facebook, Core.RemoteBusinessService.SocialNetworkShareType.News, news.Id);

						okAlert (socNet);
					}else {
						// Same flow as the VK branch, using FacebookOAuth2 and the Facebook share
						// name.
						FacebookOAuth2.Instance.Login(Context, (bool a) => {
							if (FacebookOAuth2.Instance.IsLogined (Context)) {
								FacebookOAuth2.Instance.PostOnWall (news.Name, string.Empty, news.PictureListURL, news.Body, appLink, Context);
								Core.RemoteBusinessService.SocialNetworkShare (Core.RemoteBusinessService.SocialNetworkName.Facebook, Core.RemoteBusinessService.SocialNetworkShareType.News, news.Id);
								okAlert (socNet);
							}
						});
					}


					shareDialog.Cancel ();
				});

				alert.SetNegativeButton ("Отмена", (object sender, DialogClickEventArgs e) => {
					shareDialog.Cancel ();
				});
			}

			shareDialog = alert.Create ();
			shareDialog.Show ();
		}

		/// <summary>
		/// Shows a thank-you alert and takes ModalDialogsLock for writing with no timeout. Both the
		/// OK button and cancelling release the lock, but only while it is still held, so whichever
		/// of the two runs second does nothing.
		/// </summary>
		private void okAlert(string socNetName) {
			var alert = new AlertDialog.Builder (Context);
			alert.SetTitle ("Спасибо!");
			alert.SetMessage ("Спасибо, что поделились информацией с друзьями! Ваш RENROREX");

			alert.SetPositiveButton ("OK", (s, e) => {
				alert.Dispose();
				if (ModalDialogsLock.IsWriteLockHeld) ModalDialogsLock.ExitWriteLock();
			});

			// The lock is entered before Show, so other code that takes ModalDialogsLock waits
			// while this alert is open.
			ModalDialogsLock.TryEnterWriteLock(System.Threading.Timeout.Infinite);

			alert.Show ().CancelEvent += (s, e) => { if (ModalDialogsLock.IsWriteLockHeld) ModalDialogsLock.ExitWriteLock(); };
		}
	}
}
