/*
 * Defines numbered client field identifiers, plus the registration statuses that
 * RegistrationSequence reads and writes through ClientService.ClientRegStatus.
 */
namespace Evlelor.Core
{
	public enum ClientFields
	{
		SIGNATURE = 0,
		NAME = 1,
		NUMBER = 2,
		ID = 3,
		BALANCE = 4,
		STATUS = 5,
		APP_START_COUNT = 6,
		DEVICE_TOKEN = 7,
		PHONE = 8,
		REG_STEP = 9,
		ALLOW_SMS = 10,
		SKIP_REGISTRATION_FORM = 11
	}

	public enum ClientRegStatus {
		REGISTERED = 0,
		IN_PROGRESS = 1,
		CARD_CONFIRMATION = 2,
		PRIVACY_POLICY = 3
	}
}
