/*
 * Shows an image fetched by URL: setting ImageURL resets the view's state, subscribes it to the
 * shared ImageLoaderUtility events and queues the URL. When the loader reports the matching file
 * as downloaded or restored from disk, the view decodes it off the UI thread and fades it in. If
 * that report comes before the view's first OnDraw, the file name and animation choice are stored,
 * and OnDraw loads the file later. Loading, clearing and removal unsubscribe from the loader
 * events, so each view reacts to at most one finished file per URL it is given.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace Evlelor.App
{
	public class CustomImageView : ImageView
	{

		public event EventHandler<string> ImageDownloaded;
		public event EventHandler<string> ImageDownloadingException;

		/// <summary>
		/// Static, so this count is shared by every CustomImageView and sets the pace of
		/// collections across all of them.
		/// </summary>
		private static int gcCollectCounter = 0;

		/// <summary>
		/// Set by the first OnDraw; until then a finished file is deferred rather than decoded.
		/// </summary>
		private bool onDrawCalled = false;
		private bool imageLoaded = false;

		/// <summary>
		/// Tells OnDraw that a file for the current URL is ready and currentFilePath holds its
		/// name.
		/// </summary>
		private bool imageDownloaded = false;
		private string currentFilePath = string.Empty;
		/// <summary>
		/// Fade length used by a deferred load: true after a fresh download, false after a disk
		/// restore.
		/// </summary>
		private bool showWithAnimation = false;
		private string imageUrl = string.Empty;
		/// <summary>
		/// Corner radius in pixels for the rounded clip in OnDraw; zero or less draws unclipped.
		/// </summary>
		public float Radius { get; set; }

		public string ImageURL
		{
			get { return imageUrl; }
			set
			{
				// Resetting every flag makes a reused view, for example a recycled list row,
				// forget any file loaded or pending for the previous URL.
				onDrawCalled = false;
				imageLoaded = false;
				currentFilePath = string.Empty;
				showWithAnimation = false;
				imageDownloaded = false;
				this.imageUrl = value;
				this.DrawingCacheEnabled = false;
				// ImageLoaderUtility's events are static, so each handler is removed before it is
				// added; a second assignment would otherwise attach it twice and load the file
				// twice.
				ImageLoaderUtility.ImageDownloaded -= ImageLoaderUtility_ImageDownloaded;
				ImageLoaderUtility.ImageDownloaded += ImageLoaderUtility_ImageDownloaded;
				ImageLoaderUtility.ImageDownloadingException -= ImageLoaderUtility_ImageDownloadingException;
				ImageLoaderUtility.ImageDownloadingException += ImageLoaderUtility_ImageDownloadingException;
				ImageLoaderUtility.ImageDownloadingCancelled -= ImageLoaderUtility_ImageDownloadingCancelled;
				ImageLoaderUtility.ImageDownloadingCancelled += ImageLoaderUtility_ImageDownloadingCancelled;
				ImageLoaderUtility.ImageRestoredFromFileSystem -= ImageLoaderUtility_ImageRestoredFromFileSystem;
				ImageLoaderUtility.ImageRestoredFromFileSystem += ImageLoaderUtility_ImageRestoredFromFileSystem;
				ImageLoaderUtility.Add(this.imageUrl);
				// The counter goes 1, 2, ... and every sixth assignment, across all views, forces
				// a collection of generations 0 and 1.
				gcCollectCounter++;
				if (gcCollectCounter % 6 == 0)
				{
					GC.Collect(1);
				}
			}
		}

		public CustomImageView(Context context) :
			base(context)
		{
		}

		public CustomImageView(Context context, IAttributeSet attrs) :
				base(context, attrs)
		{
		}

		public CustomImageView(Context context, IAttributeSet attrs, int defStyle) :
				base(context, attrs, defStyle)
		{
		}

		protected override void OnDraw(Canvas canvas)
		{
			// Clipping happens before base.OnDraw so the image is drawn inside the rounded
			// rectangle that spans the whole view.
			if (Radius > 0)
			{
				try
				{
					Android.Graphics.Path clipPath = new Android.Graphics.Path();
					RectF rect = new RectF(0, 0, this.Width, this.Height);
					clipPath.AddRoundRect(rect, Radius, Radius, Android.Graphics.Path.Direction.Cw);
					canvas.ClipPath(clipPath);
				}
				catch (Java.Lang.UnsupportedOperationException)
				{
				}
			}

			base.OnDraw(canvas);

			onDrawCalled = true;
			// A file that arrived before the first draw is loaded here; imageLoaded stops later
			// draws from loading it again.
			if (!imageLoaded && imageDownloaded)
			{
				LoadFile(currentFilePath, showWithAnimation);
			}
		}

		/// <summary>
		/// Marks the view loaded and unsubscribes, then on a pool thread decodes
		/// Personal/img/imgFile scaled to the view's Width and Height, since the file is cached
		/// there. The bitmap is set on the UI thread through PlatformUtility.context, which must be
		/// an Activity. animate picks a 300 ms fade (fresh download) instead of 150 ms (cached
		/// file).
		/// </summary>
		public void LoadFile(string imgFile, bool animate = false)
		{
			imageLoaded = true;
			ImageLoaderUtility.ImageDownloaded -= ImageLoaderUtility_ImageDownloaded;
			ImageLoaderUtility.ImageDownloadingException -= ImageLoaderUtility_ImageDownloadingException;
			ImageLoaderUtility.ImageDownloadingCancelled -= ImageLoaderUtility_ImageDownloadingCancelled;
			ImageLoaderUtility.ImageRestoredFromFileSystem -= ImageLoaderUtility_ImageRestoredFromFileSystem;

			string appDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			string filePath = System.IO.Path.Combine(appDirectory, string.Concat("img/", imgFile));
			ThreadPool.QueueUserWorkItem((a) =>
				{

					Bitmap bitmapToDisplay = ImageUtility.DecodeSmallFile(filePath, Width, Height);

					(PlatformUtility.context as Activity).RunOnUiThread(() =>
						{
							AlphaAnimation alphaAnimation;
							if (animate)
							{
								alphaAnimation = new AlphaAnimation(0.0f, 1.0f);
								alphaAnimation.Duration = 300;
								// The bitmap is set when the fade starts, so it appears at alpha 0
								// and fades in instead of flashing at full opacity first.
								alphaAnimation.AnimationStart += (object sender, Animation.AnimationStartEventArgs e) =>
								{
									this.SetImageBitmap(bitmapToDisplay);
									this.SetScaleType(ImageView.ScaleType.CenterCrop);
								};
								StartAnimation(alphaAnimation);
							}
						   else
							{
								alphaAnimation = new AlphaAnimation(0.0f, 1.0f);
								alphaAnimation.Duration = 150;
								alphaAnimation.AnimationStart += (object sender, Animation.AnimationStartEventArgs e) =>
								{
									this.SetImageBitmap(bitmapToDisplay);
									this.SetScaleType(ImageView.ScaleType.CenterCrop);
								};
								StartAnimation(alphaAnimation);
							}
						});
				});
		}

		/// <summary>
		/// Stops listening to the loader and clears the image on the UI thread; used when the
		/// download fails or is cancelled.
		/// </summary>
		public void SetNoImage()
		{
			ImageLoaderUtility.ImageDownloaded -= ImageLoaderUtility_ImageDownloaded;
			ImageLoaderUtility.ImageDownloadingException -= ImageLoaderUtility_ImageDownloadingException;
			ImageLoaderUtility.ImageDownloadingCancelled -= ImageLoaderUtility_ImageDownloadingCancelled;
			ImageLoaderUtility.ImageRestoredFromFileSystem -= ImageLoaderUtility_ImageRestoredFromFileSystem;
			(PlatformUtility.context as Activity).RunOnUiThread(() =>
				this.SetImageBitmap(null));
		}

		/// <summary>
		/// Detaches the view from the loader, drops its URL from the loader's queue, then on the UI
		/// thread recycles the bitmap being shown and clears the drawable.
		/// </summary>
		public void RemoveImageFromParent()
		{
			ImageLoaderUtility.ImageDownloaded -= ImageLoaderUtility_ImageDownloaded;
			ImageLoaderUtility.ImageDownloadingException -= ImageLoaderUtility_ImageDownloadingException;
			ImageLoaderUtility.ImageDownloadingCancelled -= ImageLoaderUtility_ImageDownloadingCancelled;
			ImageLoaderUtility.ImageRestoredFromFileSystem -= ImageLoaderUtility_ImageRestoredFromFileSystem;
			ImageLoaderUtility.Remove(this.imageUrl);
			(PlatformUtility.context as Activity).RunOnUiThread(() =>
				{
					if (this.Drawable != null)
					{
						Bitmap bitmap = (this.Drawable as Android.Graphics.Drawables.BitmapDrawable).Bitmap;
						if (bitmap != null)
						{
							bitmap.Recycle();
							bitmap.Dispose();
							bitmap = null;
						}
						this.Drawable.Dispose();
					}
					this.SetImageBitmap(null);
				});
		}



		/// <summary>
		/// The loader reports only a file name, so it is compared with the last segment of
		/// ImageURL; for example, for a URL ending in a.jpg, only the event for "a.jpg" is taken. A
		/// fresh download fades in over 300 ms.
		/// </summary>
		private void ImageLoaderUtility_ImageDownloaded(object sender, string imgFile)
		{
			string imgFileName = System.IO.Path.GetFileName(ImageURL);
			if (ImageURL != null && imgFile == imgFileName)
			{
				imageDownloaded = true;
				if (onDrawCalled)
				{
					LoadFile(imgFile, animate: true);
				}
				else
				{
					currentFilePath = imgFile;
					showWithAnimation = true;
				}
			}
		}

		/// <summary>
		/// Same match as for a download, but a file restored from disk is shown with the shorter
		/// 150 ms fade.
		/// </summary>
		private void ImageLoaderUtility_ImageRestoredFromFileSystem(object sender, string imgFile)
		{
			string imgFileName = System.IO.Path.GetFileName(ImageURL);
			if (ImageURL != null && imgFile == imgFileName)
			{
				imageDownloaded = true;
				if (onDrawCalled)
				{
					LoadFile(imgFile);
				}
				else
				{
					currentFilePath = imgFile;
					showWithAnimation = false;
				}
			}
		}

		/// <summary>
		/// A failure for another view's URL is ignored; only the matching file clears this view.
		/// </summary>
		private void ImageLoaderUtility_ImageDownloadingException(object sender, string imgFile)
		{
			string imgFileName = System.IO.Path.GetFileName(ImageURL);
			if (ImageURL != null && imgFile == imgFileName)
			{
				SetNoImage();
			}
		}

		private void ImageLoaderUtility_ImageDownloadingCancelled(object sender, string imgFile)
		{
			string imgFileName = System.IO.Path.GetFileName(ImageURL);
			if (ImageURL != null && imgFile == imgFileName)
			{
				SetNoImage();
			}
		}
	}
}
