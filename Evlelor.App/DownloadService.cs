/*
 * Downloads a document from a URL into a pdf folder under the personal folder. The file is named
 * by the URL's hash, so a later call for the same URL returns the saved file without using the
 * network. Returns the local path, or an empty string for a null URL or a failed download.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Evlelor.App
{
	public static class DownloadService
	{
		public static string DownloadPDFDocument(string documentURL)
		{			
			if(documentURL == null)
				return string.Empty;
			
			// Unescaping %20 before escaping makes both forms give the same URL and file name:
			// "a%20b c" becomes "a b c" and then "a%20b%20c".
			documentURL = Uri.EscapeUriString(documentURL.Replace("%20", " "));
				
			string localDocumentFilename = (documentURL.GetHashCode()) + ".pdf";
			
			string documentsPath = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);
			Directory.CreateDirectory(Path.Combine(documentsPath, "pdf"));
			
			string localDocumentPath = Path.Combine(documentsPath, "pdf/"+localDocumentFilename);
			
			if(File.Exists(localDocumentPath))
				return localDocumentPath;
			
			WebClient wc = new WebClient();
			wc.Encoding = Encoding.UTF8;
			
			Console.WriteLine("download "+documentURL);
			
			try 
			{
				var downloadedData = wc.DownloadData(documentURL);
				if(downloadedData != null)
				{
					Java.IO.File file = new Java.IO.File(localDocumentPath);
					
			        if(!file.Exists()) 
			        {
			            file.CreateNewFile(); 
			        }
					
					Java.IO.FileOutputStream file_stream = new Java.IO.FileOutputStream(file);
					file_stream.Write(downloadedData);
					file_stream.Close();
				}
			} 
			catch(Exception e) 
			{
				Console.WriteLine(e);
				// The partial file is removed so that the cache check above does not return it on
				// a later call.
				File.Delete(localDocumentPath);
				return string.Empty;
			}
			
			return localDocumentPath;
		}
	}
}
