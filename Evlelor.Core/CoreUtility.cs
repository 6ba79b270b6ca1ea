/*
 * Static helpers for money text, culture-independent number parsing, e-mail checks and a
 * step-by-step phone mask. EmailIsValid is the only instance method, because it and its
 * DomainMapper callback share the invalid field during one call; the static helpers keep no state.
 * FormatPhoneNumber is meant to be called again on growing input, and its complete 18-character
 * result fits the pattern PhoneNumberIsValid checks.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Evlelor.Core
{
    public class CoreUtility
    {
        public CoreUtility()
        {
            
        }

        /// <summary>
        /// The pattern groups thousands and always shows two decimals, with separators taken from
        /// the current culture; for example 1234567.5 gives "1,234,567.50" plus the fixed suffix
        /// under an invariant-style culture.
        /// </summary>
        public static string GetFormatedPrice(double price)
        {
            return string.Format("{0:#,###,###,##0.00} руб.", price);
        }

        /// <summary>
        /// Convert string to double using invariant culture (so decimal provider will be '.')
        /// </summary>
        /// <param name="stringDouble"></param>
        /// <returns></returns>
        public static double GetDoubleFromString(string stringDouble)
        {
            // Commas become dots before parsing, so "12,5" and "12.5" both give 12.5, but
            // "1,234.5" turns into "1.234.5", fails, is logged and gives 0. Null input also gives
            // 0, so 0 can't tell a failed parse from a real zero.
            double res = 0;
            if (stringDouble != null)
            {
                try
                {
                    res = Double.Parse(stringDouble.Replace(",", "."), CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }

            return res;
        }

        #region Email Validation
        /// <summary>
        /// DomainMapper sets this when the domain can't be converted to ASCII, and EmailIsValid
        /// reads it after the replace; it's reset at the start of each check.
        /// </summary>
        bool invalid = false;

        public bool EmailIsValid(string strIn)
        {
            invalid = false;
            if (String.IsNullOrEmpty(strIn))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            try
            {
                // The pattern matches from the first '@' to the end, so only the text after that
                // '@' goes through IdnMapping; the 200 ms limit turns a runaway match into a false
                // result.
                strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }

            if (invalid)
                return false;

            // Return true if strIn is in valid e-mail format.
            try
            {
                // The local part is either a quoted string or starts and ends with a letter or
                // digit with no two dots in a row; the domain is either a bracketed four-number
                // address or dotted labels ending in a label of 2 to 24 characters.
                return Regex.IsMatch(strIn,
                      @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                      RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                // Group 1 is the '@' itself, so the unchanged domain is returned after it, and the
                // flag makes EmailIsValid return false.
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }
        #endregion

        /// <summary>
        /// Each call adds only the punctuation missing for the current length, building toward the
        /// mask "+7 (XXX) XXX-XX-XX" of 18 characters. Null or empty input becomes "+7 (".
        /// </summary>
        public static string FormatPhoneNumber(string number)
        {
            if (number == null || number == string.Empty)
            {
                number = "+7 (";
            } 
            else if (number.Length < 7)
            {
                // Under 7 characters the prefix "+7 (" is forced into positions 0 to 3 one
                // character at a time; for example "9" becomes "+9", "+79", "+7 9" and finally "+7
                // (9".
                if (number.ToCharArray()[0] != '+')
                {
                    number = "+" + number;
                }
                if (number.Length > 1 && number.ToCharArray()[1] != '7')
                {
                    number = number.Substring(0, 1) + "7" + number.Substring(1, number.Length - 1);
                }
                if (number.Length > 2 && number.ToCharArray()[2] != ' ')
                {
                    number = number.Substring(0, 2) + " " + number.Substring(2, number.Length - 2);
                }
                if (number.Length > 3 && number.ToCharArray()[3] != '(')
                {
                    number = number.Substring(0, 3) + "(" + number.Substring(3, number.Length - 3);
                }
            } 
            else if (number.Length == 7)
            {
                // At exactly 7 characters the area digits are complete, so "+7 (123" becomes "+7
                // (123) ".
                number += ") ";
            } 
            else if (number.Length < 12)
            {
                // Lengths 8 to 11 get ')' at index 7 and a space at index 8 if missing; "+7 (1234"
                // becomes "+7 (123) 4".
                if (number.Length > 7 && number.ToCharArray()[7] != ')')
                {
                    number = number.Substring(0, 7) + ")" + number.Substring(7, number.Length - 7);
                }
                if (number.Length > 8 && number.ToCharArray()[8] != ' ')
                {
                    number = number.Substring(0, 8) + " " + number.Substring(8, number.Length - 8);
                }
            } 
            else if (number.Length == 12)
            {
                // At 12 characters the first dash is appended; lengths 13 and 14 get it inserted
                // at index 12 instead.
                number += "-";
            } 
            else if (number.Length < 15)
            {
                if (number.Length > 12 && number.ToCharArray()[12] != '-')
                {
                    number = number.Substring(0, 12) + "-" + number.Substring(12, number.Length - 12);
                }
            }            
            else if (number.Length == 15)
            {
                // At 15 characters the second dash is appended; lengths 16 to 18 get it inserted
                // at index 15.
                number += "-";
            } 
            else if (number.Length <= 18 && number.Length > 15)
            {
                if (number.ToCharArray()[15] != '-')
                {
                    number = number.Substring(0, 15) + "-" + number.Substring(15, number.Length - 15);
                }
            }

            // An insertion can push the text past the mask, e.g. an 18-character input lacking the
            // dash at index 15 becomes 19, so everything after 18 characters is cut.
            if (number.Length > 18)
            {
                number = number.Substring(0, 18);
            }


            Console.WriteLine(number);

            return number;
        }

        public static bool PhoneNumberIsValid(string number)
        {
            if(number == null){
                return false;
            }

            // Accepts an optional '+', one digit, a space, three digits in parentheses, a space,
            // then 3-2-2 digits joined by dashes, so "+7 (123) 456-78-90" and "7 (123) 456-78-90"
            // both pass, while partial or padded text fails.
            var br = new Regex(@"^\+?\d{1} \(\d{3}\) \d{3}-\d{2}-\d{2}$");
            
            if (br.IsMatch(number))
            { 
                return true;
            }

            return false;
        }
    }
}
