/*
 * Runs a step-by-step registration wizard and a shorter card-recovery flow behind a view that
 * implements IRegistrationView. The view raises events and exposes the entered field text.
 * RegistrationSequence validates that text, calls RemoteBusinessService with callbacks, and on
 * each result uses ReturnInMainThread to hide the loading view and then either show an alert or
 * switch to the next block. The current block and the mode are kept in ClientService
 * (CleintRegistrationStep and ClientRegStatus), not in the instance. Registration goes Name,
 * Phone, ConfirmSMS, Email, Birthday, PrivacyPolicy, Coupon, and recovery goes Phone, ConfirmSMS;
 * both end in EndRegistration.
 */
using System;

namespace Evlelor.Core
{
	/// <summary>
	/// These are the steps of the wizard. CurrentBlock stores them as their int values, so changing
	/// a number changes which step an already stored value selects.
	/// </summary>
	public enum Block
	{
		RegType = 0,
		Name = 1,
		Phone = 2,
		ConfirmSMS = 3,
		Email = 4,
		Birthday = 5,
		PrivacyPolicy = 6,
		Coupon = 7
	};

	/// <summary>
	/// This is the contract the view fulfils. Events report taps, the string properties return the
	/// text currently entered, and each Show...Block method switches the visible step, animated
	/// unless false is passed.
	/// </summary>
	public interface IRegistrationView {
		event EventHandler<EventArgs> BackFromSMSButtonEvent;
		event EventHandler<EventArgs> NameRegistrationStepEnterEvent;
		event EventHandler<EventArgs> EmailRegistrationStepEvent;
		event EventHandler<EventArgs> StartViewStartRegButtonEvent;
		event EventHandler<EventArgs> StartViewRecoveryCardButtonEvent;
		event EventHandler<EventArgs> PPButtonEvent;
		event EventHandler<EventArgs> CloseButtonEvent;
		event EventHandler<EventArgs> RecoveryCardButtonEvent;

		string Name { get; }
		string Phone { get; }
		string ConfirmSMS { get; }
		string Email { get; }
		string Birthday { get; }
		bool PrivacyPolicy { get; }
		string Coupon { get; }
		/// <summary>
		/// EndRegistrationEvent calls GotoCard only when this returns false.
		/// </summary>
		bool AfterFinishRegistrationEvent ();
		void RemoveKeyboard ();
		void ShowSimpleAlert (string alertText);
		void ShowAlertWithCallback (string title, string alertText, System.Action action);
		void ShowLoadingView (string message);
		void HideLoadingView ();
		/// <summary>
		/// Every remote callback in RegistrationSequence routes its view updates through this
		/// method.
		/// </summary>
		void ReturnInMainThread (System.Action action);
		void ShowRegTypeBlock (bool animation=true);
		void ShowNameBlock (bool animation=true);
		void ShowPhoneBlock (bool animation=true);
		void ShowSMSConfirmBlock (bool animation=true);
		/// <summary>
		/// The sequence passes an action here that sets CurrentBlock to Phone and shows the phone
		/// block.
		/// </summary>
		void GoFromSMSBlock (System.Action action);
		void ShowEmailBlock (bool animation=true);
		void ShowBirthdateBlock (bool animation=true);
		void ShowPrivacyPolicyBlock (bool animation=true);
		void ShowCouponBlock (bool animation=true);
		void ShowPrivacyPolicy (string text);
		void HidePrivacyPolicy ();
		void StartRegistration ();
		void StartRecovery ();
		void HideSMSBlockSpecificButtons ();
		void SetRegistrationTypeToButton ();
		void SetRecoveryTypeToButton ();
		void RequestNotifications ();
		void GotoCard ();
	}

	public class RegistrationSequence
	{
		/// <summary>
		/// Stores the view and attaches one lambda to each view event. Each lambda reads
		/// this.CurrentView when it fires, so it acts on whatever view is assigned at that moment.
		/// </summary>
		public RegistrationSequence (IRegistrationView currentView)
		{
			CurrentView = currentView;
			CurrentView.BackFromSMSButtonEvent += (object sender, EventArgs e) =>
			{
				// The back tap is ignored unless the SMS block is current, so on any other step it
				// changes nothing.
				if(this.CurrentBlock == Block.ConfirmSMS) {
					this.CurrentView.GoFromSMSBlock( delegate() 
					{
						this.CurrentBlock = Block.Phone;
						this.CurrentView.ShowPhoneBlock();
					});
				}
			};

			CurrentView.NameRegistrationStepEnterEvent += (object sender, EventArgs e) => 
			{
				// Submits the name directly, as Sequence would on the Name block, but without
				// checking that Name is the current block.
				this.NameRegistrationStep(this.CurrentView.Name);
			};

			CurrentView.EmailRegistrationStepEvent += (object sender, EventArgs e) => 
			{
				this.EmailRegistrationStep(this.CurrentView.Email);
			};

			CurrentView.StartViewStartRegButtonEvent += (object sender, EventArgs e) => 
			{
				// The status is set before MoveToCurrentBlock because that method reads it to
				// label the mode toggle button.
				ClientService.ClientRegStatus = ClientRegStatus.IN_PROGRESS;
				this.CurrentBlock = Block.Name;
				this.MoveToCurrentBlock();
				this.CurrentView.StartRegistration();
			};

			CurrentView.StartViewRecoveryCardButtonEvent += (object sender, EventArgs e) => 
			{
				// Recovery skips the name step and starts at Phone with status CARD_CONFIRMATION.
				// PhoneRegistrationStep and SmsRegistrationStep use that status to choose the
				// recovery calls.
				ClientService.ClientRegStatus = ClientRegStatus.CARD_CONFIRMATION;
				this.CurrentBlock = Block.Phone;
				this.MoveToCurrentBlock();
				this.CurrentView.StartRecovery();
			};

			CurrentView.PPButtonEvent += (object sender, EventArgs e) => 
			{
				var ppText = DatabaseLabelMapping.GetLabelForRegistrationForm("regview_pp_text");
				this.CurrentView.ShowPrivacyPolicy(ppText);
			};

			CurrentView.CloseButtonEvent += (object sender, EventArgs e) => 
			{
				this.CurrentView.HidePrivacyPolicy();
			};

			// Switches between registration and recovery mid-flow. IN_PROGRESS moves to recovery
			// at the Phone block, CARD_CONFIRMATION returns to registration at the Name block, and
			// any other status only hides the SMS buttons if that block is current.
			CurrentView.RecoveryCardButtonEvent += (object sender, EventArgs e) => 
			{
				if(this.CurrentBlock == Block.ConfirmSMS) {
					this.CurrentView.HideSMSBlockSpecificButtons();
				}

				if(ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
					ClientService.ClientRegStatus = ClientRegStatus.CARD_CONFIRMATION;
					this.CurrentView.SetRecoveryTypeToButton();
					this.CurrentBlock = Block.Phone;
					this.CurrentView.ShowPhoneBlock();
				} else if(ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
					ClientService.ClientRegStatus = ClientRegStatus.IN_PROGRESS;
					this.CurrentView.SetRegistrationTypeToButton();
					this.CurrentBlock = Block.Name;
					this.CurrentView.ShowNameBlock();
				}

			};
		}

		public IRegistrationView CurrentView { get; set; }

		/// <summary>
		/// Backed by ClientService.CleintRegistrationStep through a plain cast with no range check.
		/// A stored value outside 0 to 7 matches no branch in Sequence or MoveToCurrentBlock, so
		/// both methods then do nothing.
		/// </summary>
		public Block CurrentBlock
		{
			get
			{
				return (Block)ClientService.CleintRegistrationStep;
			}
			set
			{
				ClientService.CleintRegistrationStep = (int)value;
			}
		}

		//Регистрация шаг 1: ввод имени/Фамилии
		private void NameRegistrationStep (string registrationClientName)
		{
			// Empty or whitespace-only input gets an alert and no request is made. A null string
			// would throw on Length. The untrimmed text is what gets sent.
			if((registrationClientName.Length == 0) || (registrationClientName.Trim().Length == 0)) {
				this.CurrentView.ShowSimpleAlert("Введите Ваше имя");
				return;
			}

			this.CurrentView.RemoveKeyboard();
			this.CurrentView.ShowLoadingView("Отправка данных");

			RemoteBusinessService.UpdateClientName(registrationClientName, delegate(bool result) 
			{
				// On every path, hiding the loading view is queued first, so it is issued before
				// the next block or the alert appears.
				this.CurrentView.ReturnInMainThread(delegate (){ this.CurrentView.HideLoadingView();});
				if(result) {
					this.CurrentView.ReturnInMainThread(delegate ()
					{
						this.CurrentBlock = Block.Phone;
						this.CurrentView.ShowPhoneBlock();
					});
				} else {
					this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
				}
			});
		}

		//Регистрация шаг 2: ввод телефона
		private void PhoneRegistrationStep (string registrationClientPhone)
		{
			if(RegistrationSequence.ValidatePhone(registrationClientPhone)) 
			{
				this.CurrentView.RemoveKeyboard();

				// The message stays empty when the status is neither of the two flows.
				var loadingMessage = "";
				if(ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
					loadingMessage = "Запрос кода подтверждения";
				} else if(ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
					loadingMessage = "Запрос кода восстановления";
				}

				this.CurrentView.ShowLoadingView(loadingMessage);

				// On the registration path the phone is saved and then the SMS is requested. On
				// the recovery path the phone is checked for existence and then a recovery SMS is
				// requested to that number.
				if(ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
					//Обычная регистрация
					RemoteBusinessService.UpdateClientPhone(registrationClientPhone, delegate(bool result) 
					{
						if(result) {
							//Отсылка смс только в случае когда телефон установлен успешно
							this.CurrentView.ReturnInMainThread(
								delegate ()
							{
								// The SMS request is issued from inside a main-thread delegate,
								// and the loading view stays visible until its result arrives.
								RemoteBusinessService.RequestSMS(delegate (bool smsResult) {
									this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.HideLoadingView();});
									if(smsResult) {
										this.CurrentView.ReturnInMainThread(delegate () 
										{
											this.CurrentBlock = Block.ConfirmSMS;
											this.CurrentView.ShowSMSConfirmBlock();
										});
									} else {
										this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
									}
								});
							});

						} else {
							// Here the hide and the alert share one delegate because no SMS
							// request was made.
							this.CurrentView.ReturnInMainThread(delegate () 
							{
								this.CurrentView.HideLoadingView();
								this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");
							});
						}
					});
				} else if(ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
					RemoteBusinessService.CheckPhone(registrationClientPhone, delegate (RemoteBusinessService.CheckPhoneResult result) 
					{
						// Any CheckPhone result other than OK skips the SMS request and falls to
						// the else branch below.
						if(result == RemoteBusinessService.CheckPhoneResult.OK) {
							this.CurrentView.ReturnInMainThread(delegate ()
							{
								RemoteBusinessService.RequestRecoverySMS(registrationClientPhone, delegate(RemoteBusinessService.RequestRecoverySMSResult smsResult)
								{
									this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.HideLoadingView();});

									// Each known result ends either in one alert or in the move to
									// ConfirmSMS. ERROR_SENDING and ERROR share the generic
									// message.
									if(smsResult == RemoteBusinessService.RequestRecoverySMSResult.OK) {
										//Все хорошо, направляемся в блок подтверждения SMS
										this.CurrentView.ReturnInMainThread(delegate () {
											this.CurrentBlock = Block.ConfirmSMS;
											this.CurrentView.ShowSMSConfirmBlock();
										});
									} else if(smsResult == RemoteBusinessService.RequestRecoverySMSResult.ERROR_SENDING) {
										//Возникла ошибка при отправке SMS-ки
										this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
									} else if(smsResult == RemoteBusinessService.RequestRecoverySMSResult.NOT_FOUND) {
										this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("Клиент с данным номером не найден. Введите другой номер или обратитесь в службу технической поддержки.");});
									} else if(smsResult == RemoteBusinessService.RequestRecoverySMSResult.ERROR) {
										this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
									}
								});
							});
						} else {
							this.CurrentView.ReturnInMainThread(delegate () 
							{
								this.CurrentView.HideLoadingView();
								// NOT_FOUND gets the specific message, and every other non-OK
								// result gets the generic one.
								if(result == RemoteBusinessService.CheckPhoneResult.NOT_FOUND) {
									this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.ShowSimpleAlert("Клиент с данным номером не найден. Введите другой номер или обратитесь в службу технической поддержки.");});
								} else {
									this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
								}
							});
						}
					});
				}
			} else {
				this.CurrentView.ShowSimpleAlert("Неправильный формат телефона");
			}
		}

		//Регистрация шаг 2: подтверждение телефона
		private void SmsRegistrationStep (string registrationClientSMS)
		{
			// Uses the same empty and whitespace check as the name step. The code is sent
			// untrimmed.
			if((registrationClientSMS.Length == 0) || (registrationClientSMS.Trim().Length == 0)) {
				this.CurrentView.ShowSimpleAlert("Введите код, полученный в SMS");
				return;
			}

			this.CurrentView.RemoveKeyboard();
			this.CurrentView.ShowLoadingView("Проверка SMS-кода");

			// Registration confirms with a boolean result and moves to Email on success. Recovery
			// instead receives a detailed result code.
			if(ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
				RemoteBusinessService.ConfirmSMS(registrationClientSMS, delegate (bool result) 
				{
					this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.HideLoadingView();});

					if(result) {
						this.CurrentView.ReturnInMainThread(delegate () 
						{
							this.CurrentBlock = Block.Email;
							this.CurrentView.ShowEmailBlock();
						});
					} else {
						this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("Указан неверный SMS-код, либо при передаче данных произошла ошибка. Попробуйте повторить еще раз.");});
					}
				});
			} else if(ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
				RemoteBusinessService.ConfirmRecoverySMS(registrationClientSMS, delegate(RemoteBusinessService.ConfirmRecoverySMSResult result)
				{
					this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.HideLoadingView();});
					if(result == RemoteBusinessService.ConfirmRecoverySMSResult.OK) {
						//Надо будет перезагрузить запись клиента из удаленки
						this.CurrentView.ReturnInMainThread(delegate () 
						{
							// EndRegistration also calls GetClientInfo, so this path calls it
							// twice.
							RemoteBusinessService.GetClientInfo();
							this.EndRegistration();
						});
					} else if(result == RemoteBusinessService.ConfirmRecoverySMSResult.INVALID_CODE) {
						this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("Указан неверный SMS-код. Попробуйте корректно ввести код из SMS и повторить еще раз.");});
					} else if(result == RemoteBusinessService.ConfirmRecoverySMSResult.CODE_EXPIRED) {
						//Выходим в предыдущий блок и показываем сообщение  блока Phone
						this.CurrentView.ReturnInMainThread(delegate () {
							// Both an expired code and too many attempts wait for the alert's
							// callback. The flow then leaves the SMS block and returns to Phone so
							// a new code can be requested.
							this.CurrentView.ShowAlertWithCallback(String.Empty, "Время ожидания истекло. Запросите SMS-код еще раз.", delegate() {
								this.CurrentView.GoFromSMSBlock( delegate()
								{
									this.CurrentBlock = Block.Phone;
									this.CurrentView.ShowPhoneBlock();
								});
							});
						});
					} else if(result == RemoteBusinessService.ConfirmRecoverySMSResult.MANY_ATTEMPTS) {
						this.CurrentView.ReturnInMainThread(delegate () {
							this.CurrentView.ShowAlertWithCallback(String.Empty, "Слишком много неудачных попыток. Попробуйте запросить SMS-код еще раз.", delegate() {
								this.CurrentView.GoFromSMSBlock( delegate()
								{
									this.CurrentBlock = Block.Phone;
									this.CurrentView.ShowPhoneBlock();
								});
							});
						});
					} else if(result == RemoteBusinessService.ConfirmRecoverySMSResult.OLD_CLIENT_NOT_FOUND) {
						// Both not-found results fall back to the generic transfer-error alert.
						this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
					} else if(result == RemoteBusinessService.ConfirmRecoverySMSResult.NEW_CLIENT_NOT_FOUND) {
						this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
					} else if(result == RemoteBusinessService.ConfirmRecoverySMSResult.ERROR) {
						this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
					}
				});
			}
		}

		//Регистрация шаг 3: ввод email
		private void EmailRegistrationStep (string registrationClientEmail)
		{
			if(ValidateEmail(registrationClientEmail.Trim())) {
				this.CurrentView.RemoveKeyboard();
				this.CurrentView.ShowLoadingView("Отправка данных");
				RemoteBusinessService.UpdateClientEmail(registrationClientEmail.Trim(), delegate(bool result) 
				{
					this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.HideLoadingView();});
					if(result) {
						this.CurrentView.ReturnInMainThread(delegate () 
						{
							this.CurrentBlock = Block.Birthday;
							this.CurrentView.ShowBirthdateBlock();
						});
					} else {
						this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
					}
				});
			} else {
				this.CurrentView.ShowSimpleAlert("Неправильный формат email");
				return;
			}
		}

		//Регистрация шаг 4: ввод даты рождения
		private void BirthdayRegistrationStep (string registrationClientBirthdate)
		{
			this.CurrentView.RemoveKeyboard();
			this.CurrentView.ShowLoadingView("Отправка данных");
			// DateTime.Parse uses the current culture and throws FormatException on text it cannot
			// read, before any request is sent.
			RemoteBusinessService.UpdateClientBirthdate(DateTime.Parse(registrationClientBirthdate), delegate(bool result) 
			{
				this.CurrentView.ReturnInMainThread(delegate () { this.CurrentView.HideLoadingView();});
				if(result) {
					this.CurrentView.ReturnInMainThread(delegate () 
					{
						this.CurrentBlock = Block.PrivacyPolicy;
						this.CurrentView.ShowPrivacyPolicyBlock();
					});
				} else {
					this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
				}
			});
		}

		//Регистрация шаг 5: политика конфиденциальности
		private void PPRegistartionStep (bool ppCheckButtonIsChecked)
		{
			this.CurrentView.RemoveKeyboard();
			var alertText = String.Empty;
			if(ClientService.ClientRegStatus == ClientRegStatus.PRIVACY_POLICY) {
				alertText = "Для завершения регистрации необходимо согласиться с политикой конфиденциальности.";
			} else {
				alertText = "Для завершения регистрации необходимо согласиться с политикой конфиденциальности.";
			}
			// An unchecked box stops here with an alert, and no request is made.
			if(!ppCheckButtonIsChecked) {
				this.CurrentView.ShowSimpleAlert(alertText);
				return;
			}

			this.CurrentView.ShowLoadingView("Отправка данных");
			RemoteBusinessService.UpdateClientPrivacyPolicy(delegate(bool result)
			{
				this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.HideLoadingView();});
				if(result) {
					this.CurrentView.ReturnInMainThread(delegate () 
					{
						if(ClientService.ClientRegStatus == ClientRegStatus.PRIVACY_POLICY) {
							//Значит, клиент восстанавливал ПП из личного кабинета и слать ему подтверждения не надо
							this.EndRegistration();
						} else {
							// Ordinary registration continues to the coupon step.
							this.CurrentBlock = Block.Coupon;
							this.CurrentView.ShowCouponBlock();	
						}
					});						
				} else {
					this.CurrentView.ReturnInMainThread(delegate () {this.CurrentView.ShowSimpleAlert("При передаче данных произошла ошибка. Попробуйте повторить позднее.");});
				}
			});
		}

		//Регистрация шаг 6: ввод купона
		public void CouponRegistrationStep (string registrationClientCoupon)
		{
			// An empty coupon sends nothing. Otherwise the update is started with no callback, and
			// EndRegistration runs without waiting for it.
			if(registrationClientCoupon.Length != 0) {
				RemoteBusinessService.UpdateClientCoupon(registrationClientCoupon);
			}
			this.EndRegistration();
		}

		/// <summary>
		/// This is the final hand-off to the view. Notifications are requested first, and the card
		/// screen is then opened unless AfterFinishRegistrationEvent returns true.
		/// </summary>
		private void EndRegistrationEvent () 
		{
			CurrentView.RequestNotifications();

			if(!CurrentView.AfterFinishRegistrationEvent()) {
				CurrentView.GotoCard();
			}
		}

		/// <summary>
		/// Picks the closing alert from the status. Recovery, registration and privacy-policy
		/// completion each show their own message and call EndRegistrationEvent from the alert
		/// callback, while an already REGISTERED status calls it at once.
		/// </summary>
		private void EndRegistration ()
		{
			this.CurrentView.RemoveKeyboard();
			RemoteBusinessService.GetClientInfo();
			if(ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
				this.CurrentView.ShowAlertWithCallback(String.Empty, "Ваша карта была успешно восстановлена!", delegate () {
					this.EndRegistrationEvent();
				});
			} else if(ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
				this.CurrentView.ShowAlertWithCallback("Поздравляем!", "Вы успешно прошли регистрацию, и в скором времени Вам будут начислены приветственные баллы!", delegate () {
					this.EndRegistrationEvent();
				});
			} else if (ClientService.ClientRegStatus == ClientRegStatus.PRIVACY_POLICY) {
				this.CurrentView.ShowAlertWithCallback("Поздравляем!", "Вы успешно закончили регистрацию", delegate () {
					this.EndRegistrationEvent();
				});
			} else if(ClientService.ClientRegStatus == ClientRegStatus.REGISTERED) {
				EndRegistrationEvent();
			}

			// This line must come after the checks above, because they read the previous status.
			// Once it is set, the toggle handler and MoveToCurrentBlock no longer treat the client
			// as mid-flow.
			ClientService.ClientRegStatus = ClientRegStatus.REGISTERED;
		}

		/// <summary>
		/// Submits the current block using the matching view property. RegType has no branch, so
		/// calling this on the start block does nothing.
		/// </summary>
		public void Sequence ()
		{
			if(this.CurrentBlock == Block.Name) {
				NameRegistrationStep(this.CurrentView.Name);
			} else if(this.CurrentBlock == Block.Phone) {
				PhoneRegistrationStep(this.CurrentView.Phone);
			} else if(this.CurrentBlock == Block.ConfirmSMS) {
				SmsRegistrationStep(this.CurrentView.ConfirmSMS);
			} else if(this.CurrentBlock == Block.Email) {
				EmailRegistrationStep(this.CurrentView.Email);
			} else if(this.CurrentBlock == Block.Birthday) {
				BirthdayRegistrationStep(this.CurrentView.Birthday);
			} else if(this.CurrentBlock == Block.PrivacyPolicy) {
				PPRegistartionStep (this.CurrentView.PrivacyPolicy);
			} else if (this.CurrentBlock == Block.Coupon) {
				CouponRegistrationStep (this.CurrentView.Coupon);
			}
		}

		/// <summary>
		/// Shows the stored block without animation, then labels the toggle button for the current
		/// mode. The REGISTERED and PRIVACY_POLICY statuses leave the button as it is.
		/// </summary>
		public void MoveToCurrentBlock ()
		{
			if(this.CurrentBlock == Block.RegType) {
				this.CurrentView.ShowRegTypeBlock(false);
			} else if(this.CurrentBlock == Block.Name) {
				this.CurrentView.ShowNameBlock(false);
			} else if(this.CurrentBlock == Block.Phone) {
				this.CurrentView.ShowPhoneBlock(false);
			} else if(this.CurrentBlock == Block.ConfirmSMS) {
				this.CurrentView.ShowSMSConfirmBlock(false);
			} else if(this.CurrentBlock == Block.Email) {
				this.CurrentView.ShowEmailBlock(false);
			} else if(this.CurrentBlock == Block.Birthday) {
				this.CurrentView.ShowBirthdateBlock(false);
			} else if(this.CurrentBlock == Block.PrivacyPolicy) {
				this.CurrentView.ShowPrivacyPolicyBlock(false);
			} else if(this.CurrentBlock == Block.Coupon) {
				this.CurrentView.ShowCouponBlock(false);
			}
			if(ClientService.ClientRegStatus == ClientRegStatus.IN_PROGRESS) {
				CurrentView.SetRegistrationTypeToButton();
			} else if(ClientService.ClientRegStatus == ClientRegStatus.CARD_CONFIRMATION) {
				CurrentView.SetRecoveryTypeToButton();
			}
		}

		/// <summary>
		/// A static wrapper over CoreUtility.PhoneNumberIsValid.
		/// </summary>
		public static bool ValidatePhone (string phoneField)
		{
			if (!CoreUtility.PhoneNumberIsValid (phoneField)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// EmailIsValid is an instance method, so a new CoreUtility is created on each call.
		/// </summary>
		public static bool ValidateEmail (string emailField)
		{
			var cu = new CoreUtility();
			if(!cu.EmailIsValid(emailField)) {
				return false;
			}

			return true;
		}
	}
}
