using Xunit;

namespace Evlelor.Tests
{
	// [A5] the registration form, [A6] card recovery, [A7] the policy-only form: on the device.
	public class RegistrationFormTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture server;

		public RegistrationFormTests (ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void EachStepChecksItsFieldAndTheSmsStepGoesBack ()
		{
			using (var device = new Device (server.Url)) {
				device.Do ("waitfor НАЧАТЬ РЕГИСТРАЦИЮ");
				device.Do ("tap registration_form_start_button");
				Assert.Contains ("Введите Ваше имя", device.Press ("registration_form_name_next_button"));
				device.Do ("dialog OK");
				device.Do ("type registration_form_firstname_field Анна");
				device.Press ("registration_form_name_next_button");
				device.Do ("waitfor #registration_form_phone_field");

				// Five digits are too few for the phone format, so next is refused.
				device.Do ("type registration_form_phone_field 91655");
				Assert.Contains ("Неправильный формат телефона", device.Press ("registration_form_phone_next_button"));
				device.Do ("dialog OK");
				// Typing adds to what the field already holds: 91655 followed by 50202 makes
				// 9165550202, shown as +7 (916) 555-02-02.
				Assert.Contains ("#registration_form_phone_field \"+7 (916) 555-02-02\"", device.Do ("type registration_form_phone_field 50202"));
				device.Press ("registration_form_phone_next_button");
				device.Do ("waitfor #registration_form_sms_field");
				// The SMS back button returns to the phone block, whose label reads step 2 of 6.
				Assert.Contains ("#registration_form_phone_first_label \"Шаг 2 из 6\\nВаш телефон\"", device.Press ("registration_form_sms_back_button"));
				device.Press ("registration_form_phone_next_button");
				device.Do ("waitfor #registration_form_sms_field");
				Assert.Contains ("Введите код, полученный в SMS", device.Press ("registration_form_sms_next_button"));
				device.Do ("dialog OK");
				// LastSms looks the code up by the phone in the same formatted form that
				// Registration.Phone builds.
				device.Do ("type registration_form_sms_field " + server.LastSms ("+7 (916) 555-02-02"));
				device.Press ("registration_form_sms_next_button");
				device.Do ("waitfor #registration_form_email_field");

				device.Do ("type registration_form_email_field anna@");
				Assert.Contains ("Неправильный формат email", device.Press ("registration_form_email_next_button"));
				device.Do ("dialog OK");
				device.Do ("type registration_form_email_field example.ru");
				device.Press ("registration_form_email_next_button");
				device.Do ("waitfor #registration_birthday_field");
				// The birthday is left empty and the step still moves on.
				device.Press ("registration_form_birthday_next_button");
				device.Do ("waitfor #registration_form_pp_accept_checkbox");
				Assert.Contains ("Для завершения регистрации необходимо согласиться с политикой конфиденциальности.", device.Press ("registration_form_pp_next_button"));
				device.Do ("dialog OK");
				Assert.Contains ("Настоящим я даю разрешение", device.Press ("registration_form_pp_btn"));
				device.Do ("dialog OK");
				// Ticking the checkbox redraws it with its image.
				Assert.Contains ("[image RegistrationForm_PPCheckBox_graph", device.Do ("tap registration_form_pp_accept_checkbox"));
				device.Press ("registration_form_pp_next_button");
				device.Do ("waitfor #registration_form_coupon_field");
				device.Do ("type registration_form_coupon_field 000042");
				device.Press ("registration_form_coupon_next_button");
				device.Do ("waitfor Поздравляем!");
				Assert.Contains ("#clientName \"Анна\"", device.Do ("dialog OK"));
			}
			// The server records the coupon typed on the last step.
			Assert.Contains (server.Server.Records, r => r.EndsWith (" coupon=000042"));
		}

		/// <summary>A card named and with its phone confirmed but without consent, left half-way; then another device recovering it.</summary>
		Device RecoveredWithoutConsent (string digits)
		{
			// The first device is closed at the email block, leaving a card with a name and a
			// confirmed phone but no consent.
			using (var first = new Device (server.Url))
				Registration.UpToEmail (first, server, digits);
			Device device = RecoveryAsked (digits);
			EnterRecoveryCode (device, server.LastSms (Registration.Phone (digits)));
			device.Do ("waitfor Ваша карта была успешно восстановлена!");
			device.Do ("dialog OK");
			return device;
		}

		/// <summary>A new device asked to recover the card of the phone.</summary>
		Device RecoveryAsked (string digits)
		{
			var device = new Device (server.Url);
			device.Do ("waitfor ВОССТАНОВИТЬ КАРТУ");
			// Recovery has two steps: the phone and the SMS code.
			Assert.Contains ("Шаг 1 из 2\\nВаш телефон", device.Do ("tap registration_form_restore_card_button"));
			device.Do ("type registration_form_phone_field " + digits);
			device.Press ("registration_form_phone_next_button");
			return device;
		}

		static void EnterRecoveryCode (Device device, string code)
		{
			device.Do ("waitfor #registration_form_sms_field");
			device.Do ("type registration_form_sms_field " + code);
			device.Press ("registration_form_sms_next_button");
		}

		[Fact]
		public void RecoveredCardIsShownAndItsPolicyAskedAtTheNextStart ()
		{
			string data;
			using (Device device = RecoveredWithoutConsent ("9165550303")) {
				string screen = device.Do ("waitfor #clientName \"" + Registration.Name + "\"");
				Assert.Contains ("CardView", screen);
				// The data folder is kept so that the next device restarts the app on it.
				data = device.Data;
			}
			using (var device = new Device (server.Url, data)) {
				// On restart the policy block comes up first; accepting it finishes the
				// registration and shows the card.
				device.Do ("waitfor Политика конфиденциальности");
				device.Do ("tap registration_form_pp_accept_checkbox");
				device.Press ("registration_form_pp_next_button");
				Assert.Contains ("Вы успешно закончили регистрацию", device.Do ("waitfor Вы успешно закончили регистрацию"));
				Assert.Contains ("CardView", device.Do ("dialog OK"));
			}
		}

		[Fact]
		public void AnActionOrTheDiscountAsksAClientWithoutConsentForThePolicyFirst ()
		{
			using (Device device = RecoveredWithoutConsent ("9165550404")) {
				device.Do ("waitfor CardView");
				device.Do ("key menu");
				device.Do ("tap menu_button_actions");
				device.Do ("tap actionName 1");
				// Activating an action asks for the policy first, and back returns to the action's
				// details.
				Assert.Contains ("#registration_form_pp_label \"Политика конфиденциальности\"", device.Do ("tap activateActionButton"));
				Assert.Contains ("ActionDetailsView", device.Do ("back"));
				device.Do ("key menu");
				// The discount screen asks for the policy too, and once it is accepted the
				// discount is shown.
				string screen = device.Do ("tap menu_button_client_discount");
				Assert.Contains ("#registration_form_pp_label \"Политика конфиденциальности\"", screen);
				device.Do ("tap registration_form_pp_accept_checkbox");
				device.Press ("registration_form_pp_next_button");
				device.Do ("waitfor Вы успешно закончили регистрацию");
				Assert.Contains ("\"Предъявите кассиру для получения скидки\"", device.Do ("dialog OK"));
			}
		}

		[Fact]
		public void RecoveryRefusesAnUnknownPhoneAndAWrongOrExpiredCode ()
		{
			// This phone was never registered, so the phone step is refused.
			using (Device device = RecoveryAsked ("9165550599"))
				device.Do ("waitfor Клиент с данным номером не найден. Введите другой номер или обратитесь в службу технической поддержки.");
			using (var first = new Device (server.Url))
				Registration.UpToEmail (first, server, "9165550505");
			using (Device device = RecoveryAsked ("9165550505")) {
				// Enters a code that is sure to differ from the one sent: 2222 if the real code is
				// 1111, otherwise 1111.
				EnterRecoveryCode (device, server.LastSms ("+7 (916) 555-05-05") == "1111" ? "2222" : "1111");
				device.Do ("waitfor Указан неверный SMS-код. Попробуйте корректно ввести код из SMS и повторить еще раз.");
			}
			// A zero lifetime makes the recovery code expire at once. The finally block restores
			// five minutes for later tests on the shared server.
			server.Server.RecoveryCodeLifetime = System.TimeSpan.Zero;
			try {
				using (Device device = RecoveryAsked ("9165550505")) {
					EnterRecoveryCode (device, server.LastSms ("+7 (916) 555-05-05"));
					device.Do ("waitfor Время ожидания истекло. Запросите SMS-код еще раз.");
					// Closing the expiry alert sends the form back to the phone field.
					Assert.Contains ("#registration_form_phone_field", device.Do ("dialog OK"));
				}
			} finally {
				server.Server.RecoveryCodeLifetime = System.TimeSpan.FromMinutes (5);
			}
		}
	}
}
