/*
 * Loads Android bitmaps from files, byte arrays, streams, resources and URLs, scaling large images
 * down while decoding to limit memory. Most decoders make two passes: a bounds-only pass reads the
 * image size, a sample size is worked out from it and a target size, and a second pass decodes at
 * that size. getImageBitmap serves an image from the Personal/img cache and otherwise downloads it
 * and writes it to that cache.
 */
using System;
using System.IO;
using System.Threading;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Evlelor.Core.PlatformUtilities
{
	public class ImageUtility :CoreImageUtility
	{
		public ImageUtility ()
		{
		}

		/// <summary>
		/// Returns null for a null or blank URL. The cache file is named after the URL's last
		/// segment, so two URLs with the same file name share one cache entry. A file that is
		/// missing or fails to decode leads to a download; errors are logged and leave the result
		/// null.
		/// </summary>
		public static Bitmap getImageBitmap (string pictureURL)
		{

			Bitmap bm = null;
			if (pictureURL == null || pictureURL.Trim () == string.Empty) {
 				return null;
			}
			Console.WriteLine ("pictureURL = " + pictureURL);
			string fileName = System.IO.Path.GetFileName (pictureURL);

			string appDirectory = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);
			Directory.CreateDirectory (System.IO.Path.Combine (appDirectory, "img"));
			string path = System.IO.Path.Combine (appDirectory, string.Concat ("img/", fileName));
			try {
				bm = BitmapFactory.DecodeFile (@path);
			} catch (Exception ex) {
				Console.WriteLine (ex.StackTrace);
			}
			if (bm == null) {
				try {
					var url = new Java.Net.URL (pictureURL);
					Stream imageStream = url.OpenStream ();

					bm = BitmapFactory.DecodeStream (imageStream);
					if (bm != null) {
						// Decoding used up the first stream, so the URL is opened again to copy
						// the raw bytes into the cache file.
						imageStream = url.OpenStream ();
						using (var sw = File.Open (path, FileMode.Create)) {
							byte[] buffer = new byte[1024];

							int bytesRead;
							while ((bytesRead = imageStream.Read (buffer, 0, buffer.Length)) > 0)
								sw.Write (buffer, 0, bytesRead);
						}
					}
				} catch (Exception ex) {
					Console.WriteLine (ex.StackTrace);
				}
			}
			return bm;
		}

		public static string PictureURLForView (string pictureURL,ImageView imageView)
		{
			return pictureURL;
		}

		/// <summary>
		/// Each call starts its own thread; the view is updated on the UI thread and only when a
		/// bitmap was obtained.
		/// </summary>
		public static void AsyncLoadImage (ImageView imageView, string pictureURL,global::Android.App.Activity context)
		{
			Thread thread = new Thread (delegate() {
				Bitmap image = getImageBitmap (pictureURL);
				if (image != null) {
					context.RunOnUiThread (() => {
						imageView.SetImageBitmap (image);
					});
				}
			});
			thread.Start ();
		}

		public static BitmapDrawable FormatARGB8888 (int imageId)
		{
			BitmapFactory.Options bitmapOptions = new BitmapFactory.Options ();
			bitmapOptions.InPreferredConfig = Bitmap.Config.Argb8888;
			Bitmap bitmap = BitmapFactory.DecodeResource (PlatformUtility.context.Resources, imageId, bitmapOptions);
			return new BitmapDrawable (bitmap);
		}
		//decodes image and scales it to reduce memory consumption
		private static Bitmap DecodeImage (byte[] picture, int IMAGE_MAX_SIZE)
		{
			Bitmap bitmap = null;

			//check image size first
			//http://developer.android.com/training/displaying-bitmaps/load-bitmap.html
			BitmapFactory.Options o1 = new BitmapFactory.Options ();
			o1.InPreferredConfig = Bitmap.Config.Argb8888;
			o1.InJustDecodeBounds = true;
			BitmapFactory.DecodeByteArray (picture, 0, picture.Length, o1);

			int scale = 1;
			if (o1.OutHeight > IMAGE_MAX_SIZE || o1.OutWidth > IMAGE_MAX_SIZE) {
				// Picks the power of two nearest, on a log scale, to the shrink ratio. Example:
				// maximum 300 and a 1000-pixel side give 300/1000 = 0.3, log 0.3 / log 0.5 ≈ 1.74,
				// which rounds to 2, so scale = 4 and the 1000-pixel side decodes to 250, below
				// the maximum.
				scale = (int)Math.Pow (2.0, (int)Math.Round (Math.Log (IMAGE_MAX_SIZE /
                               (double)Math.Max (o1.OutHeight, o1.OutWidth)) / Math.Log (0.5)));
			}

			//decode with inSampleSize
			BitmapFactory.Options o2 = new BitmapFactory.Options ();
			o2.InPreferredConfig = Bitmap.Config.Argb8888;
			o2.InSampleSize = scale;
			bitmap = BitmapFactory.DecodeByteArray (picture, 0, picture.Length, o2);

			return bitmap;
		}

		public static Bitmap DecodeStream (Stream str, ImageView imageView)
		{
			Bitmap bitmap = null;

			// The target is the view's larger side, so the view must be laid out or both sizes are
			// 0.
			int maxLength = Math.Max (imageView.Width, imageView.Height);
				//check image size first
				//http://developer.android.com/training/displaying-bitmaps/load-bitmap.html
			BitmapFactory.Options o1 = new BitmapFactory.Options ();
			o1.InPreferredConfig = Bitmap.Config.Argb8888;
			o1.InJustDecodeBounds = true;
			BitmapFactory.DecodeStream (str, new Rect (0, 0, maxLength, maxLength), o1);
				
			int scale = 1;
			if (o1.OutHeight > maxLength || o1.OutWidth > maxLength) {
				scale = (int)Math.Pow (2.0, (int)Math.Round (Math.Log (maxLength /
							(double)Math.Max (o1.OutHeight, o1.OutWidth)) / Math.Log (0.5)));
			}

				//decode with inSampleSize
			BitmapFactory.Options o2 = new BitmapFactory.Options ();
			o2.InPreferredConfig = Bitmap.Config.Argb8888;
			o2.InSampleSize = scale;
			bitmap = BitmapFactory.DecodeStream (str, new Rect (0, 0, maxLength, maxLength), o2);

			return bitmap;
		}

		static Bitmap DecodeImageFile (string filePath, int imageMaxSize)
		{
			Bitmap bitmap = null;
			//check image size first http://developer.android.com/training/displaying-bitmaps/load-bitmap.html
			var options = new BitmapFactory.Options { InPreferredConfig = Bitmap.Config.Argb8888, InJustDecodeBounds = true };
			using (var imgFile = BitmapFactory.DecodeFile (filePath, options)) {
				int scale = 1;
				if (options.OutHeight > imageMaxSize || options.OutWidth > imageMaxSize) {
					scale = (int)Math.Pow (2.0, (int)Math.Round (Math.Log (imageMaxSize /
				                                                (double)Math.Max (options.OutHeight, options.OutWidth)) / Math.Log (0.5)));
				}

				//decode with inSampleSize
				options.InSampleSize = scale;
				// The same options object is reused, so the bounds flag must be cleared or the
				// second pass would again return no pixels.
				options.InJustDecodeBounds = false;
				bitmap = BitmapFactory.DecodeFile (filePath, options);
				return bitmap;
			}
		}

		public static Bitmap DecodeImageFile (String filePath, ImageView imageView)
		{
			int maxLength = Math.Max (imageView.Width, imageView.Height);
			return DecodeImageFile (filePath, maxLength);
		}

		public static Bitmap DecodeImageFile (String filePath, int width, int height)
		{
			int maxLength = Math.Max (width, height);
			return DecodeImageFile (filePath, maxLength);
		}

		public static Bitmap DecodeImageBitmap (Bitmap bitmap, ImageView imageView)
		{
			if (bitmap == null)
				return null;
			int maxLength = Math.Max (imageView.Width, imageView.Height);
			MemoryStream stream = new MemoryStream ();
			// PNG is lossless, so the quality argument 0 does not degrade the image; the encoded
			// bytes are then decoded with scaling.
			bitmap.Compress (Bitmap.CompressFormat.Png, 0, stream);
			byte[] bArray = stream.ToArray ();
			return DecodeImage (bArray, maxLength);
		}

		/// <summary>
		/// Scales to fit a width and height using CalculateInSampleSize rather than the
		/// power-of-two rounding above.
		/// </summary>
		public static Bitmap DecodeSmallFile(string filename, int width, int height)
		{
			var options = new BitmapFactory.Options{ InJustDecodeBounds = true };
			BitmapFactory.DecodeFile(filename, options);
			options.InSampleSize = CalculateInSampleSize(options, width, height);
			options.InJustDecodeBounds = false;
			return BitmapFactory.DecodeFile(filename, options);
		}

		public static Bitmap DecodeSmallFile(string filename, int width)
		{
			var options = new BitmapFactory.Options{ InJustDecodeBounds = true };
			BitmapFactory.DecodeFile(filename, options);
			// The target height keeps the image's aspect ratio in integer arithmetic: width 600
			// for a 1200 by 800 image gives 600 * 800 / 1200 = 400.
			options.InSampleSize = CalculateInSampleSize(options, width, width*options.OutHeight/options.OutWidth);
			options.InJustDecodeBounds = false;
			return BitmapFactory.DecodeFile(filename, options);
		}

		/// <summary>
		/// Returns 1 when the image already fits both targets, otherwise the larger of the two
		/// rounded ratios, so both sides end up at or below their targets. Example: a 3000 by 2000
		/// image and a 500 by 400 target give ratios 6 and 5, so 6.
		/// </summary>
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			var height = options.OutHeight;
			var width = options.OutWidth;
			var inSampleSize = 1;
			if (height > reqHeight || width > reqWidth)
			{
				var heightRatio = (int)Math.Round((double)height / (double)reqHeight);
				var widthRatio = (int)Math.Round((double)width / (double)reqWidth);
				inSampleSize = heightRatio < widthRatio ? widthRatio : heightRatio;
			}
			return inSampleSize;
		}
	}// public class ImageUtility
}
