/*
 * Restores the app database by copying a bundled asset over the file DB_NAME in the app's personal
 * folder. The folder and an empty file are created first if missing; then the copy overwrites the
 * file in 1024-byte chunks. On success the file is marked to skip backup, the "DBUpdateInProcess"
 * setting is set to false and the method returns true; any failure is logged and returns false.
 */
namespace Evlelor.Core
{
    using System;
    using System.IO;
    using Evlelor.Core.PlatformUtilities;

    public class PlatformDBManager
    {
        public static bool RestoreDB(string DB_NAME)
        {
            try
            {
                string appDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string targetFilePath = Path.Combine(appDirectory, DB_NAME);
                if (!File.Exists(targetFilePath))
                {
                    FileInfo file = new FileInfo(targetFilePath);
                    // DB_NAME may contain a folder part, and the FileStream below fails if that
                    // folder does not exist.
                    DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(targetFilePath));
                    if (!directory.Exists)
                    {
                        directory.Create();
                    }
                    if (!file.Exists)
                    {
                        file.Create().Dispose();
                    }
                }
                Stream input = null;
                FileStream fileStream = null;
                try
                {
                    // FileMode.Create truncates the file, so an existing database is fully
                    // replaced rather than partly overwritten.
                    fileStream = new FileStream(targetFilePath, FileMode.Create);
                    input = PlatformUtility.context.Resources.Assets.Open("backup_db3.png");
                    byte[] buffer = new byte[1024];

                    int length = 0;
                    // Read returns 0 at the end of the asset, which ends the copy; a short last
                    // chunk is written with its real length.
                    while ((length = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fileStream.Write(buffer, 0, length);
                    }
                }
                catch (Java.IO.IOException ioException)
                {
                    Console.WriteLine(ioException.Message);
                    Console.WriteLine(ioException.StackTrace);
                    // The finally block still closes both streams before false is returned.
                    return false;
                }
                finally
                {
                    if (input != null)
                    {
                        input.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }

                // Reached only after a full copy, so a failed restore leaves the
                // "DBUpdateInProcess" flag unchanged.
                IPlatformUtility.Instance.SetSkipBackupAttribute(targetFilePath);
                IPlatformUtility.Instance.SaveDefaultBool("DBUpdateInProcess", false);
                return true;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                Console.WriteLine(exception.StackTrace);
                return false;
            }
        }
    }
}
