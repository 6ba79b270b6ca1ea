using System.IO;
using Xunit;

namespace Evlelor.Tests
{
	/// <summary>The registration form filled on the device as a person does.</summary>
	public static class Registration
	{
		public const string Name = "Иван Петров";

		/// <summary>
		/// digits must hold at least 10 characters, or Substring throws; any digits after the tenth
		/// are dropped. Example: "9165550101" gives "+7 (916) 555-01-01".
		/// </summary>
		public static string Phone (string digits)
		{
			return "+7 (" + digits.Substring (0, 3) + ") " + digits.Substring (3, 3) + "-" + digits.Substring (6, 2) + "-" + digits.Substring (8, 2);
		}

		/// <summary>From the start block through the name, phone and SMS code to the email block.</summary>
		public static void UpToEmail (Device device, ServerFixture server, string digits)
		{
			device.Do ("waitfor НАЧАТЬ РЕГИСТРАЦИЮ");
			device.Do ("tap registration_form_start_button");
			device.Do ("type registration_form_firstname_field " + Name);
			device.Press ("registration_form_name_next_button");
			device.Do ("waitfor #registration_form_phone_field");
			device.Do ("type registration_form_phone_field " + digits);
			device.Press ("registration_form_phone_next_button");
			device.Do ("waitfor #registration_form_sms_field");
			// The code is looked up by the formatted number, not by the raw digits.
			device.Do ("type registration_form_sms_field " + server.LastSms (Phone (digits)));
			device.Press ("registration_form_sms_next_button");
			device.Do ("waitfor #registration_form_email_field");
		}

		/// <summary>From the email block to the card.</summary>
		public static void FromEmail (Device device)
		{
			device.Do ("type registration_form_email_field ivan@example.ru");
			device.Press ("registration_form_email_next_button");
			device.Do ("waitfor #registration_birthday_field");
			device.Do ("date registration_birthday_field 1990-05-01");
			device.Press ("registration_form_birthday_next_button");
			device.Do ("waitfor #registration_form_pp_accept_checkbox");
			device.Do ("tap registration_form_pp_accept_checkbox");
			device.Press ("registration_form_pp_next_button");
			device.Do ("waitfor #registration_form_coupon_field");
			// The coupon is left empty, and the form must still finish.
			device.Press ("registration_form_coupon_next_button");
			device.Do ("waitfor Поздравляем!");
			Assert.Contains ("#clientName \"" + Name + "\"", device.Do ("dialog OK"));
		}
	}

	/// <summary>The server with a client registered through the whole form on a device whose data folder is kept.</summary>
	public class RegisteredFixture : ServerFixture
	{
		/// <summary>
		/// Other tests register other numbers.
		/// </summary>
		public const string Digits = "9165550101";

		public RegisteredFixture ()
		{
			using (var device = new Device (Url)) {
				Registration.UpToEmail (device, this, Digits);
				Registration.FromEmail (device);
				// Template is never started again. Relaunch copies it, so every test starts from
				// the same registered state.
				Template = device.Data;
			}
		}

		public string Template { get; private set; }

		/// <summary>The app started again on a copy of the registered device's data.</summary>
		public Device Relaunch (string mainLink = null)
		{
			string copy = Platform.NewFolder ("device");
			foreach (string file in Directory.GetFiles (Template, "*", SearchOption.AllDirectories)) {
				string target = Path.Combine (copy, Path.GetRelativePath (Template, file));
				// File.Copy does not create folders, so each target folder is made first.
				Directory.CreateDirectory (Path.GetDirectoryName (target));
				File.Copy (file, target);
			}
			return new Device (mainLink ?? Url, copy);
		}

		/// <summary>The registered client's app started again, the interview after its sync put aside.</summary>
		public Device Started ()
		{
			Device device = Relaunch ();
			// Each relaunch syncs and then asks the interview; back puts it aside so tests start
			// on the card.
			device.Do ("waitfor [dialog] Как часто вы у нас бываете?");
			device.Do ("back");
			return device;
		}
	}
}
