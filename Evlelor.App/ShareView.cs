/*
 * Sharing screen: an editable message, an intro text and buttons for VK and Facebook. The message
 * starts from the share_text_default constant. Pressing a button appends a promo code, logs in if
 * there is no account, posts to the wall with the share link, and reports the share to the server.
 * VK also shows a thank-you dialog, and that dialog holds ModalDialogsLock while it is open.
 * Instance creates one shared view the first time it is requested.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Util;

using Evlelor;
using Evlelor.Core.PlatformUtilities;
using Evlelor.Core.Android;

namespace Evlelor.App
{
	public class ShareView : RelativeLayout
	{
		private static ShareView instance;
		
		#region Controls
		
		private EditText ShareTextTextView;
		
		private TextView IntroTextLabel;
		
		private Button VKButton;
		
		private Button FacebookButton;
		
		#endregion

		public ShareView(Context context) : base(context)
		{
			Initialize();
		}

		public ShareView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public ShareView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}
		
		public static ShareView Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new ShareView(PlatformUtility.context);
				}
				return instance;
			}
		}
		
		private void Initialize()
		{	
			LayoutInflater inflater = (LayoutInflater)Context.GetSystemService (Context.LayoutInflaterService);
			View view = inflater.Inflate (Resource.Layout.share_layout, null);
			view.LayoutParameters = new RelativeLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			
			ShareTextTextView = view.FindViewById<EditText>(Resource.Id.shareTextTextView);
			IntroTextLabel = view.FindViewById<TextView>(Resource.Id.introTextLabel);
			VKButton = view.FindViewById<Button>(Resource.Id.VKShareButton);
			FacebookButton = view.FindViewById<Button>(Resource.Id.facebookShareButton);
			TextView header = view.FindViewById<TextView>(Resource.Id.shareViewHeaderLabel);
			
			RelativeLayout header_wrapper = view.FindViewById<RelativeLayout>(Resource.Id.shareViewHeaderWrapper);
			
			ScreenSizeUtility.UpdateRelativePosition(header_wrapper);
			ScreenSizeUtility.UpdateRelativePosition(ShareTextTextView);
			ScreenSizeUtility.UpdateRelativePosition(IntroTextLabel);
			ScreenSizeUtility.UpdateRelativePosition(VKButton);
			ScreenSizeUtility.UpdateRelativePosition(FacebookButton);
			ScreenSizeUtility.UpdateRelativePosition(header);
			
			SetupVK();
			SetupFacebook();
			
			string shareTextDefault = Evlelor.Core.Constants.GetStringConstant("share_text_default");
			ShareTextTextView.Text = shareTextDefault;
			SetupIntroTextLabel();
			
			this.AddView(view);
		}
		
		protected void SetupIntroTextLabel()
		{
			string introShareText = Evlelor.Core.Constants.GetStringConstant("intro_share_text");
			IntroTextLabel.Text = introShareText;
		}
		
		protected void SetupVK()
		{
			VKButton.Click += (sender, e) => 
			{	
				// The link and the promo code are fetched on every click and added to whatever
				// text is in the box at that moment.
				string appLink = Evlelor.Core.Constants.GetStringConstant("share_link");
				var addText = Core.ClientService.GeneratePromoCode();
				
				// PostOnWall returns before the post finishes, so the share report and the
				// thank-you dialog follow the start of the request, not its success.
				if(VKOAuth2.Instance.IsLogined(Context))
				{
					VKOAuth2.Instance.PostOnWall(ShareTextTextView.Text + addText, string.Empty, string.Empty, string.Empty, appLink, Context);
					Core.RemoteBusinessService.SocialNetworkShare(Core.RemoteBusinessService.SocialNetworkName.VK,
						Core.RemoteBusinessService.SocialNetworkShareType.Application);
					okAlert("ВКонтакте");
				}
				else
				{
					// The callback's flag is ignored; IsLogined checks again for the account that
					// the login completion has just stored.
					VKOAuth2.Instance.Login(Context, delegate(bool a)
						{
							if(VKOAuth2.Instance.IsLogined(Context))
							{
								VKOAuth2.Instance.PostOnWall(ShareTextTextView.Text + addText, string.Empty, string.Empty, string.Empty, appLink, Context);
								Core.RemoteBusinessService.SocialNetworkShare(Core.RemoteBusinessService.SocialNetworkName.VK,
									Core.RemoteBusinessService.SocialNetworkShareType.Application);
								okAlert("ВКонтакте");
							}
						});
				}
			};
		}

		/// <summary>
		/// Shows the thank-you dialog. The dialog holds the write lock of ModalDialogsLock so that
		/// it is shown as the only modal dialog.
		/// </summary>
		private void okAlert(string socNetName)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(Context);
			alert.SetTitle("Спасибо!");
			alert.SetMessage("Спасибо, что поделились информацией с друзьями! Ваш BrightLeaf");
			alert.SetPositiveButton("OK", (s, e) =>
				{
					alert.Dispose();
					// IsWriteLockHeld is per thread; the check lets either OK or cancel release
					// the lock without exiting it twice.
					if(Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld)
						Core.Synchronizer.ModalDialogsLock.ExitWriteLock();
				});
			// Blocks with no timeout until the lock is free, and is taken before Show so the lock
			// is held for the whole life of the dialog.
			Core.Synchronizer.ModalDialogsLock.TryEnterWriteLock(System.Threading.Timeout.Infinite);
			alert.Show().CancelEvent += (s, e) => { if(Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld) Core.Synchronizer.ModalDialogsLock.ExitWriteLock(); };
		}
		
		protected void SetupFacebook()
		{
			FacebookButton.Click += (sender, e) =>  {	
				
				string appLink = Evlelor.Core.Constants.GetStringConstant("share_link");
				var addText = Core.ClientService.GeneratePromoCode();
				
				// Same flow as VK, but no thank-you dialog is shown.
				if(FacebookOAuth2.Instance.IsLogined(Context))
				{
					FacebookOAuth2.Instance.PostOnWall(ShareTextTextView.Text + addText, string.Empty, string.Empty, string.Empty, appLink, Context);
					Core.RemoteBusinessService.SocialNetworkShare(Core.RemoteBusinessService.SocialNetworkName.Facebook, 
					    Core.RemoteBusinessService.SocialNetworkShareType.Application);
				}
				else
				{
					FacebookOAuth2.Instance.Login(Context, delegate(bool a)
						{
							if(FacebookOAuth2.Instance.IsLogined(Context))
							{
								FacebookOAuth2.Instance.PostOnWall(ShareTextTextView.Text+addText, string.Empty, string.Empty, string.Empty, appLink, Context);
								Core.RemoteBusinessService.SocialNetworkShare(Core.RemoteBusinessService.SocialNetworkName.Facebook, 
								    Core.RemoteBusinessService.SocialNetworkShareType.Application);
							}
						});
				}
			};
		}
	}
}
