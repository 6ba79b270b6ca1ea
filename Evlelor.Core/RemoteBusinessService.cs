/*
 * Sends the mobile client's account, verification, sharing and poll actions to a remote HTTP API
 * as form POSTs, and turns the JSON replies into local ClientService state or caller callbacks.
 * Each public method builds a NameValueCollection, usually starting with the stored ClientId. It
 * appends an endpoint path to MAIN_LINK and calls DoStandartUpdateRequestAsync, which posts
 * through HttpUtil, parses the body with ExtractResponse and hands the JsonObject, or null, to the
 * method's lambda. ExtractResponse returns error replies as well, so each lambda checks the status
 * field itself before changing state or reporting success. ClientRegister alone blocks its caller,
 * polling static fields until its callback has run.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Threading;

using System.Json;

namespace Evlelor.Core
{
    public class RemoteBusinessService
    {
        /// <summary>
        /// Base address for every request. Each endpoint path below begins with a slash and is
        /// joined to this value by plain string concatenation at request time.
        /// </summary>
        public static string MAIN_LINK = "https://mobile-api.example";

        public static string CLIENT_REGISTER_URL = "/action/client/registration.php";
        public static string CLIENT_UPDATE_URL = "/action/client/update.php";

        public static string CLIENT_SOCIAL_NETWORK_SHARE_URL = "/action/client/socialnetworkshare.php";

        public static string CLIENT_RESPONSE_URL = "/action/client/response.php";

        public static string CLIENT_GET_INFO_URL = "/action/client/get.php";
        public static string CLIENT_CONFIRM_SMS = "/action/client/confirmsms.php";
        public static string CLIENT_REQUEST_SMS = "/action/client/requestsms.php";

        public static string CLIENT_CHECK_PHONE = "/action/client/recovery2/check.php";
        public static string CLIENT_REQUEST_RECOVERY_SMS = "/action/client/recovery2/authSMS.php";
        public static string CLIENT_CONFIRM_RECOVERY_SMS = "/action/client/recovery2/restore.php";


        public static string CLIENT_INTERVIEW_ANSWER = "/action/poll/set_answer.php";
        public static string CLIENT_INTERVIEW_END = "/action/poll/end.php";

		#region Синхронные действия для процедуры регистрации клиента

		/// <summary>
		/// Shared between ClientRegister's waiting loop and its request callback. The flag stays
		/// true until the callback's finally block runs. The result field holds the parsed reply,
		/// or null on failure, which the loop reads once it stops.
		/// </summary>
		protected static bool onRegistratingClient = false;
		protected static JsonObject registratingClientResult;

        /// <summary>
        /// Blocks the calling thread until the registration reply has been processed, then reports
        /// the outcome through both onFinish and the return value. The coordinates default to 0
        /// when the caller passes no location.
        /// </summary>
        public static bool ClientRegister(Action<int> onProgress, Action<bool> onFinish, double latitude = 0, double longitude = 0)
        {
            NameValueCollection arguments = new NameValueCollection();

            // The device id is sent only when the platform reports exactly "Android". Every other
            // platform registers without it.
            if(IPlatformUtility.Instance.Platform == "Android")
            {
                arguments.Add("idAndroid", IPlatformUtility.Instance.DeviceId);
            }

            // Invariant culture keeps a dot as the decimal separator. So 55.75 is sent as "55.75"
            // even on a device whose locale would print "55,75".
            arguments.Add("latitude", latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
            arguments.Add("longitude", longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Raised before the request starts so that the callback, however fast, always clears
            // it after this assignment. If it were set afterwards, a quick reply could be
            // overwritten and the loop below would never end.
            onRegistratingClient = true;

            DoStandartUpdateRequestAsync(arguments, MAIN_LINK + CLIENT_REGISTER_URL, (result) =>
            {
                // If reading any field of the reply throws, the catch replaces the result with
                // null. The finally block then records a failed registration before the exception
                // is rethrown.
                try
                {
                    if (result != null)
                    {
                        // The casts assume "info" holds these keys with matching JSON types. The
                        // phone is optional and is copied only when present.
                        ClientService.ClientNumber = (string)result["info"]["clientNumber"];
                        ClientService.ClientId = (int)result["info"]["clientId"];

                        ClientService.ClientName = (string)result["info"]["clientName"];

                        ClientService.ClientStatus = (int)result["info"]["clientStatus"];

                        ClientService.Signature = (string)result["info"]["clientSignature"];

                        if(result["info"].ContainsKey("clientPhone"))
                        {
                            ClientService.ClientPhone = (string)result["info"]["clientPhone"];
                        }

                        // When the server flags noFirstPresent, the local first_present action
                        // gets a usage count of 1. Nothing happens if no such action exists
                        // locally.
                        if (result["info"].ContainsKey("noFirstPresent") && (bool)result["info"]["noFirstPresent"])
                        {
                            Console.WriteLine("no first present");
                            var action = ActionController.GetAction(Action.SpecialType.first_present);
                            if (action!=null)
                            {
                                ActionController.SetActionUsageCount(action.IdAction, 1);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = null;
                    throw ex;
                }
                finally
                {
                    // Runs on success and failure alike. The result is stored before the flag is
                    // cleared, so the loop never reads an older value after it stops.
                    registratingClientResult = result;
                    onRegistratingClient = false;
                }
            });

            // Polls every 100 ms. onProgress receives the total time waited, 100, 200, 300 and so
            // on. The time is counted only when a progress callback is given.
            int recivedTimeMs = 0;
            int tickTimeMs = 100;
            while (onRegistratingClient)
            {
                // Thread.Sleep blocks whichever thread called ClientRegister for the whole wait.
                Thread.Sleep(tickTimeMs);

                if(onProgress != null)
                {
                    recivedTimeMs += tickTimeMs;
                    onProgress(recivedTimeMs);
                }
            }

            // A reply with a non-ok status still counts as success here, provided its info fields
            // could be read. A missing reply or a read error leaves null, which gives false.
            bool isResultOk = registratingClientResult != null;

            if(onFinish != null)
            {
                onFinish(isResultOk);
            }

            return isResultOk;
        }

		#endregion

        #region Работа с данными клиента

        /// <summary>
        /// Refreshes the cached client profile from the server. The lambda changes nothing unless
        /// the reply exists and has status "ok". In that case it copies number, name, status,
        /// balance and SMS permission, takes the phone only if present, and persists everything
        /// with Preferences.Save. The assignments rely on JsonValue's implicit conversions to the
        /// property types.
        /// </summary>
        public static void GetClientInfo()
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
    		nameValueCollection.Add("idClient", ClientService.ClientId.ToString());

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_GET_INFO_URL, (result) =>
            {
                if (result != null && (string)result["status"] == "ok")
                {
                    ClientService.ClientNumber = result["info"]["clientNumber"];
                    ClientService.ClientName = result["info"]["clientName"];
                    ClientService.ClientStatus = result["info"]["clientStatus"];

                    ClientService.ClientBalance = ((int)result["info"]["clientBalance"]);

                    ClientService.AllowSMS = result["info"]["allowSMSInfo"];

                    // The flag is true only for the exact string "1". Any other string gives
                    // false.
                    ClientService.SkipRegistrationForm = (string)result["info"]["skipRegistrationForm"] == "1" ? true : false;

                    if (result["info"].ContainsKey("clientPhone"))
                    {
                        ClientService.ClientPhone = result["info"]["clientPhone"];
                    }

                    Preferences.Save();
                }
            } );
        }

        /// <summary>
        /// The local name changes only after the server confirms with status "ok". The callback, if
        /// any, gets true in that case, and false for no reply or any other status.
        /// </summary>
        public static void UpdateClientName(string name, Action<bool> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
    		nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
    		nameValueCollection.Add("name", name);
            
            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (result) =>
            {
                if (result != null && (string)result["status"] == "ok")
                {
                    ClientService.ClientName = name;
                }

                if (action != null)
                {
                    if (result == null)
                    {
                        action(false);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            } );
		}

        /// <summary>
        /// Sends the configured app version to the update endpoint. The empty callback ignores the
        /// reply.
        /// </summary>
        public static void UpdateClientAppVersion ()
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
			nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
			nameValueCollection.Add("appVersion", App.Configuration.Version.ToString());

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (result) =>
            {
               
            } );
		}

        /// <summary>
        /// Works like UpdateClientName but stores the phone locally on success. RequestSMS and
        /// ConfirmSMS later send this stored ClientPhone, so it has to be set before them.
        /// </summary>
        public static void UpdateClientPhone(string phone, Action<bool> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("phone", phone);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (result) =>
            {
                if (result != null && (string)result["status"] == "ok")
                {
                    ClientService.ClientPhone = phone;
                }

                if (action != null)
                {
                    if (result == null)
                    {
                        action(false);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            } );
        }


        /// <summary>
        /// Unlike name and phone, the email is not kept in ClientService. Only the outcome reaches
        /// the callback, with the same true/false rules as UpdateClientName.
        /// </summary>
        public static void UpdateClientEmail(string email, Action<bool> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("email", email);
            
            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (result) =>
            {
                if (action != null)
                {
                    if (result == null)
                    {
                        action(false);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            } );
        }


        /// <summary>
        /// Sends the coupon, but nothing is done with the reply.
        /// </summary>
        public static void UpdateClientCoupon(string coupon)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("coupon", coupon);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (result) =>
            {
                if (result != null)
                {
                }
            } );
		}

        /// <summary>
        /// Returns true at once, without waiting for or inspecting the server's answer.
        /// </summary>
        public static bool UpdateAndroidDeviceToken(string deviceToken)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("androidDeviceToken", deviceToken);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (obj) =>
            {
                Console.WriteLine();
            } );

            return true;
        }


        /// <summary>
        /// Sends the token under deviceToken rather than androidDeviceToken. The null callback
        /// drops the reply, and true is returned immediately.
        /// </summary>
        public static bool UpdateDeviceToken(string deviceToken)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("deviceToken", deviceToken);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, null);

            return true;
        }

        /// <summary>
        /// Only the date part is sent, formatted as year-month-day. For example, 7 March 1990 at
        /// 14:30 becomes "1990-03-07".
        /// </summary>
        public static void UpdateClientBirthdate(DateTime birthdate, Action<bool> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("birthdate", birthdate.Date.ToString("yyyy-MM-dd"));

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (result) =>
            {
                if (action != null)
                {
                    if (result == null)
                    {
                        action(false);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            } );
        }

        /// <summary>
        /// Always sends allowSMSInfo as "1". On an ok reply the local AllowSMS is set to 1 to
        /// match, and the callback is told the outcome as in UpdateClientName.
        /// </summary>
        public static void UpdateClientPrivacyPolicy(Action<bool> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("allowSMSInfo", "1");

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, (result) =>
            {
                if (result != null && (string)result["status"] == "ok")
                {   
                    ClientService.AllowSMS = 1;
                }

                if (action != null)
                {
                    if (result == null)
                    {
                        action(false);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            } );
        }
		
		
		/// <summary>
		/// Coordinates arrive as already formatted strings and are posted unchanged, unlike
		/// ClientRegister, which formats doubles itself. No reply is awaited.
		/// </summary>
		public static void UpdateClientLocation(string latitude, string longitude)
		{
			NameValueCollection nameValueCollection = new NameValueCollection();
			nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
			nameValueCollection.Add("latitude", latitude);
			nameValueCollection.Add("longitude", longitude);
			
            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_UPDATE_URL, null);
		}
		

		/// <summary>
		/// Sends the phone currently stored in ClientService, so it must already have been set. A
		/// reply whose message is exactly "Too often SMS-request" is reported as success, the same
		/// as status "ok".
		/// </summary>
		public static void RequestSMS(Action<bool> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("phone", ClientService.ClientPhone);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_REQUEST_SMS, (result) =>
            {
                if (result != null)
                {
                    Console.WriteLine(result.ToString());
                }

                if (action != null)
                {
                    if (result == null)
                    {
                        action(false);
                    }
                    else if ((string)result["status"] == "ok" || (string)result["message"] == "Too often SMS-request")
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            } );
		}


        /// <summary>
        /// Confirms the code against the stored ClientPhone and ClientId. Only status "ok" gives
        /// true.
        /// </summary>
        public static void ConfirmSMS(string smsCode, Action<bool> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
    		nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("phone", ClientService.ClientPhone);
    		nameValueCollection.Add("smsCode", smsCode);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_CONFIRM_SMS, (result) =>
            {
                if (action != null)
                {
                    if (result == null)
                    {
                        action(false);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(true);
                    }
                    else
                    {
                        action(false);
                    }
                }
            } );
        }

        #endregion

        #region Взаимодействие с социальными сетиями

        public enum SocialNetworkShareType
        {
            Application,
            News
        }

        public enum SocialNetworkName
        {
            Facebook,
            VK
        }

        /// <summary>
        /// Enum values are sent by name, for example network "VK" and objectType "News". objectId
        /// is added only when a value is given.
        /// </summary>
        public static void SocialNetworkShare(SocialNetworkName network, SocialNetworkShareType objectType, int? objectId = null)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("network", network.ToString());
            nameValueCollection.Add("objectType", objectType.ToString());

            if (objectId != null)
            {
                nameValueCollection.Add("objectId", objectId.ToString());
            }

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_SOCIAL_NETWORK_SHARE_URL, null);
        }

        #endregion

        /// <summary>
        /// Posts a grade for the given log entry. The reply is not inspected.
        /// </summary>
        public static void ClientResponse(int idLog, int grade)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("idLog", idLog.ToString());
            nameValueCollection.Add("grade", grade.ToString());

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_RESPONSE_URL, null);
        }

		




        #region Работа с новой системой восстановления аккаунта по SMS

        public enum CheckPhoneResult
        {
            OK,
            NOT_FOUND,
            ERROR
        }

        /// <summary>
        /// Maps the reply to three outcomes. A null reply gives ERROR and status "ok" gives OK.
        /// Otherwise the message text is compared, and only the one known not-found text gives
        /// NOT_FOUND; anything else gives ERROR.
        /// </summary>
        public static void CheckPhone(string phone, Action<CheckPhoneResult> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("phone", phone);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_CHECK_PHONE, (result) =>
            {
                if (action != null)
                {
                    if (result == null)
                    {
                        action(CheckPhoneResult.ERROR);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(CheckPhoneResult.OK);
                    }
                    else
                    {
                        // The comparison is exact and case-sensitive. This text spells "Client"
                        // with a capital C, while RequestRecoverySMS compares against a lowercase
                        // "client".
                        if ((string)result["message"] == "The Client with confirmed phone not found")
                        {
                            action(CheckPhoneResult.NOT_FOUND);
                        }
                        else
                        {
                            action(CheckPhoneResult.ERROR);
                        }
                    }
                }
            } );
        }

        public enum RequestRecoverySMSResult
        {
            OK,
            NOT_FOUND,
            ERROR,
            ERROR_SENDING
        }

        /// <summary>
        /// Uses the same mapping scheme as CheckPhone, with one extra message-driven outcome,
        /// ERROR_SENDING, for a failed SMS dispatch.
        /// </summary>
        public static void RequestRecoverySMS(string phone, Action<RequestRecoverySMSResult> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("phone", phone);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_REQUEST_RECOVERY_SMS, (result) =>
            {
                if (action != null)
                {
                    if (result == null)
                    {
                        action(RequestRecoverySMSResult.ERROR);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(RequestRecoverySMSResult.OK);
                    }
                    else
                    {
                        if ((string)result["message"] == "The client with confirmed phone not found")
                        {
                            action(RequestRecoverySMSResult.NOT_FOUND);
                        }
                        else if ((string)result["message"] == "Error sms sending")
                        {
                            action(RequestRecoverySMSResult.ERROR_SENDING);
                        }
                        else
                        {
                            action(RequestRecoverySMSResult.ERROR);
                        }
                    }
                }
            } );
        }

        public enum ConfirmRecoverySMSResult
        {
            OK,
            ERROR,
            NEW_CLIENT_NOT_FOUND,
            OLD_CLIENT_NOT_FOUND,
            INVALID_CODE,
            CODE_EXPIRED,
            MANY_ATTEMPTS
        }

        /// <summary>
        /// The code is checked together with the current ClientId only; unlike CheckPhone and
        /// RequestRecoverySMS, no phone is sent. Each known failure message maps to its own enum
        /// value.
        /// </summary>
        public static void ConfirmRecoverySMS(string smsCode, Action<ConfirmRecoverySMSResult> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("smsCode", smsCode);

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_CONFIRM_RECOVERY_SMS, (result) =>
            {
                if (action != null)
                {
                    if (result == null)
                    {
                        action(ConfirmRecoverySMSResult.ERROR);
                    }
                    else if ((string)result["status"] == "ok")
                    {
                        action(ConfirmRecoverySMSResult.OK);
                    }
                    else
                    {
                        // Five exact message texts are recognised. Any other wording falls through
                        // to the generic ERROR.
                        if ((string)result["message"] == "The new client not found")
                        {
                            action(ConfirmRecoverySMSResult.NEW_CLIENT_NOT_FOUND);
                        }
                        else if ((string)result["message"] == "The recoverable client not found")
                        {
                            action(ConfirmRecoverySMSResult.OLD_CLIENT_NOT_FOUND);
                        }
                        else if ((string)result["message"] == "Invalid recovery code")
                        {
                            action(ConfirmRecoverySMSResult.INVALID_CODE);
                        }
                        else if ((string)result["message"] == "Life time of the recovery code expired")
                        {
                            action(ConfirmRecoverySMSResult.CODE_EXPIRED);
                        }
                        else if ((string)result["message"] == "Too many attempts")
                        {
                            action(ConfirmRecoverySMSResult.MANY_ATTEMPTS);
                        }
                        else
                        {
                            action(ConfirmRecoverySMSResult.ERROR);
                        }
                    }
                }
            } );
        }


        #endregion
        
        #region Работа с образом голосования

        /// <summary>
        /// The caller's callback is passed straight through. It therefore receives the raw parsed
        /// reply, or null, and must check the status itself.
        /// </summary>
        public static void UploadAnswer(int idQuestion, int idAnswer, Action<JsonObject> action)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("idQuestion", idQuestion.ToString());
            nameValueCollection.Add("idAnswer", idAnswer.ToString());

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_INTERVIEW_ANSWER, action);
        }

        /// <summary>
        /// The interview id is posted under the key idPoll. The reply is dropped.
        /// </summary>
        public static void EndInterview(int idInterview)
        {
            NameValueCollection nameValueCollection = new NameValueCollection();
            nameValueCollection.Add("idClient", ClientService.ClientId.ToString());
            nameValueCollection.Add("idPoll", idInterview.ToString());

            DoStandartUpdateRequestAsync(nameValueCollection, MAIN_LINK + CLIENT_INTERVIEW_END, null);
        }

        #endregion


        #region HTTP общие функции

        /// <summary>
        /// Асинхронное выполнение запроса.
        /// Не гарантировано возвращение результата если экзекьютор не дождется выполнения операции.
        /// </summary>
        /// <param name="nameValueCollection">Параметры запроса</param>
        /// <param name="url">Адрес запроса</param>
        /// <param name="callBack">Метод, вызываемый после отработки запроса</param>
		protected static void DoStandartUpdateRequestAsync(NameValueCollection nameValueCollection, string url, Action<JsonObject> callBack)
		{
            // Only development builds log the target URL.
            if (App.Configuration.CONFIGURATION_MODE == App.ConfigurationMode.DEVELOPMENT)
            {
                Console.WriteLine("StandartUpdateRequestAsync to " + url);
            }

            // ExtractResponse runs with error pop-ups turned off. The finally block runs the
            // callback once per response handled here, passing null when extraction threw; that
            // exception is rethrown after the callback has run. A null callback is allowed and
            // simply skipped.
            HttpUtil.PostAsync(url, nameValueCollection, (response) =>
            {
                JsonObject result = null;

                try
                {
                    result = ExtractResponse(response, false);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (callBack != null)
                    {
                        callBack(result);
                    }
                }
            });
		}

        /// <summary>
        /// Синхронное выполнение запроса.
        /// Не использовать в основном контексте приложения, так как производит ожидание результата и тем самым замораживает приложение.
        /// </summary>
        /// <param name="nameValueCollection">Параметры запроса</param>
        /// <param name="url">Адрес запроса</param>
		protected static JsonObject DoStandartUpdateRequest(NameValueCollection nameValueCollection, string url)
        {
            // Waits for HttpUtil.Post to return the body, then parses it the same way as the
            // asynchronous path, also without error pop-ups.
            byte[] response = HttpUtil.Post(url, nameValueCollection);

            return ExtractResponse(response, false);
        }

        /// <summary>
        /// Turns a raw response body into a JsonObject. No body gives null. Otherwise the text is
        /// decoded as UTF-8 and parsed, and a body that is not a JSON object makes the cast throw
        /// to the caller. Replies with a status other than "ok" are still returned, so callers must
        /// test the status themselves. showErrorMessage only decides whether a failure also raises
        /// a user message through EventsHandler, and every call in this class passes false.
        /// </summary>
        protected static JsonObject ExtractResponse(byte[] response, bool showErrorMessage)
		{
			if(response != null)
			{
				if (App.Configuration.CONFIGURATION_MODE == App.ConfigurationMode.DEVELOPMENT)
				{
					Console.Out.WriteLine("response: " + Encoding.UTF8.GetString(response, 0, response.Length));
				}
                

				
				string serverResponse = Encoding.UTF8.GetString(response, 0, response.Length);

                JsonObject resultJSON = null;

                if (serverResponse != null)
                {
                    resultJSON = (JsonObject)JsonObject.Parse(serverResponse);

                    JsonValue status = resultJSON["status"];

                    // A successful reply that carries a non-empty message is shown to the user as
                    // a success notice, whatever the value of showErrorMessage.
                    if ((string)status == "ok")
                    {
                        if (resultJSON.ContainsKey("message") && resultJSON["message"] != null && (string)resultJSON["message"] != string.Empty)
                        {
                            EventsHandler.ReachedOnRiseMessage(null, "Действие выполнено", resultJSON["message"]);
                        }
                    }
                    else
                    {

                        if (App.Configuration.CONFIGURATION_MODE == App.ConfigurationMode.DEVELOPMENT)
                        {
                            Console.WriteLine(resultJSON["message"].ToString());
                        }
                        if (showErrorMessage)
                        {
                            EventsHandler.ReachedOnRiseMessage(null, "Ошибка", resultJSON["message"]);
                        }

                        return resultJSON;
                    }
                }
                else
                {
                    if (showErrorMessage)
                    {
                        EventsHandler.ReachedOnRiseMessage(null, "Ошибка", "Нет подключения к Интернет или сервер не доступен");
                    }

                    return resultJSON;
                }

                return resultJSON;
			}
			else
            {
                if (showErrorMessage)
                {
                    EventsHandler.ReachedOnRiseMessage(null, "Ошибка", "Нет подключения к Интернет или сервер не доступен");
                }

                return null;
			}
		}

        #endregion
    }
}
