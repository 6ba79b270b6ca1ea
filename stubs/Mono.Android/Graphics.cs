// Stand-in for Android.Graphics (with .Drawables): bitmaps that know their size (and pixels when made
// in memory), a BitmapFactory that reads PNG/JPEG/GIF headers and honours InJustDecodeBounds and
// InSampleSize, a canvas that records the text drawn on it, typefaces from the app's assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		public Color (int argb) { this.argb = argb; }

		public static Color Transparent { get { return new Color (0); } }
		public static Color Black { get { return new Color (unchecked((int)0xFF000000)); } }

		public int ToArgb () { return argb; }
	}

	public class Rect : Java.Lang.Object
	{
		public Rect () { }

		public Rect (int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Left, Top, Right, Bottom;
	}

	public class RectF : Java.Lang.Object
	{
		public RectF (float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Left, Top, Right, Bottom;
	}

	public class Path : Java.Lang.Object
	{
		public enum Direction { Cw = 0, Ccw = 1 }

		/// <summary>
		/// Records nothing, so clipping to this path has no effect.
		/// </summary>
		public void AddRoundRect (RectF rect, float rx, float ry, Direction dir) { }
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface (string name) { Name = name; }

		public string Name { get; private set; }

		public static Typeface CreateFromAsset (AssetManager mgr, string path)
		{
			try {
				mgr.Open (path).Dispose ();
			} catch (Java.IO.FileNotFoundException) {
				throw new Java.Lang.RuntimeException ("Font asset not found " + path);
			}
			return new Typeface (path);
		}
	}

	public class Paint : Java.Lang.Object
	{
		public enum Style { Fill = 0 }

		public Color Color { get; set; }
		public Typeface Typeface { get; private set; }
		public IList<int> DrawableState { get; set; }
		public float TextSize { get; set; }

		/// <summary>
		/// The style is ignored.
		/// </summary>
		public void SetStyle (Style style) { }

		public Typeface SetTypeface (Typeface typeface) { return Typeface = typeface; }
	}

	public class TextPaint : Paint
	{
	}

	/// <summary>Keeps its translation and rotation, and records the text drawn with the rotation it had.</summary>
	public class Canvas : Java.Lang.Object
	{
		readonly Stack<float[]> saved = new Stack<float[]> ();
		float dx, dy, rotation;

		public readonly List<DrawnText> Texts = new List<DrawnText> ();

		public class DrawnText
		{
			public string Text;
			public float X, Y, Rotation;
		}

		public int Save ()
		{
			saved.Push (new[] { dx, dy, rotation });
			return saved.Count;
		}

		public void Restore ()
		{
			// A Restore without a matching Save throws InvalidOperationException from the stack
			// here, unlike Android, which throws IllegalStateException.
			float[] state = saved.Pop ();
			dx = state [0];
			dy = state [1];
			rotation = state [2];
		}

		public void Translate (float x, float y)
		{
			dx += x;
			dy += y;
		}

		public void Rotate (float degrees) { rotation += degrees; }

		/// <summary>
		/// Clips nothing and always returns true, unlike Android, whose clip really narrows what is
		/// drawn and returns false when the clip becomes empty.
		/// </summary>
		public bool ClipPath (Path path) { return true; }

		public void DrawText (string text, float x, float y, Paint paint)
		{
			// X and Y are shifted by the translation only and are not rotated, and the rotation is
			// kept only as a number.
			Texts.Add (new DrawnText { Text = text, X = x + dx, Y = y + dy, Rotation = rotation });
		}
	}

	public class Bitmap : Java.Lang.Object
	{
		public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }

		public enum CompressFormat { Jpeg, Png, Webp }

		int[] pixels;

		Bitmap (int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		/// <summary>True when the pixels are known (made in memory), not only the size read from a file.</summary>
		public bool HasPixels { get { return pixels != null; } }

		internal static Bitmap OfSize (int width, int height) { return new Bitmap (width, height); }

		public static Bitmap CreateBitmap (int width, int height, Config config)
		{
			var bitmap = new Bitmap (width, height) { pixels = new int[width * height] };
			return bitmap;
		}

		public void SetPixels (int[] source, int offset, int stride, int x, int y, int width, int height)
		{
			for (int row = 0; row < height; row++)
				Array.Copy (source, offset + row * stride, pixels, (y + row) * Width + x, width);
		}

		public void GetPixels (int[] target, int offset, int stride, int x, int y, int width, int height)
		{
			for (int row = 0; row < height; row++)
				Array.Copy (pixels, (y + row) * Width + x, target, offset + row * stride, width);
		}

		/// <summary>
		/// Does nothing, so the pixels stay readable, unlike Android, where a recycled bitmap can
		/// no longer be used.
		/// </summary>
		public void Recycle () { }

		/// <summary>Writes the bitmap as a PNG (grey, 8 bits); a picture known only by its size is white.</summary>
		public bool Compress (CompressFormat format, int quality, Stream stream)
		{
			var raw = new MemoryStream ();
			for (int y = 0; y < Height; y++) {
				raw.WriteByte (0);
				for (int x = 0; x < Width; x++) {
					int p = pixels == null ? -1 : pixels [y * Width + x];
					raw.WriteByte ((byte)(((p >> 16 & 0xFF) + (p >> 8 & 0xFF) + (p & 0xFF)) / 3));
				}
			}
			var compressed = new MemoryStream ();
			using (var zlib = new ZLibStream (compressed, CompressionLevel.Optimal, true))
				raw.WriteTo (zlib);
			stream.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			BigEndian (header, 0, Width);
			BigEndian (header, 4, Height);
			header [8] = 8;
			WriteChunk (stream, "IHDR", header);
			WriteChunk (stream, "IDAT", compressed.ToArray ());
			WriteChunk (stream, "IEND", new byte[0]);
			return true;
		}

		static void BigEndian (byte[] buffer, int offset, int value)
		{
			buffer [offset] = (byte)(value >> 24);
			buffer [offset + 1] = (byte)(value >> 16);
			buffer [offset + 2] = (byte)(value >> 8);
			buffer [offset + 3] = (byte)value;
		}

		static void WriteChunk (Stream stream, string type, byte[] data)
		{
			var buffer = new byte[12 + data.Length];
			BigEndian (buffer, 0, data.Length);
			for (int i = 0; i < 4; i++)
				buffer [4 + i] = (byte)type [i];
			Array.Copy (data, 0, buffer, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= buffer [i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian (buffer, 8 + data.Length, (int)~crc);
			stream.Write (buffer, 0, buffer.Length);
		}
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public Bitmap.Config InPreferredConfig;
			public bool InJustDecodeBounds;
			public int InSampleSize;
			public int OutWidth;
			public int OutHeight;
		}

		public static Bitmap DecodeFile (string pathName) { return DecodeFile (pathName, null); }

		public static Bitmap DecodeFile (string pathName, Options opts)
		{
			if (pathName == null || !File.Exists (pathName))
				return null;
			return Decode (File.ReadAllBytes (pathName), opts);
		}

		public static Bitmap DecodeStream (Stream stream) { return DecodeStream (stream, null, null); }

		public static Bitmap DecodeStream (Stream stream, Rect outPadding, Options opts)
		{
			var buffer = new MemoryStream ();
			stream.CopyTo (buffer);
			return Decode (buffer.ToArray (), opts);
		}

		public static Bitmap DecodeByteArray (byte[] data, int offset, int length) { return DecodeByteArray (data, offset, length, null); }

		public static Bitmap DecodeByteArray (byte[] data, int offset, int length, Options opts)
		{
			var bytes = new byte[length];
			Array.Copy (data, offset, bytes, 0, length);
			return Decode (bytes, opts);
		}

		public static Bitmap DecodeResource (Resources res, int id) { return DecodeResource (res, id, null); }

		public static Bitmap DecodeResource (Resources res, int id, Options opts)
		{
			return DecodeFile (AndroidHost.ResourceFile ("drawable", "Drawable", id), opts);
		}

		static Bitmap Decode (byte[] data, Options opts)
		{
			int width, height;
			if (!ReadSize (data, out width, out height)) {
				if (opts != null)
					opts.OutWidth = opts.OutHeight = -1;
				return null;
			}
			int sample = 1;
			while (opts != null && sample * 2 <= opts.InSampleSize)
				sample *= 2;
			if (opts != null) {
				opts.OutWidth = width / sample;
				opts.OutHeight = height / sample;
				if (opts.InJustDecodeBounds)
					return null;
			}
			// The bitmap has its size but no pixels, unlike Android, which decodes the image data.
			return Bitmap.OfSize (width / sample, height / sample);
		}

		static bool ReadSize (byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d.Length >= 24 && d [0] == 137 && d [1] == 'P' && d [2] == 'N' && d [3] == 'G') {
				width = d [16] << 24 | d [17] << 16 | d [18] << 8 | d [19];
				height = d [20] << 24 | d [21] << 16 | d [22] << 8 | d [23];
				return true;
			}
			if (d.Length >= 10 && d [0] == 'G' && d [1] == 'I' && d [2] == 'F') {
				width = d [6] | d [7] << 8;
				height = d [8] | d [9] << 8;
				return true;
			}
			if (d.Length >= 4 && d [0] == 0xFF && d [1] == 0xD8) {
				int i = 2;
				while (i + 9 < d.Length && d [i] == 0xFF) {
					int marker = d [i + 1];
					int length = d [i + 2] << 8 | d [i + 3];
					if (marker >= 0xC0 && marker <= 0xC3) {
						height = d [i + 5] << 8 | d [i + 6];
						width = d [i + 7] << 8 | d [i + 8];
						return true;
					}
					i += 2 + length;
				}
			}
			// Files that are not PNG, GIF or JPEG, such as WebP or BMP, fail to decode here,
			// unlike Android, which reads those formats.
			return false;
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable (Bitmap bitmap) { Bitmap = bitmap; }

		public Bitmap Bitmap { get; private set; }
	}
}
