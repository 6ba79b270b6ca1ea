using System;
using System.Collections.Generic;
using System.Linq;
using Evlelor.Core;
using Xunit;

namespace Evlelor.Tests
{
	// [C20] RegistrationSequence: its steps, validation alerts and recovery branches against the server stand-in.
	[Collection ("core")]
	public class RegistrationSequenceTests : IClassFixture<ServerFixture>
	{
		/// <summary>A form that records what the sequence shows; its alerts are answered with OK at once.</summary>
		class Form : IRegistrationView
		{
			/// <summary>
			/// Alerts and Shown are appended under a lock, because the sequence may add to them
			/// from a background thread while the test polls their counts.
			/// </summary>
			public readonly List<string> Alerts = new List<string> ();
			public readonly List<string> Shown = new List<string> ();
			public bool Finished;
			/// <summary>
			/// ShowLoadingView raises it and HideLoadingView lowers it; zero at the end means every
			/// loading view shown was hidden.
			/// </summary>
			public int Loading;

			/// <summary>
			/// The sequence subscribes to these events. The Pressed methods below raise them with
			/// no null check, so the sequence must be built first.
			/// </summary>
			public event EventHandler<EventArgs> BackFromSMSButtonEvent;
			public event EventHandler<EventArgs> NameRegistrationStepEnterEvent;
			public event EventHandler<EventArgs> EmailRegistrationStepEvent;
			public event EventHandler<EventArgs> StartViewStartRegButtonEvent;
			public event EventHandler<EventArgs> StartViewRecoveryCardButtonEvent;
			public event EventHandler<EventArgs> PPButtonEvent;
			public event EventHandler<EventArgs> CloseButtonEvent;
			public event EventHandler<EventArgs> RecoveryCardButtonEvent;

			public string Name { get; set; }
			public string Phone { get; set; }
			public string ConfirmSMS { get; set; }
			public string Email { get; set; }
			public string Birthday { get; set; }
			public bool PrivacyPolicy { get; set; }
			public string Coupon { get; set; }

			public void StartRegistrationPressed () { StartViewStartRegButtonEvent (this, EventArgs.Empty); }
			public void RecoverCardPressed () { StartViewRecoveryCardButtonEvent (this, EventArgs.Empty); }
			public void SwitchPressed () { RecoveryCardButtonEvent (this, EventArgs.Empty); }
			public void BackFromSmsPressed () { BackFromSMSButtonEvent (this, EventArgs.Empty); }
			public void PolicyPressed () { PPButtonEvent (this, EventArgs.Empty); }

			public bool AfterFinishRegistrationEvent () { return Finished = true; }
			public void RemoveKeyboard () { }
			public void ShowSimpleAlert (string alertText) { lock (Alerts) Alerts.Add (alertText); }
			/// <summary>
			/// Records the alert and runs its callback at once, as if OK were tapped.
			/// </summary>
			public void ShowAlertWithCallback (string title, string alertText, System.Action action)
			{
				ShowSimpleAlert (alertText);
				action ();
			}
			public void ShowLoadingView (string message) { Loading++; }
			public void HideLoadingView () { Loading--; }
			/// <summary>
			/// Runs the action at once on the calling thread instead of a main thread.
			/// </summary>
			public void ReturnInMainThread (System.Action action) { action (); }
			void Show (string block) { lock (Shown) Shown.Add (block); }
			public void ShowRegTypeBlock (bool animation = true) { Show ("RegType"); }
			public void ShowNameBlock (bool animation = true) { Show ("Name"); }
			public void ShowPhoneBlock (bool animation = true) { Show ("Phone"); }
			public void ShowSMSConfirmBlock (bool animation = true) { Show ("ConfirmSMS"); }
			public void GoFromSMSBlock (System.Action action) { action (); }
			public void ShowEmailBlock (bool animation = true) { Show ("Email"); }
			public void ShowBirthdateBlock (bool animation = true) { Show ("Birthday"); }
			public void ShowPrivacyPolicyBlock (bool animation = true) { Show ("PrivacyPolicy"); }
			public void ShowCouponBlock (bool animation = true) { Show ("Coupon"); }
			public void ShowPrivacyPolicy (string text) { ShowSimpleAlert (text); }
			public void HidePrivacyPolicy () { }
			public void StartRegistration () { }
			public void StartRecovery () { }
			public void HideSMSBlockSpecificButtons () { }
			public void SetRegistrationTypeToButton () { }
			public void SetRecoveryTypeToButton () { }
			public void RequestNotifications () { }
			public void GotoCard () { }
		}

		readonly ServerFixture server;
		/// <summary>
		/// A new form and sequence for each test, since xUnit creates the class once per test.
		/// </summary>
		readonly Form form = new Form ();
		readonly RegistrationSequence sequence;

		public RegistrationSequenceTests (ServerFixture server)
		{
			this.server = server;
			Platform.Install (GetType ().Name);
			server.UseForCore ();
			// Registers a fresh client on the server for this test; the call reports success with
			// true.
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			sequence = new RegistrationSequence (form);
		}

		/// <summary>Presses "next" on the current block and waits for the next block or an alert.</summary>
		void Next (Block expected)
		{
			// Takes the alert count before the press, so that any new alert ends the wait.
			int alerts = form.Alerts.Count;
			sequence.Sequence ();
			// Stops on the expected block or on a new alert. In the alert case the following
			// Assert.Equal fails with the block unchanged.
			Platform.Eventually (() => sequence.CurrentBlock == expected || form.Alerts.Count > alerts);
			Assert.Equal (expected, sequence.CurrentBlock);
		}

		/// <summary>Presses "next" and waits for the alert it must show.</summary>
		void Refused (string alert)
		{
			Block block = sequence.CurrentBlock;
			int alerts = form.Alerts.Count;
			sequence.Sequence ();
			// Waits only for the alert; the block must not have moved.
			Platform.Eventually (() => form.Alerts.Count > alerts);
			Assert.Equal (alert, form.Alerts.Last ());
			Assert.Equal (block, sequence.CurrentBlock);
		}

		[Fact]
		public void RegistrationGoesThroughEveryStepWithItsChecks ()
		{
			form.StartRegistrationPressed ();
			Assert.Equal (ClientRegStatus.IN_PROGRESS, ClientService.ClientRegStatus);
			Assert.Equal (Block.Name, sequence.CurrentBlock);

			// A blank name counts as none.
			form.Name = "  ";
			Refused ("Введите Ваше имя");
			form.Name = "Иван Петров";
			Next (Block.Phone);
			Assert.Equal ("Иван Петров", ClientService.ClientName);

			form.Phone = "+7 (916) 555-10";
			Refused ("Неправильный формат телефона");
			form.Phone = "+7 (916) 555-10-01";
			Next (Block.ConfirmSMS);

			// Back from the SMS block returns to the phone block; next then reaches ConfirmSMS
			// again.
			form.BackFromSmsPressed ();
			Assert.Equal (Block.Phone, sequence.CurrentBlock);
			Next (Block.ConfirmSMS);

			form.ConfirmSMS = string.Empty;
			Refused ("Введите код, полученный в SMS");
			string code = server.LastSms ("+7 (916) 555-10-01");
			// A wrong code: 2222 if the code sent is 1111, otherwise 1111.
			form.ConfirmSMS = code == "1111" ? "2222" : "1111";
			Refused ("Указан неверный SMS-код, либо при передаче данных произошла ошибка. Попробуйте повторить еще раз.");
			form.ConfirmSMS = code;
			Next (Block.Email);

			form.Email = "ivan@";
			Refused ("Неправильный формат email");
			// Surrounding spaces do not make the email fail.
			form.Email = " ivan@example.ru ";
			Next (Block.Birthday);
			form.Birthday = new DateTime (1990, 5, 1).ToString ();
			Next (Block.PrivacyPolicy);

			form.PolicyPressed ();
			// The policy button shows the policy text, which the stub records as an alert.
			Assert.StartsWith ("Настоящим я даю разрешение", form.Alerts.Last ());
			form.PrivacyPolicy = false;
			Refused ("Для завершения регистрации необходимо согласиться с политикой конфиденциальности.");
			form.PrivacyPolicy = true;
			Next (Block.Coupon);
			Assert.Equal (1, ClientService.AllowSMS);

			form.Coupon = "123456";
			// Checked right after Sequence returns, with no polling, so the final alert, the
			// finish and the status are expected by then.
			sequence.Sequence ();
			Assert.Equal ("Вы успешно прошли регистрацию, и в скором времени Вам будут начислены приветственные баллы!", form.Alerts.Last ());
			Assert.True (form.Finished);
			Assert.Equal (ClientRegStatus.REGISTERED, ClientService.ClientRegStatus);
			Assert.Equal (0, form.Loading);
		}

		/// <summary>A card named and with its phone confirmed, left at the email step; then a new card on this device. Returns the first card's number.</summary>
		string CardWithConfirmedPhone (string phone)
		{
			form.StartRegistrationPressed ();
			form.Name = "Анна";
			Next (Block.Phone);
			form.Phone = phone;
			Next (Block.ConfirmSMS);
			form.ConfirmSMS = server.LastSms (phone);
			Next (Block.Email);
			// The card number is read before the next ClientRegister, which gives this device a
			// new card to recover into.
			string number = ClientService.ClientNumber;
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			return number;
		}

		[Fact]
		public void RecoveryFindsTheCardByItsConfirmedPhone ()
		{
			const string phone = "+7 (916) 555-20-02";
			string number = CardWithConfirmedPhone (phone);

			form.RecoverCardPressed ();
			Assert.Equal (ClientRegStatus.CARD_CONFIRMATION, ClientService.ClientRegStatus);
			Assert.Equal (Block.Phone, sequence.CurrentBlock);
			form.Phone = "+7 (916) 555-20-99";
			// A phone with no card is refused at the phone block.
			Refused ("Клиент с данным номером не найден. Введите другой номер или обратитесь в службу технической поддержки.");
			form.Phone = phone;
			Next (Block.ConfirmSMS);

			string code = server.LastSms (phone);
			form.ConfirmSMS = code == "1111" ? "2222" : "1111";
			Refused ("Указан неверный SMS-код. Попробуйте корректно ввести код из SMS и повторить еще раз.");
			form.ConfirmSMS = code;
			sequence.Sequence ();
			Platform.Eventually (() => form.Finished);
			Assert.Equal ("Ваша карта была успешно восстановлена!", form.Alerts.Last ());
			Assert.Equal (ClientRegStatus.REGISTERED, ClientService.ClientRegStatus);
			// The client number becomes the first card's number; the test polls for it because it
			// changes in the background.
			Platform.Eventually (() => ClientService.ClientNumber == number);
		}

		[Fact]
		public void AnExpiredRecoveryCodeSendsTheFormBackToThePhone ()
		{
			const string phone = "+7 (916) 555-30-03";
			CardWithConfirmedPhone (phone);

			form.RecoverCardPressed ();
			// Set after recovery starts but before the code is sent, so the code has already
			// expired when it arrives. The finally block restores five minutes for the other tests
			// on the class fixture.
			server.Server.RecoveryCodeLifetime = TimeSpan.Zero;
			try {
				Next (Block.ConfirmSMS);
				form.ConfirmSMS = server.LastSms (phone);
				Next (Block.Phone);
			} finally {
				server.Server.RecoveryCodeLifetime = TimeSpan.FromMinutes (5);
			}
			Assert.Equal ("Время ожидания истекло. Запросите SMS-код еще раз.", form.Alerts.Last ());
		}

		[Fact]
		public void TheCardButtonSwitchesBetweenRegistrationAndRecovery ()
		{
			form.StartRegistrationPressed ();
			form.SwitchPressed ();
			Assert.Equal (ClientRegStatus.CARD_CONFIRMATION, ClientService.ClientRegStatus);
			Assert.Equal (Block.Phone, sequence.CurrentBlock);
			form.SwitchPressed ();
			Assert.Equal (ClientRegStatus.IN_PROGRESS, ClientService.ClientRegStatus);
			Assert.Equal (Block.Name, sequence.CurrentBlock);
			// Shown lists each block in order: the name block at start, the phone block on
			// switching to recovery, and the name block again on switching back.
			Assert.Equal (new[] { "Name", "Phone", "Name" }, form.Shown);
		}

		[Fact]
		public void AClientWhoHasNotConsentedOnlyAcceptsThePolicy ()
		{
			// Puts the client straight into PRIVACY_POLICY at step 6, so MoveToCurrentBlock shows
			// only the policy block.
			ClientService.ClientRegStatus = ClientRegStatus.PRIVACY_POLICY;
			ClientService.CleintRegistrationStep = 6;
			sequence.MoveToCurrentBlock ();
			Assert.Equal (new[] { "PrivacyPolicy" }, form.Shown);
			form.PrivacyPolicy = true;
			sequence.Sequence ();
			Platform.Eventually (() => form.Finished);
			// Finishing from this state gives a different alert from a full registration, and
			// AllowSMS is set just as on the full path.
			Assert.Equal ("Вы успешно закончили регистрацию", form.Alerts.Last ());
			Assert.Equal (ClientRegStatus.REGISTERED, ClientService.ClientRegStatus);
			Assert.Equal (1, ClientService.AllowSMS);
		}
	}
}
