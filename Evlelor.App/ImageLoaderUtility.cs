/*
 * Queues image URLs, downloads them with a small pool of HttpClient instances and saves the bytes
 * under an "img" folder in the user's Personal folder, reporting each outcome through static
 * events. Start creates the clients and launches a background polling loop; Add and Remove only
 * edit the shared queue, which the loop drains from the front. The queue and the URL-to-client map
 * are shared state guarded by collectionsSemaphore, while file checks and writes pass through
 * fileSemaphore. Every event passes a null sender and only the file-name part of the URL, so a URL
 * ending in /pics/cat.png reports "cat.png".
 */
namespace Evlelor.App
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net.Http;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Threading;

	public class ImageLoaderUtility
	{
		public static event EventHandler<string> ImageDownloaded;
		public static event EventHandler<string> ImageRestoredFromFileSystem;
		public static event EventHandler<string> ImageDownloadingException;
		public static event EventHandler<string> ImageDownloadingCancelled;

		/// <summary>
		/// Filled by Init; a client counts as busy while it appears as a value in urlToDownloader.
		/// </summary>
		private static List<HttpClient> downloaders;
		private static int downloadersCount = 3;

		private enum State
		{
			NOT_STARTED,
			STARTED
		}

		/// <summary>
		/// Set once by Start and never reset, so any later call to Start returns without doing
		/// anything.
		/// </summary>
		private static State currentState = State.NOT_STARTED;
		private static int Delay = 100;
		/// <summary>
		/// Add inserts at the front and the loop takes from the front, so the most recently added
		/// URL is fetched first.
		/// </summary>
		private static LinkedList<string> urslList = new LinkedList<string>();
		/// <summary>
		/// Holds each URL currently being fetched and its client; its count is compared with
		/// downloadersCount to find a free slot.
		/// </summary>
		private static Dictionary<string, HttpClient> urlToDownloader = new Dictionary<string, HttpClient>();
		private static Action ev;
		/// <summary>
		/// A count of one makes this an async lock over both urslList and urlToDownloader.
		/// </summary>
		private static SemaphoreSlim collectionsSemaphore = new SemaphoreSlim(1);
		/// <summary>
		/// Allows up to ten existence checks, writes or deletes to run at once.
		/// </summary>
		private static SemaphoreSlim fileSemaphore = new SemaphoreSlim(10);


		public ImageLoaderUtility()
		{
		}

		/// <summary>
		/// Init must run before the loop, because the loop picks clients from the downloaders list.
		/// </summary>
		public static void Start()
		{
			if (ImageLoaderUtility.currentState == ImageLoaderUtility.State.NOT_STARTED)
			{
				ImageLoaderUtility.currentState = ImageLoaderUtility.State.STARTED;
				Init();
			}
			else
				return;
			new Task(async () =>
				{
					InternalStart();
				}).Start();
		}

		/// <summary>
		/// If the file is already on disk, only the restored event is raised; otherwise the URL is
		/// queued once, since the Contains check skips duplicates. Being async void, callers cannot
		/// await it.
		/// </summary>
		public static async void Add(string imageURL)
		{
			if (string.IsNullOrEmpty(imageURL))
				return;
			
			var imgExist = await Exists(imageURL);
			if (imgExist)
			{
				if (ImageRestoredFromFileSystem != null) 
				{
					var imageName = Path.GetFileName(imageURL);
					ImageRestoredFromFileSystem(null, imageName);
				}
					
			}
			else
			{
				Console.WriteLine("image add to queue: "+imageURL);
				await ImageLoaderUtility.collectionsSemaphore.WaitAsync();
				if (!ImageLoaderUtility.urslList.Contains(imageURL))
					ImageLoaderUtility.urslList.AddFirst(imageURL);
				ImageLoaderUtility.collectionsSemaphore.Release();
			
			}
		}

		/// <summary>
		/// The map lookup is reached only when the URL is also still queued, for example after Add
		/// queued it again while an earlier download was running. CancelPendingRequests stops every
		/// request on that client.
		/// </summary>
		public static async void Remove(string imageURL)
		{

			if (string.IsNullOrEmpty(imageURL))
				return;

			await ImageLoaderUtility.collectionsSemaphore.WaitAsync();
			var urlHasInlist = ImageLoaderUtility.urslList.Contains(imageURL);
			if (urlHasInlist)
			{
				Console.WriteLine("remove from queue: "+imageURL);
				ImageLoaderUtility.urslList.Remove(imageURL);
				if (ImageLoaderUtility.urlToDownloader.ContainsKey(imageURL))
				{
					var httpClient = ImageLoaderUtility.urlToDownloader [imageURL];
					ImageLoaderUtility.urlToDownloader.Remove(imageURL);
					httpClient.CancelPendingRequests();
				}
			}

			ImageLoaderUtility.collectionsSemaphore.Release();

		}

		private static void Init()
		{
			downloaders = new List<HttpClient>(ImageLoaderUtility.downloadersCount);

			for (int i = 0; i < ImageLoaderUtility.downloadersCount; i++)
			{
				var client = new HttpClient();
				// Each request may take up to 40 seconds.
				client.Timeout = TimeSpan.FromMilliseconds(40000);
				ImageLoaderUtility.downloaders.Add(client);
			}
		}

		/// <summary>
		/// Each pass takes the lock, waits 100 ms when the queue is empty, and otherwise starts at
		/// most one download on the first free client because of the break.
		/// </summary>
		private static async void InternalStart()
		{
			while (true)
			{
				await ImageLoaderUtility.collectionsSemaphore.WaitAsync();
				if (ImageLoaderUtility.urslList.Count == 0)
				{

					ImageLoaderUtility.collectionsSemaphore.Release();
					await Task.Delay(ImageLoaderUtility.Delay);
					continue;
				}


				if (ImageLoaderUtility.urlToDownloader.Count < ImageLoaderUtility.downloadersCount)
				{
					foreach (var client in ImageLoaderUtility.downloaders)
					{
						if (!ImageLoaderUtility.urlToDownloader.ContainsValue(client))
						{
							var url = ImageLoaderUtility.urslList.First.Value;
							ImageLoaderUtility.urslList.RemoveFirst();
							// A URL already in flight has its old client cancelled and its entry
							// dropped, and the new request is then started without a map entry.
							if (!ImageLoaderUtility.urlToDownloader.ContainsKey(url))
								ImageLoaderUtility.urlToDownloader.Add(url, client);
							else
							{
								var httpClient = ImageLoaderUtility.urlToDownloader [url];
								ImageLoaderUtility.urlToDownloader.Remove(url);
								httpClient.CancelPendingRequests();
							}
									
							Console.WriteLine("start download: "+url);
							// The continuation first frees the client's slot under the lock, so
							// the loop can hand that client a new URL.
							client.GetByteArrayAsync(url).ContinueWith(async task =>
								{
									await ImageLoaderUtility.collectionsSemaphore.WaitAsync();
									ImageLoaderUtility.urlToDownloader.Remove(url);
									ImageLoaderUtility.collectionsSemaphore.Release();

									// A faulted task carries its exceptions here; a cancelled one
									// has a null Exception and falls through to the status checks
									// below.
									if (task.Exception != null && task.Exception.InnerExceptions != null && task.Exception.InnerExceptions.Count > 0)
									{
										if (ImageDownloadingException != null)
										{
											var imageName = Path.GetFileName(url);
											ImageDownloadingException(null, imageName);
										}
												
									}
									else if (task.IsCompleted)
									{
										if (task.Status == TaskStatus.Canceled)
										{
											if (ImageDownloadingCancelled != null)
											{
												var imageName = Path.GetFileName(url);
												ImageDownloadingCancelled(null, imageName);
											}
										}
										else if (task.Status == TaskStatus.Faulted)
										{
											if (ImageDownloadingException != null)
											{
												var imageName = Path.GetFileName(url);
												ImageDownloadingException(null, imageName);
											}
										}
										else if (task.Status == TaskStatus.RanToCompletion)
										{
											Console.WriteLine("end download: "+url);
											byte[] content = task.Result;
                                            // The file is written before ImageDownloaded is
                                            // raised, so handlers can read it.
                                            await SaveDataToFile(url, content);
											if (ImageDownloaded != null)
											{
												var imageName = Path.GetFileName(url);
												ImageDownloaded(null, imageName);
											}
										}

									}
									else
									{
										if (task.IsCanceled)
										{
											if (ImageDownloadingCancelled != null)
											{
												var imageName = Path.GetFileName(url);
												ImageDownloadingCancelled(null, imageName);
											}
										}
										else if (task.IsFaulted)
										{
											if (ImageDownloadingException != null)
											{
												var imageName = Path.GetFileName(url);
												ImageDownloadingException(null, imageName);
											}
										}
									} 

								});
							break;

						}
					}
				}

				// The lock is released before the delay so Add and Remove can get in between
				// passes.
				ImageLoaderUtility.collectionsSemaphore.Release();
				await Task.Delay(ImageLoaderUtility.Delay);
			}
		}

		/// <summary>
		/// FileMode.Create overwrites an existing file, and the img directory is created if it is
		/// missing.
		/// </summary>
		private static async Task SaveDataToFile(string url, byte[] content) {
			await ImageLoaderUtility.fileSemaphore.WaitAsync();

			var name = Path.GetFileName(url);
			var personalfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			string directoryPath = System.IO.Path.Combine(personalfolder, "img/");

			if (!System.IO.Directory.Exists(directoryPath))
				System.IO.Directory.CreateDirectory(directoryPath);

			var filename = System.IO.Path.Combine(personalfolder, "img/" + name);


			using (var fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
			{
				await fs.WriteAsync(content, 0, content.Length);
			}

			ImageLoaderUtility.fileSemaphore.Release();
		}

		/// <summary>
		/// This checks the same path that SaveDataToFile writes, built from the file name alone, so
		/// two URLs ending in the same name share one file.
		/// </summary>
		private static async Task<bool> Exists(string url)
		{
			await ImageLoaderUtility.fileSemaphore.WaitAsync();
			var name = Path.GetFileName(url);
			var personalfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			var filename = System.IO.Path.Combine(personalfolder, "img/"+name);

			var fileExist = System.IO.File.Exists(filename);
			ImageLoaderUtility.fileSemaphore.Release();
			return fileExist;
		}

		/// <summary>
		/// Deletes the file at the same path that Exists checks.
		/// </summary>
		private static async void DeleteFile(string url) {
			await ImageLoaderUtility.fileSemaphore.WaitAsync();
			var name = Path.GetFileName(url);
			var personalfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			var filename = System.IO.Path.Combine(personalfolder, "img/"+name);
			System.IO.File.Delete(filename);
			ImageLoaderUtility.fileSemaphore.Release();

		}
	}
}
