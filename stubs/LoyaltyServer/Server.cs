// Stand-in for the loyalty back end (and its SMS gateway): HTTP on 127.0.0.1. It serves the content of
// its data file (constants, news, actions, presents, shops, polls) as the sync feed that SyncParser
// applies, keeps clients in memory and computes every answer from its state and the request.
// SMS codes are "sent" by writing them to the output and to sms.log.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace LoyaltyServer
{
	public class Server : IDisposable
	{
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly HttpListener listener = new HttpListener ();
		readonly JsonObject data;
		readonly string logDirectory;
		readonly object state = new object ();
		readonly Dictionary<int, Client> clients = new Dictionary<int, Client> ();
		readonly Random random = new Random ();
		int nextClientId = 1;

		/// <summary>How long a recovery code may be used.</summary>
		public TimeSpan RecoveryCodeLifetime = TimeSpan.FromMinutes (5);

		readonly List<string> records = new List<string> ();

		/// <summary>What the server recorded (client updates, shares, grades, poll answers and ends, pictures, uploads), a line each.</summary>
		public string[] Records {
			get { lock (records) return records.ToArray (); }
		}

		class Client
		{
			public int Id, Status = 1, Balance, AllowSMS;
			public string Number, Name = string.Empty, Phone = string.Empty, Email, Birthdate, Coupon, Signature, DeviceId;
			public bool PhoneConfirmed;
			public readonly Dictionary<string, string> Fields = new Dictionary<string, string> ();
			public string SmsPhone, SmsCode;
			public DateTime SmsSent;
			public Client RecoveryOf;
			public string RecoveryCode;
			public DateTime RecoveryExpires;
			public int RecoveryAttempts;
			public readonly List<int[]> Answers = new List<int[]> ();
		}

		public Server (int port, string dataFile, string logDirectory)
		{
			data = JsonNode.Parse (File.ReadAllText (dataFile)).AsObject ();
			this.logDirectory = logDirectory;
			Port = port;
			listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		}

		public int Port { get; private set; }

		public string SmsLog { get { return Path.Combine (logDirectory, "sms.log"); } }

		public string UploadedDatabase { get { return Path.Combine (logDirectory, "postdb.db3"); } }

		public void Start ()
		{
			listener.Start ();
			Task.Run (async () => {
				while (listener.IsListening) {
					HttpListenerContext context;
					try {
						context = await listener.GetContextAsync ();
					} catch (Exception) {
						return;
					}
					_ = Task.Run (() => Handle (context));
				}
			});
		}

		public void Dispose () { listener.Close (); }

		void Handle (HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			try {
				if (path.StartsWith ("/images/")) {
					string name = path.Substring (8);
					Record ("image " + name);
					Respond (context, 200, name.EndsWith (".pdf") ? "application/pdf" : "image/png", name.EndsWith (".pdf") ? BlankPdf () : BlankPng);
					return;
				}
				var body = new MemoryStream ();
				context.Request.InputStream.CopyTo (body);
				JsonNode answer;
				lock (state) {
					if (path == "/feed/sync/changedFilteredData.php")
						answer = Feed (HttpUtility.ParseQueryString (context.Request.Url.Query), context.Request.Url);
					else if (path == "/action/util/postdb.php")
						answer = PostDb (body.ToArray ());
					else
						answer = Action (path, HttpUtility.ParseQueryString (Encoding.UTF8.GetString (body.ToArray ())));
				}
				if (answer == null)
					Respond (context, 404, "text/plain", Encoding.UTF8.GetBytes ("Not found"));
				else
					Respond (context, answer ["status"] != null && (string)answer ["message"] == "Invalid token" ? 403 : 200,
						"application/json", Encoding.UTF8.GetBytes (answer.ToJsonString (JsonOptions)));
			} catch (Exception e) {
				Console.Error.WriteLine (path + ": " + e);
				Respond (context, 500, "text/plain", Encoding.UTF8.GetBytes (e.Message));
			}
		}

		static void Respond (HttpListenerContext context, int status, string contentType, byte[] body)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType + "; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write (body, 0, body.Length);
			context.Response.Close ();
		}

		static JsonObject Ok (JsonObject info = null)
		{
			var answer = new JsonObject { ["status"] = "ok" };
			if (info != null)
				answer ["info"] = info;
			return answer;
		}

		static JsonObject Error (string message)
		{
			return new JsonObject { ["status"] = "error", ["message"] = message };
		}

		void Record (string line)
		{
			lock (records)
				records.Add (line);
			Console.WriteLine (line);
		}

		void SendSms (string phone, string code)
		{
			string line = "SMS to " + phone + ": " + code;
			Console.WriteLine (line);
			File.AppendAllText (SmsLog, line + Environment.NewLine);
		}

		string NewCode () { return random.Next (1000, 10000).ToString (); }

		Client FindClient (string id)
		{
			Client client;
			int value;
			return int.TryParse (id, out value) && clients.TryGetValue (value, out client) ? client : null;
		}

		/// <summary>Another client (not the asking one) whose phone is confirmed.</summary>
		Client FindByConfirmedPhone (string phone, Client asking)
		{
			return clients.Values.FirstOrDefault (c => c != asking && c.PhoneConfirmed && c.Phone == phone);
		}

		JsonNode Action (string path, NameValueCollection form)
		{
			if (path == "/action/client/registration.php")
				return Register (form);
			Client client = FindClient (form ["idClient"]);
			switch (path) {
			case "/action/client/update.php":
				if (client == null)
					return Error ("Client not found");
				foreach (string key in form.AllKeys.Where (k => k != "idClient")) {
					string value = form [key];
					Record ("update client=" + client.Id + " " + key + "=" + value);
					switch (key) {
					case "name": client.Name = value; break;
					case "phone":
						if (client.Phone != value)
							client.PhoneConfirmed = false;
						client.Phone = value;
						break;
					case "email": client.Email = value; break;
					case "birthdate": client.Birthdate = value; break;
					case "coupon": client.Coupon = value; break;
					case "allowSMSInfo": client.AllowSMS = int.Parse (value); break;
					default: client.Fields [key] = value; break;
					}
				}
				return Ok ();
			case "/action/client/get.php":
				if (client == null)
					return Error ("Client not found");
				return Ok (new JsonObject {
					["clientNumber"] = client.Number,
					["clientName"] = client.Name,
					["clientStatus"] = client.Status,
					["clientBalance"] = client.Balance,
					["allowSMSInfo"] = client.AllowSMS,
					["skipRegistrationForm"] = "0",
					["clientPhone"] = client.Phone
				});
			case "/action/client/requestsms.php":
				if (client == null)
					return Error ("Client not found");
				if (client.SmsCode != null && client.SmsPhone == form ["phone"] && DateTime.UtcNow - client.SmsSent < TimeSpan.FromSeconds (30))
					return Error ("Too often SMS-request");
				client.SmsPhone = form ["phone"];
				client.SmsCode = NewCode ();
				client.SmsSent = DateTime.UtcNow;
				SendSms (client.SmsPhone, client.SmsCode);
				return Ok ();
			case "/action/client/confirmsms.php":
				if (client == null)
					return Error ("Client not found");
				if (client.SmsCode == null || client.SmsPhone != form ["phone"] || client.SmsCode != form ["smsCode"])
					return Error ("Invalid SMS code");
				client.Phone = client.SmsPhone;
				client.PhoneConfirmed = true;
				client.SmsCode = null;
				return Ok ();
			case "/action/client/recovery2/check.php":
				if (client == null)
					return Error ("Client not found");
				return FindByConfirmedPhone (form ["phone"], client) == null ? Error ("The Client with confirmed phone not found") : Ok ();
			case "/action/client/recovery2/authSMS.php": {
					if (client == null)
						return Error ("Client not found");
					Client card = FindByConfirmedPhone (form ["phone"], client);
					if (card == null)
						return Error ("The client with confirmed phone not found");
					client.RecoveryOf = card;
					client.RecoveryCode = NewCode ();
					client.RecoveryExpires = DateTime.UtcNow + RecoveryCodeLifetime;
					client.RecoveryAttempts = 0;
					SendSms (card.Phone, client.RecoveryCode);
					return Ok ();
				}
			case "/action/client/recovery2/restore.php":
				return Restore (client, form ["smsCode"]);
			case "/action/client/socialnetworkshare.php":
				if (client == null)
					return Error ("Client not found");
				Record ("share client=" + client.Id + " network=" + form ["network"] + " objectType=" + form ["objectType"] + " objectId=" + form ["objectId"]);
				return Ok ();
			case "/action/client/response.php":
				if (client == null)
					return Error ("Client not found");
				Record ("response client=" + client.Id + " idLog=" + form ["idLog"] + " grade=" + form ["grade"]);
				return Ok ();
			case "/action/poll/set_answer.php": {
					if (client == null)
						return Error ("Client not found");
					int question = int.Parse (form ["idQuestion"]), answer = int.Parse (form ["idAnswer"]);
					bool known = Rows ("poll_answer").Any (a => (int)a ["idPollAnswer"] == answer && (int)a ["idPollQuestion"] == question);
					if (!known)
						return Error ("Answer not found");
					client.Answers.Add (new[] { question, answer });
					Record ("answer client=" + client.Id + " question=" + question + " answer=" + answer);
					return Ok ();
				}
			case "/action/poll/end.php":
				if (client == null)
					return Error ("Client not found");
				Record ("poll end client=" + client.Id + " poll=" + form ["idPoll"]);
				return Ok ();
			}
			return null;
		}

		JsonNode Register (NameValueCollection form)
		{
			var client = new Client {
				Id = nextClientId++,
				Signature = Convert.ToHexString (RandomNumberGenerator.GetBytes (16)).ToLowerInvariant (),
				DeviceId = form ["idAndroid"]
			};
			client.Number = "7700" + client.Id.ToString ("D9");
			client.Fields ["latitude"] = form ["latitude"];
			client.Fields ["longitude"] = form ["longitude"];
			// The first present is for the first card of a device.
			bool noFirstPresent = client.DeviceId != null && clients.Values.Any (c => c.DeviceId == client.DeviceId);
			clients [client.Id] = client;
			return Ok (new JsonObject {
				["clientId"] = client.Id,
				["clientNumber"] = client.Number,
				["clientName"] = client.Name,
				["clientStatus"] = client.Status,
				["clientSignature"] = client.Signature,
				["noFirstPresent"] = noFirstPresent
			});
		}

		/// <summary>Moves the card found by the confirmed phone (number, name, balance, phone) onto the asking client.</summary>
		JsonNode Restore (Client client, string code)
		{
			if (client == null)
				return Error ("The new client not found");
			Client card = client.RecoveryOf;
			if (card == null || !clients.ContainsKey (card.Id))
				return Error ("The recoverable client not found");
			if (DateTime.UtcNow > client.RecoveryExpires)
				return Error ("Life time of the recovery code expired");
			if (client.RecoveryAttempts >= 3)
				return Error ("Too many attempts");
			if (code != client.RecoveryCode) {
				client.RecoveryAttempts++;
				return Error ("Invalid recovery code");
			}
			client.Number = card.Number;
			client.Name = card.Name;
			client.Balance = card.Balance;
			client.Phone = card.Phone;
			client.PhoneConfirmed = true;
			client.Status = card.Status;
			client.AllowSMS = card.AllowSMS;
			client.RecoveryOf = null;
			clients.Remove (card.Id);
			return Ok ();
		}

		JsonNode PostDb (byte[] body)
		{
			File.WriteAllBytes (UploadedDatabase, body);
			Record ("postdb " + body.Length + " bytes");
			return Ok ();
		}

		#region Sync feed

		IEnumerable<JsonObject> Rows (string table)
		{
			return data ["tables"] [table] ["rows"].AsArray ().Select (r => r.AsObject ());
		}

		/// <summary>The changes since db_version in the shape SyncParser.ParseJson applies: the schema in
		/// __meta, then per table the rows (deleted first when the client has an older version), the
		/// constants with db_version; {} when nothing changed. A client's feed carries its own rows.</summary>
		JsonNode Feed (NameValueCollection query, Uri url)
		{
			int version = (int)data ["db_version"];
			int clientVersion = int.Parse (query ["db_version"] ?? "0");
			Client client = null;
			if (query ["idClient"] != null) {
				client = FindClient (query ["idClient"]);
				if (client == null || query ["token"] != Token (query, client.Signature))
					return Error ("Invalid token");
			}
			var feed = new JsonObject ();
			if (clientVersion >= version)
				return feed;

			string baseUrl = url.GetLeftPart (UriPartial.Authority);
			var meta = new JsonArray ();
			feed ["__meta"] = new JsonObject { ["insert"] = meta };
			foreach (var table in data ["tables"].AsObject ()) {
				string key = (string)table.Value ["key"];
				foreach (var column in table.Value ["columns"].AsObject ())
					meta.Add (new JsonObject {
						["table"] = table.Key, ["column"] = column.Key, ["type"] = (string)column.Value,
						["isKey"] = column.Key == key ? "1" : "0", ["defaultValue"] = string.Empty
					});
				var rows = new JsonArray ();
				foreach (JsonObject row in Rows (table.Key))
					rows.Add (Expand (row, baseUrl));
				if (table.Key == "poll_client_answer" && client != null)
					for (int i = 0; i < client.Answers.Count; i++)
						rows.Add (new JsonObject {
							["idPollClientAnswer"] = (i + 1).ToString (), ["idPollQuestion"] = client.Answers [i] [0].ToString (),
							["idPollAnswer"] = client.Answers [i] [1].ToString (), ["idClient"] = client.Id.ToString ()
						});
				feed [table.Key] = Changes (clientVersion, key, rows);
			}
			meta.Add (new JsonObject { ["table"] = "constants", ["column"] = "key", ["type"] = "text", ["isKey"] = "1", ["defaultValue"] = string.Empty });
			meta.Add (new JsonObject { ["table"] = "constants", ["column"] = "value", ["type"] = "text", ["isKey"] = "0", ["defaultValue"] = string.Empty });
			var constants = new JsonArray ();
			foreach (var constant in data ["constants"].AsObject ())
				constants.Add (new JsonObject { ["key"] = constant.Key, ["value"] = ((string)constant.Value).Replace ("{base}", baseUrl) });
			constants.Add (new JsonObject { ["key"] = "db_version", ["value"] = version.ToString () });
			feed ["constants"] = Changes (clientVersion, "key", constants);
			return feed;
		}

		/// <summary>Inserts, after deleting every row a client with some older version may hold.</summary>
		static JsonObject Changes (int clientVersion, string key, JsonArray rows)
		{
			var changes = new JsonObject ();
			if (clientVersion > 0)
				changes ["delete"] = new JsonArray (rows.Select (r => (JsonNode)new JsonObject { [key] = r [key].ToString () }).ToArray ());
			changes ["insert"] = rows;
			return changes;
		}

		/// <summary>Values as strings; picture names become the server's /images/ URLs.</summary>
		static JsonObject Expand (JsonObject row, string baseUrl)
		{
			var expanded = new JsonObject ();
			foreach (var field in row) {
				string value = field.Value == null ? null : field.Value.ToString ();
				if (value != null && field.Key.StartsWith ("picture", StringComparison.OrdinalIgnoreCase) && value.Length > 0)
					value = baseUrl + "/images/" + value;
				expanded [field.Key] = value;
			}
			return expanded;
		}

		/// <summary>The token of HttpUtil.SignValues: md5 of "key=value&amp;" for each key but token in ordinal order, then the signature.</summary>
		static string Token (NameValueCollection values, string signature)
		{
			var text = new StringBuilder ();
			foreach (string key in values.AllKeys.Where (k => k != "token").OrderBy (k => k, StringComparer.Ordinal))
				text.Append (key).Append ('=').Append (values [key]).Append ('&');
			text.Append (signature);
			return Convert.ToHexString (MD5.HashData (Encoding.UTF8.GetBytes (text.ToString ()))).ToLowerInvariant ();
		}

		#endregion

		#region Placeholders

		/// <summary>A white 200x200 PNG.</summary>
		static readonly byte[] BlankPng = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAMgAAADICAAAAACIM/FCAAAAtklEQVR42u3PQREAAAwCIPuX1tdK7KAB6RMRERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERERETkDvCes1qJPiBYAAAAASUVORK5CYII=");

		static byte[] BlankPdf ()
		{
			return Encoding.ASCII.GetBytes ("%PDF-1.1\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n"
				+ "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
		}

		#endregion
	}
}
