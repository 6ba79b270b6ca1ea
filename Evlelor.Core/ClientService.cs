/*
 * Keeps the client's profile and registration state in static fields behind properties. Each
 * setter stores the value, with null strings turned into empty ones. Most setters then raise
 * AfterClientFieldUpdate with a field tag and the value as text. Every setter calls
 * Preferences.Save unless OnUpdateFromPreferences is set, so code loading from preferences must
 * raise that flag first. RegisterClient refuses overlapping calls and, after a successful remote
 * registration, sends the app version and device token; ShouldRegisterClient and
 * ShouldShowRegistrationForm decide from these fields whether registration is needed.
 */
using Evlelor.App;
using System;
using Evlelor.Core;

namespace Evlelor.Core
{
	public static class ClientService
	{
		public static bool OnUpdateFromICloud = false;

		// когда настройки апдейтятся из препрэнсось - сохранять при апдейтах не надо
		public static bool OnUpdateFromPreferences = false;

		/// <summary>
		/// These are only defaults; Configuration.VersionInit overwrites all three at startup.
		/// </summary>
		public static bool ShowRegistrationOnApplicationStart = false;
		public static bool ShowRegistrationOnPresent = true;
		public static bool ShowRegistrationOnAction = true;

		/// <summary>
		/// Listeners receive the field tag and the new value as a string, with integer fields
		/// converted through ToString.
		/// </summary>
		public static event UpdateFieldHandler AfterClientFieldUpdate;

		public delegate void UpdateFieldHandler(ClientFields field, string value);

		static string signature = string.Empty;

		public static string Signature {
			get {
				return signature;
			}

			set {
				// Null becomes empty, so neither the getter nor listeners ever see null; each
				// string setter below repeats this.
				if (value == null) {
					value = string.Empty;
				}
				signature = value;
				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.SIGNATURE, value);
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}

			}
		}

		static string clientNumber = string.Empty;

		public static string ClientNumber {
			get {
				return clientNumber;
			}

			set {
				if (value == null) {
					value = string.Empty;
				}
				clientNumber = value;
				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.NUMBER, value);
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}

			}
		}




		static int clientId = 0;

		public static int ClientId {
			get {
				return clientId;
			}

			set {
				clientId = value;
				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.ID, value.ToString ());
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}



		static string clientName = string.Empty;

		public static string ClientName {
			get {
				// An empty stored name reads as "New Guest", while the field itself stays empty.
				return clientName == string.Empty ? "New Guest" : clientName;
			}
			set {
				if (value == null) {
					value = string.Empty;
				}
				clientName = value;
				if (AfterClientFieldUpdate != null) {
					// Passes the getter rather than value, so clearing the name notifies listeners
					// with "New Guest".
					AfterClientFieldUpdate (ClientFields.NAME, ClientName);
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}

		static string clientPhone = string.Empty;

		public static string ClientPhone {
			get {
				return clientPhone;
			}
			set {
				if (value == null) {
					value = string.Empty;
				}
				clientPhone = value;
				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.PHONE, ClientPhone);
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}

		static string deviceToken = string.Empty;

		public static string DeviceToken {
			get {
				return deviceToken;
			}
			set {
				if (value == null) {
					value = string.Empty;
				}
				deviceToken = value;
				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.DEVICE_TOKEN, value);
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}


		// защита от одновременной регистрации
		static bool registrationClientInProgress = false;

		////////////////////////////////////////////////////////////////////////////
		///
		///		CLIENT INFO
		/// 
		////////////////////////////////////////////////////////////////////////////
		static int clientBalance = 0;

		public static int ClientBalance {
			get {
				return clientBalance;
			}
			set {
				clientBalance = value;
				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.BALANCE, value.ToString ());
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}

		static int allowSMS = 0;

		public static int AllowSMS {
			get {
				return allowSMS;
			}
			set {
				allowSMS = value;	
				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.ALLOW_SMS, value.ToString ());
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}


		static int clientRegistrationStatus = 0;

		static int currentRegStep = 0;

		/// <summary>
		/// Unlike the client fields, this setter and the next two only persist and raise no event.
		/// </summary>
		public static int CleintRegistrationStep{
			get{
				return currentRegStep;
			}
			set{
				currentRegStep = value;
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}

		static bool skipRegistrationForm = false;
		public static bool SkipRegistrationForm{
			get{
				return skipRegistrationForm;
			}
			set{
				skipRegistrationForm = value;
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}

		static int clientStatus = 1;

		public static int ClientStatus {
			get {
				return clientStatus;
			}
			set {
				clientStatus = value;

				// в предыстории могут оказаться нулевые статусы
				if( clientStatus < 1 ){
					clientStatus = 1;
				}

				if (AfterClientFieldUpdate != null) {
					AfterClientFieldUpdate (ClientFields.STATUS, clientStatus.ToString ());
				}
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}

		public static ClientRegStatus ClientRegStatus{
			get{
				// The int field is cast to the enum without a range check, so any stored number
				// comes back unchanged.
				return (ClientRegStatus)clientRegistrationStatus;
			}
			set{
				clientRegistrationStatus = (int)value;
				if (!OnUpdateFromPreferences) {
					Preferences.Save ();
				}
			}
		}




		public static bool ShouldRegisterClient ()
		{
			// Registration is needed while the signature is empty or the id is still its default
			// 0.
			if (Signature == null || Signature.Length == 0 || ClientId == 0) {
				return true;
			} else {
				return false;
			}
		}

		public static bool ShouldShowRegistrationForm {
			get {
					System.Console.WriteLine ("ClientService.clientName = " + clientName);
					System.Console.WriteLine ("ClientService.clientName.Trim ().Length = " + clientName.Trim ().Length);
					// Reads the raw field rather than ClientName, so an empty or whitespace-only
					// name counts as unnamed; a card-confirmation or in-progress status also
					// forces the form.
					if (clientName.Trim ().Length == 0 || clientName == "New Guest" ||
					    ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION || 
					    ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
						return true;
					} else {
						return false;
					}

				}
		}


		public static void RegisterClient (Action<int> onProgress, Action<bool> onFinish, double latitude = 0.0, double longitude = 0.0)
		{
			// A second call made while one is running finishes at once with false and does not
			// reach the remote service.
			if (registrationClientInProgress) {
				onFinish (false);
				return;
			}

			try {
				
				registrationClientInProgress = true;
				// App version and device token are sent only when ClientRegister returns true, and
				// the token only when it is non-empty.
				if(  RemoteBusinessService.ClientRegister (onProgress, onFinish, latitude, longitude) ) {

					RemoteBusinessService.UpdateClientAppVersion ();
					if (DeviceToken != String.Empty && DeviceToken != null) {
						RemoteBusinessService.UpdateDeviceToken(DeviceToken);	
					}
				}

			} finally {
				// Cleared even when ClientRegister throws, so one failure does not block later
				// attempts.
				registrationClientInProgress = false;
			}
		}

		public static void GetClientInfoFromServer ()
		{
			RemoteBusinessService.GetClientInfo ();			
		}




		public static string GeneratePromoCode()
		{
			// Left-pads the id with zeros to six characters: id 42 gives offset 4 and "000042",
			// and ids of six or more digits get no padding.
			string codeStr = ClientService.ClientId.ToString ();
			int offset = 6 - codeStr.Length;
			string insertStr = string.Empty;
			for (int i = 0; i < offset; i++)
				insertStr += "0";
			insertStr += codeStr;
			// The padded code is embedded in a fixed user-facing message that starts with two line
			// breaks.
			string message = "\n\n При регистрации введи код купона " + insertStr + " и получи еще больше бонусных баллов!";
			return message;
		}
	}
}
