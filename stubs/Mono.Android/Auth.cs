// Stand-in for Xamarin.Auth (VK/Facebook sign-in, not rebuilt): the sign-in page opens on the device
// and the device's `signin` command completes or cancels it; accounts are kept in the data folder;
// a request is recorded on the device and answered with success.
// And for ZXing.Net.Mobile's Android BarcodeWriter, which hands the encoding to ZXing.Net.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Auth
{
	public class Account
	{
		public string Username { get; set; }
	}

	public class AuthenticatorCompletedEventArgs : EventArgs
	{
		public AuthenticatorCompletedEventArgs (Account account) { Account = account; }

		public Account Account { get; private set; }
		public bool IsAuthenticated { get { return Account != null; } }
	}

	public class OAuth2Authenticator
	{
		public OAuth2Authenticator (string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
		{
			ClientId = clientId;
			Scope = scope;
			AuthorizeUrl = authorizeUrl;
			RedirectUrl = redirectUrl;
		}

		public string ClientId { get; private set; }
		public string Scope { get; private set; }
		public Uri AuthorizeUrl { get; private set; }
		public Uri RedirectUrl { get; private set; }
		public string Title { get; set; }
		public bool AllowCancel { get; set; }

		public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

		public Intent GetUI (Context context)
		{
			// GetUI only returns an intent that carries this authenticator, unlike Xamarin.Auth,
			// whose intent opens its own web sign-in activity that loads AuthorizeUrl.
			return new Intent { SignInPage = this };
		}

		/// <summary>The device's sign-in: an account with that name and a token, or cancelled (null).</summary>
		internal void Complete (string accountName)
		{
			Account account = accountName == null ? null : new Account { Username = accountName };
			AndroidHost.Event ("signed in: " + (accountName ?? "cancelled"));
			if (Completed != null)
				Completed (this, new AuthenticatorCompletedEventArgs (account));
		}
	}

	/// <summary>Accounts by service in &lt;data&gt;/accounts.json.</summary>
	public class AccountStore
	{
		readonly string file = Path.Combine (AndroidHost.DataDirectory, "accounts.json");

		/// <summary>
		/// The context is ignored, and accounts are written as plain JSON in the data folder,
		/// unlike Xamarin.Auth on Android, which keeps them in a password-protected key store file.
		/// </summary>
		public static AccountStore Create (Context context) { return new AccountStore (); }

		Dictionary<string, List<Account>> Load ()
		{
			return File.Exists (file)
				? JsonSerializer.Deserialize<Dictionary<string, List<Account>>> (File.ReadAllText (file))
				: new Dictionary<string, List<Account>> ();
		}

		public IEnumerable<Account> FindAccountsForService (string serviceId)
		{
			lock (typeof (AccountStore)) {
				List<Account> accounts;
				return Load ().TryGetValue (serviceId, out accounts) ? accounts : new List<Account> ();
			}
		}

		public void Save (Account account, string serviceId)
		{
			lock (typeof (AccountStore)) {
				var all = Load ();
				if (!all.ContainsKey (serviceId))
					all [serviceId] = new List<Account> ();
				all [serviceId].RemoveAll (a => a.Username == account.Username);
				all [serviceId].Add (account);
				File.WriteAllText (file, JsonSerializer.Serialize (all));
			}
		}

		public void Delete (Account account, string serviceId)
		{
			lock (typeof (AccountStore)) {
				var all = Load ();
				if (all.ContainsKey (serviceId))
					all [serviceId].RemoveAll (a => a.Username == account.Username);
				File.WriteAllText (file, JsonSerializer.Serialize (all));
			}
		}
	}

	public class Response
	{
		readonly string text;

		internal Response (string text) { this.text = text; }

		public string GetResponseText () { return text; }
	}

	public class OAuth2Request
	{
		readonly string method;
		readonly Uri url;
		readonly IDictionary<string, string> parameters;
		readonly Account account;

		public OAuth2Request (string method, Uri url, IDictionary<string, string> parameters, Account account)
		{
			this.method = method;
			this.url = url;
			this.parameters = parameters;
			this.account = account;
		}

		/// <summary>Records the request on the device (not sent anywhere) and answers success.</summary>
		public Task<Response> GetResponseAsync ()
		{
			AndroidHost.Event ("post " + method + " " + url + " as " + account.Username + ": "
				+ string.Join ("&", parameters.Select (p => p.Key + "=" + p.Value)));
			return Task.FromResult (new Response ("{\"response\":{\"post_id\":1}}"));
		}
	}
}

namespace ZXing.Mobile
{
	public class BarcodeWriter
	{
		public ZXing.BarcodeFormat Format { get; set; }

		public ZXing.Common.EncodingOptions Options { get; set; } = new ZXing.Common.EncodingOptions ();

		public Android.Graphics.Bitmap Write (string contents)
		{
			var writer = new ZXing.BarcodeWriterPixelData { Format = Format, Options = Options };
			ZXing.Rendering.PixelData data = writer.Write (contents);
			var pixels = new int[data.Width * data.Height];
			for (int i = 0; i < pixels.Length; i++)
				pixels [i] = data.Pixels [4 * i + 3] << 24 | data.Pixels [4 * i + 2] << 16 | data.Pixels [4 * i + 1] << 8 | data.Pixels [4 * i];
			var bitmap = Android.Graphics.Bitmap.CreateBitmap (data.Width, data.Height, Android.Graphics.Bitmap.Config.Argb8888);
			bitmap.SetPixels (pixels, 0, data.Width, 0, 0, data.Width, data.Height);
			return bitmap;
		}
	}
}
