/*
 * Keeps app-wide settings in static fields and applies them at startup through Init. Init copies
 * the server base address into the URL fields of the remote, sync and image services and installs
 * a certificate check. It then applies VersionInit and after that the settings of the selected
 * mode, so it has to run before those services build requests. The base address comes from the
 * EVLELOR_MAIN_LINK environment variable when that is set.
 */
using System;
using Evlelor.Core;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Evlelor.App
{
	public class Configuration
	{
		public static String FACEBOOK_CLIENT_ID = "YOUR_FACEBOOK_APP_ID";
		public static String VK_CLIENT_ID = "YOUR_VK_APP_ID";
		public static String APP_DOWNLOAD_LINK = String.Empty;

		public static ConfigurationMode CONFIGURATION_MODE = ConfigurationMode.PRODUCTION;
		public static Boolean GOOGLE_ANALYTICS_ENABLE = true;
		public static int Version = 20160111;

		public static string APP_NAME_IPHONE = "com.garlenex.renrorex.iphone";
		public static string APP_NAME_ANDROID = "com.garlenex.renrorex.android";
		public static string MAIN_LINK = Environment.GetEnvironmentVariable ("EVLELOR_MAIN_LINK") ?? "https://sync.loyalty.example";
		public static string GOOGLE_ANALYTICS_TRACKING_ID = "YOUR_GA_TRACKING_ID";

		public static bool DEV_RESET_ICLOUD = false;

		public static string NativeCSS;

		public static bool UPLOAD_DB_MODE = false;

		public static bool IGNORE_KEYCHAIN = false;

		public Configuration ()
		{
		}
					

		public static void Init ()
		{
			RemoteBusinessService.MAIN_LINK = Configuration.MAIN_LINK;
			// Ends right after db_version= so the caller appends the version number.
			SyncParser.FEED_URL = MAIN_LINK + "/feed/sync/changedFilteredData.php?db_version=";
			SyncParser.FILTERED_FEED_URL = MAIN_LINK + "/feed/sync/changedFilteredData.php?db_version={0}&idClient={1}";
			// Placeholder {1} is the width and {0} is the path, the reverse of their order in the
			// string.
			CoreImageUtility.PICTURE_URL_PATTERN = MAIN_LINK + "/image/evlelor/small.php?targetWidth={1}&path={0}";

			// A server certificate is accepted only when the platform reports no policy errors.
			ServicePointManager.ServerCertificateValidationCallback = AcceptValidCertificates;

			VersionInit ();

			// Any mode other than the two named ones falls through to the development settings.
			if (CONFIGURATION_MODE == ConfigurationMode.PRODUCTION) { 
				InitProduction ();
			} else if (CONFIGURATION_MODE == ConfigurationMode.UPLOAD_CONTENT_MODE) {
				InitUploadContentMode ();
			} else {
				InitDevelopment ();
			}
		}

		protected static void InitUploadContentMode ()
		{
			UPLOAD_DB_MODE = true;
		}

		protected static void InitDevelopment ()
		{
			NativeCSS = null;
		}

		protected static void InitProduction ()
		{
			NativeCSS = null;
		}

		public static string REACHIBILITY_SERVER {
			get {
				return MAIN_LINK.Replace ("https://", String.Empty).Replace ("http://", String.Empty);
			}
		}

		public static String ShortDateFormat {
			get {
				return "dd.MM";
			}
		}

		public static String DateFormat {
			get {
				return "dd.MM.yy";
			}
		}

		public static String DayFormat {
			get {
				return "dddd";
			}
		}

		public static bool AcceptValidCertificates (object sender, X509Certificate certification, X509Chain chain,
		                                            SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}


		public static void VersionInit ()
		{
			Localization.str_официанту = "кассиру";

			// Overrides the ClientService defaults: registration is offered at start and on
			// present, but not on action.
			ClientService.ShowRegistrationOnApplicationStart = true;
			ClientService.ShowRegistrationOnAction = false;
			ClientService.ShowRegistrationOnPresent = true;

			FACEBOOK_CLIENT_ID = "YOUR_FACEBOOK_APP_ID";
			VK_CLIENT_ID = "YOUR_VK_APP_ID";
			APP_DOWNLOAD_LINK = "download.loyalty.example/app/33";
		}
	
	}
}
