/*
 * Supplies the display text for the registration form by key. A value from the Constants store
 * takes priority, and otherwise a built-in Russian default is returned. The registration sequence
 * uses it to fetch the privacy policy text.
 */
using System;
using System.Collections.Generic;

namespace Evlelor.Core
{
	public class DatabaseLabelMapping
	{
		private static Dictionary<string, int> menu_name_to_category_id = null;

		public DatabaseLabelMapping ()
		{
		}

		/// <summary>
		/// Looks up the key with Constants.GetStringConstant first. The switch below supplies a
		/// hard-coded label only when that lookup returns null, so a stored empty string is
		/// returned as it is rather than being replaced by the default.
		/// </summary>
		public static string GetLabelForRegistrationForm (string key)
		{
			var dbConstantValue = Constants.GetStringConstant(key);
			if(dbConstantValue != null) {
				// The verbatim pattern is the three characters backslash, backslash, n. Stored
				// text such as A\\nB, with those three literal characters between A and B, comes
				// back with a real line break between A and B.
				return dbConstantValue.Replace(@"\\n","\n");
			}

			switch(key) {
			case "label_regview_title": return "Регистрация";
			case "label_regview_disclaimer": return "Для того, чтобы получить приветственные баллы и тратить их на покупки, необходимо пройти процедуру регистрации";
			case "label_regview_startreg": return "НАЧАТЬ РЕГИСТРАЦИЮ";
			case "label_regview_startrecoverycard": return "ВОССТАНОВИТЬ КАРТУ";
			case "label_regview_stepname": return "Шаг 1 из 6\nВаши имя и фамилия"; 
			case "label_regview_recoverycard": return "У меня уже есть карта и я хочу ее восстановить";
			case "label_regview_recoverycard_new": return "Зарегистрировать новую карту";
			case "label_regview_phone": return "Шаг 2 из 6\nВаш телефон";

			case "label_regview_phone_recovery": return "Шаг 1 из 2\nВаш телефон";
			case "label_regview_phoneconfirm_recovery": return "Шаг 2 из 2\nВам отправлен код в виде SMS, введите его для восстановления карты";

			case "label_regview_phoneconfirm": return "Шаг 2 из 6\nВам отправлено SMS с кодом.\nВведите полученный код.";
			case "label_regview_email": return "Шаг 3 из 6\nВаш email";
			case "label_regview_birthdate": return " Шаг 4 из 6\nДата Вашего рождения";
			case "label_regview_pp_pp": return "Политика конфиденциальности";
			case "label_regview_pp": return "Шаг 5 из 6\nПолитика конфиденциальности";
			case "label_regview_pp_button": return "Политика конфиденциальности";
			case "label_regview_ppchecklabel": return "Даю согласие на обработку персональных данных и получение информации об акциях и скидках";
			case "label_regview_coupon": return "Последний шаг\nУ вас есть купон для получения дополнительных баллов?";
			case "regview_pp_text": return "Настоящим я даю разрешение ЗАО «Северный Ветер» обрабатывать мои персональные данные: имя, номер мобильного телефона, адрес электронной почты.\n\nТакже я разрешаю ЗАО «Северный Ветер» в целях информирования о товарах, работах, услугах осуществлять обработку вышеперечисленных персональных данных и направлять на указанный мною адрес электронной почты и/или на номер мобильного телефона рекламу и информацию о товарах, работах, услугах ЗАО «Северный Ветер» и его партнеров.\n\nСогласие может быть отозвано мною в любой момент путем направления письменного уведомления по адресу ЗАО «Северный Ветер».";
			// Unknown keys yield an empty string rather than null, so callers can display the
			// result without a null check.
			default: return String.Empty;
			}
		}
	}
}
