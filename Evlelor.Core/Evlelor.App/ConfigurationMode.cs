/*
 * Lists the app's three run modes: development, production, content upload.
 */
namespace Evlelor.App
{

	public enum ConfigurationMode
	{
		DEVELOPMENT = 0,
		PRODUCTION = 1,
		UPLOAD_CONTENT_MODE = 2
	}

}
