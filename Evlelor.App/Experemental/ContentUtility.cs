/*
 * Copies bundled assets out of the app package into the personal folder, and can post the local
 * database file to a server. Image files under the Content/img asset folder are copied to an img
 * subfolder, and the database restore is handed to the platform utility. Both steps run inside one
 * try block, so a failure is only logged. Init must run first for the upload to happen: when the
 * upload mode flag is set, it uploads the database after every finished data update.
 */
using System;
using Android.Content.Res;
using System.IO;
using System.Net;
using System.Collections.Generic;

namespace Evlelor.App.Experemental
{
	public static class ContentUtility
	{
		public static void Init()
		{
			if (Configuration.UPLOAD_DB_MODE)
			{
				Core.EventsHandler.OnDataUpdateFinished += (sender, e) => 
				{
					UploadPrebuildDB();
				};
			}
		}

		public static void RestoreBundleContent()
		{
			try
			{
				RestoreFolderContent("img", ".jpg");
				Core.IPlatformUtility.Instance.RestoreDB("app.db3");
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}

		public static void UploadPrebuildDB()
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string fileFullName = Path.Combine(folder, "app.db3");

			// The read runs before the try block, so a missing or unreadable database file throws
			// to the caller instead of being logged.
			byte[] bytesToUpload = File.ReadAllBytes(fileFullName);

			try
			{
				using (var client = new WebClient())
				{
					Console.WriteLine("Upload DB to " + UPLOAD_DB_TO_SERVER);
					client.UploadData(UPLOAD_DB_TO_SERVER, bytesToUpload);
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				Console.WriteLine(ex.StackTrace);
			}

		}

		private static void RestoreFolderContent(string targetFolder, string extension)
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// CreateDirectory does nothing if the folder already exists, but it must run before
			// File.Open can create files inside it.
			Directory.CreateDirectory(Path.Combine(folder, targetFolder));

			string [] srcFilesList = Core.PlatformUtilities.PlatformUtility.context.Assets.List("Content/" + targetFolder);
			foreach (string file in srcFilesList)
			{

				using (var stream = Core.PlatformUtilities.PlatformUtility.context.Assets.Open("Content/" + targetFolder + "/" + file))
				{
					Console.WriteLine("file = " + file);
					var fileName = Path.GetFileName(file);

					// FileMode.Create overwrites any file already there, so a restore replaces
					// earlier copies.
					string newFilePath = Path.Combine(folder, targetFolder + "/" + fileName);
					Console.WriteLine("restoring " + newFilePath);

					using (FileStream outStream = File.Open(newFilePath, FileMode.Create))
					{
						byte[] buffer = new byte[4096];
						int size;
						// Read returns 0 only at the end of the asset stream, and the data is
						// copied in chunks of up to 4096 bytes.
						while ((size = stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							outStream.Write(buffer, 0, size);
						}
					}
				}

			}
		}

		/// <summary>
		/// This value is built once, when the type is initialized, from Configuration.MAIN_LINK.
		/// </summary>
		public static string UPLOAD_DB_TO_SERVER = Configuration.MAIN_LINK + "/action/util/postdb.php";
	}
}
