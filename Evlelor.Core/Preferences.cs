/*
 * Persists a user setting and the client's account state in platform key-value storage through
 * IPlatformUtility.Instance, copying values to and from static ClientService properties. Load
 * reads the Wi-Fi flag and then the client; Save writes them in the same order. The id and
 * signature go to permanent storage and everything else to ordinary defaults. When the permanent
 * entries are missing, loading falls back to the ordinary ones. Client reads and writes share one
 * lock, and failures are printed rather than thrown.
 */
using System;

namespace Evlelor.Core
{
	public class Preferences
	{
		public Preferences ()
		{
		}


		/// <summary>
		/// Keeps SaveClient and LoadClient from interleaving over the same keys.
		/// </summary>
		private static Object ReadWriteLockObject = new object();

		
		public static bool UpdateOnlyByWiFi { get; set; }


		public static void Load()
		{
			UpdateOnlyByWiFi = IPlatformUtility.Instance.GetDefaultBool("UpdateOnlyByWiFi");
			LoadClient ();
		}

		public static void Save ()
		{
			IPlatformUtility.Instance.SaveDefaultBool("UpdateOnlyByWiFi", UpdateOnlyByWiFi);
			SaveClient ();
		}


		private static void SaveClient() {
			try {
				lock (ReadWriteLockObject) {
					             	
					// Keys are the ClientFields member names, so renaming a member orphans values
					// already stored under the old name.
					IPlatformUtility.Instance.SavePermanentDefaultString(ClientFields.ID.ToString (), ClientService.ClientId.ToString ());
					IPlatformUtility.Instance.SavePermanentDefaultString(ClientFields.SIGNATURE.ToString (), ClientService.Signature);
					IPlatformUtility.Instance.SaveDefaultString(ClientFields.NAME.ToString (), ClientService.ClientName);
					IPlatformUtility.Instance.SaveDefaultInteger(ClientFields.BALANCE.ToString (), ClientService.ClientBalance);
					IPlatformUtility.Instance.SaveDefaultInteger(ClientFields.STATUS.ToString (), ClientService.ClientStatus);
					IPlatformUtility.Instance.SaveDefaultString(ClientFields.NUMBER.ToString (), ClientService.ClientNumber);
					IPlatformUtility.Instance.SaveDefaultString(ClientFields.PHONE.ToString (), ClientService.ClientPhone);
					IPlatformUtility.Instance.SaveDefaultInteger(ClientFields.REG_STEP.ToString (), ClientService.CleintRegistrationStep);
					IPlatformUtility.Instance.SaveDefaultInteger(ClientFields.ALLOW_SMS.ToString (), ClientService.AllowSMS);
					IPlatformUtility.Instance.SaveDefaultBool(ClientFields.SKIP_REGISTRATION_FORM.ToString (), ClientService.SkipRegistrationForm);
					// Registration status is keyed by the enum type's full name and stored as its
					// integer value.
					IPlatformUtility.Instance.SaveDefaultInteger(typeof(ClientRegStatus).ToString (), (int)ClientService.ClientRegStatus);
				}
			} catch (Exception ex) {
				Console.WriteLine (ex);
			}
		}
			
		private static void LoadClient() {
			try {
				lock (ReadWriteLockObject) {

					// Raised while stored values are assigned, and cleared in finally so it is
					// reset even when a read throws.
					ClientService.OnUpdateFromPreferences = true;

					int clientId = 0;
					// TryParse leaves clientId at 0 for a missing or non-numeric permanent value,
					// which selects the fallback to the ordinary integer entry.
					int.TryParse(IPlatformUtility.Instance.GetPermanentDefaultString(ClientFields.ID.ToString ()), out clientId);
					if (clientId != 0) {
						ClientService.ClientId = clientId;
					} else {
						ClientService.ClientId = IPlatformUtility.Instance.GetDefaultInteger (ClientFields.ID.ToString ());
					}


					string signature = IPlatformUtility.Instance.GetPermanentDefaultString(ClientFields.SIGNATURE.ToString ());
					// Only null falls back; an empty permanent signature is used as it is.
					if (signature == null) {
						ClientService.Signature = IPlatformUtility.Instance.GetDefaultString (ClientFields.SIGNATURE.ToString ());
					} else {
						ClientService.Signature = signature;
					}


					ClientService.ClientName = IPlatformUtility.Instance.GetDefaultString(ClientFields.NAME.ToString ());
					ClientService.ClientBalance = IPlatformUtility.Instance.GetDefaultInteger (ClientFields.BALANCE.ToString ());
					ClientService.ClientStatus = IPlatformUtility.Instance.GetDefaultInteger (ClientFields.STATUS.ToString ());
					ClientService.ClientNumber = IPlatformUtility.Instance.GetDefaultString (ClientFields.NUMBER.ToString ());
					ClientService.ClientPhone = IPlatformUtility.Instance.GetDefaultString (ClientFields.PHONE.ToString ());
					ClientService.CleintRegistrationStep = IPlatformUtility.Instance.GetDefaultInteger (ClientFields.REG_STEP.ToString ());
					ClientService.AllowSMS = IPlatformUtility.Instance.GetDefaultInteger (ClientFields.ALLOW_SMS.ToString ());
					ClientService.SkipRegistrationForm = IPlatformUtility.Instance.GetDefaultBool (ClientFields.SKIP_REGISTRATION_FORM.ToString ());

					Console.WriteLine("LoadClient {0}, {1}", ClientService.ClientId.ToString(), ClientService.ClientNumber);

					// Read last. If an earlier read throws, this step is skipped and the values
					// already assigned stay in place.
					ClientService.ClientRegStatus = (ClientRegStatus)IPlatformUtility.Instance.GetDefaultInteger (typeof(ClientRegStatus).ToString ());

				}

			} catch (Exception ex) {
				Console.WriteLine (ex);
			} finally {
				ClientService.OnUpdateFromPreferences = false;
			}
		}
		
	}
}
