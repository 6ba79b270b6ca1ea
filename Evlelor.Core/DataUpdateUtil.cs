/*
 * Runs a SyncParser import for the current client and compares the db_version constant read before
 * and after it. When the version changed and DBManager.CheckDBIntegrity reports false, it sets the
 * stored db_version to '0' and imports a second time.
 */
namespace Evlelor.Core
{
    public class DataUpdateUtil
    {
        public DataUpdateUtil()
        {
        }

        public static void UpdateData()
        {
            string currentVersion = Constants.GetStringConstant("db_version");

            SyncParser syncParser = new SyncParser();

            syncParser.Import(ClientService.ClientId);

            string updatedVersion = Constants.GetStringConstant("db_version");
            if (currentVersion != updatedVersion && !DBManager.CheckDBIntegrity())
            {
                //Try to inport old data
                currentVersion = "0";
                DBManager.Execute("UPDATE constants SET `value` = '0' WHERE `key`='db_version'");

                syncParser.Import(ClientService.ClientId);

                if (!DBManager.CheckDBIntegrity())
                {
                    return;
                }
            }
        }
    }
}
