// Stand-in for Android's Java bindings (Java.Lang, Java.IO, Java.Net, Java.Interop): plain .NET objects, files and HTTP.
using System;
using System.IO;
using System.Net.Http;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Object () { }

		/// <summary>
		/// The bool is dropped and an empty object is returned, unlike Xamarin.Android, which wraps
		/// the value in a Java.Lang.Boolean.
		/// </summary>
		public static implicit operator Object (bool value) { return new Object (); }

		public void Dispose () { Dispose (true); }

		protected virtual void Dispose (bool disposing) { }
	}

	public class Exception : System.Exception
	{
		public Exception () { }
		public Exception (string message) : base (message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException () { }
		public RuntimeException (string message) : base (message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException (string message) : base (message) { }
	}

	public class UnsupportedOperationException : RuntimeException
	{
		public UnsupportedOperationException () { }
		public UnsupportedOperationException (string message) : base (message) { }
	}
}

namespace Java.IO
{
	public class IOException : Java.Lang.Exception
	{
		public IOException () { }
		public IOException (string message) : base (message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException (string message) : base (message) { }
	}

	public class File : Java.Lang.Object
	{
		readonly string path;

		public File (string path) { this.path = path; }

		public string AbsolutePath { get { return Path.GetFullPath (path); } }

		public bool Exists () { return System.IO.File.Exists (path) || Directory.Exists (path); }

		public bool CreateNewFile ()
		{
			if (Exists ())
				return false;
			System.IO.File.Create (path).Dispose ();
			return true;
		}
	}

	public class FileOutputStream : Java.Lang.Object
	{
		readonly FileStream stream;

		public FileOutputStream (File file)
		{
			try {
				stream = new FileStream (file.AbsolutePath, FileMode.Create, FileAccess.Write);
			} catch (System.IO.IOException e) {
				throw new FileNotFoundException (e.Message);
			}
		}

		public void Write (byte[] buffer) { stream.Write (buffer, 0, buffer.Length); }

		public void Close () { stream.Dispose (); }
	}
}

namespace Java.Net
{
	public class URL : Java.Lang.Object
	{
		static readonly HttpClient client = new HttpClient ();
		readonly string spec;

		public URL (string spec) { this.spec = spec; }

		public Stream OpenStream ()
		{
			try {
				return new MemoryStream (client.GetByteArrayAsync (spec).Result);
			} catch (System.Exception e) {
				throw new Java.IO.IOException (e.GetBaseException ().Message);
			}
		}
	}
}

namespace Java.Interop
{
	/// <summary>Marks a method that Java code (here: ObjectAnimator) calls by name.</summary>
	[AttributeUsage (AttributeTargets.Method)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute () { }
		public ExportAttribute (string name) { Name = name; }
		public string Name { get; set; }
	}
}
