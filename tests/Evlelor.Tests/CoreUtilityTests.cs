/*
 * Checks the static CoreUtility helpers and its instance email check on plain inputs, with no
 * platform or database setup.
 */
using Evlelor.Core;
using Xunit;

namespace Evlelor.Tests
{
	// [C17] CoreUtility: phone formatting as typed, phone and email checks, prices and numbers.
	public class CoreUtilityTests
	{
		[Fact]
		public void PhoneIsFormattedAsItIsTypedOneCharacterAtATime ()
		{
			string field = string.Empty;
			// Each digit is appended to the last formatted text and reformatted, as on each
			// keystroke in a field, so ten digits end as a full +7 number.
			foreach (char c in "9161234567") {
				field = CoreUtility.FormatPhoneNumber (field + c);
			}
			Assert.Equal ("+7 (916) 123-45-67", field);
			Assert.True (CoreUtility.PhoneNumberIsValid (field));
		}

		[Fact]
		public void PhoneCheckRefusesIncompleteAndMissingNumbers ()
		{
			Assert.False (CoreUtility.PhoneNumberIsValid ("+7 (916) 123-45-6"));
			// An unformatted number with a leading 8 is refused. Only the formatted +7 form
			// passes.
			Assert.False (CoreUtility.PhoneNumberIsValid ("89161234567"));
			Assert.False (CoreUtility.PhoneNumberIsValid (null));
		}

		[Fact]
		public void EmailCheckTellsGoodFromBadAddresses ()
		{
			var utility = new CoreUtility ();
			Assert.True (utility.EmailIsValid ("ivan.petrov@example.ru"));
			Assert.False (utility.EmailIsValid ("ivan.petrov@"));
			Assert.False (utility.EmailIsValid (string.Empty));
		}

		[Fact]
		public void PricesAreFormattedAndNumbersParsedWithAComma ()
		{
			// The expected text uses the current culture's separators.
			Assert.Equal (string.Format ("{0:#,###,###,##0.00} руб.", 1234.5), CoreUtility.GetFormatedPrice (1234.5));
			Assert.Equal (12.75, CoreUtility.GetDoubleFromString ("12,75"));
			// Text that does not parse gives 0.
			Assert.Equal (0, CoreUtility.GetDoubleFromString ("abc"));
		}
	}
}
