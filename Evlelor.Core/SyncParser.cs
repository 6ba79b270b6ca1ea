/*
 * Downloads a JSON change feed for the current db_version into a file in the personal folder and
 * applies it to the local database as SQL statements. Import reads the version, calls GetData to
 * download the feed, and then either runs Parse or recreates the database and retries. It takes
 * the second path when the persisted DBUpdateInProcess flag shows a previous run did not finish.
 * ParseJson treats the "__meta" key as column additions and deletions, and every other key as a
 * table name carrying delete, update and insert operations. The static dictionaries indexFields
 * and tableAttrMap are filled by the first constructor and shared by all instances.
 */
using System;
using System.Net;
using Evlelor;
using Evlelor.Core;
using System.IO;
using System.Json;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Mono.Data.Sqlite;

namespace Evlelor.Core
{
	public class SyncParser
	{
		/// <summary>
		/// GetData appends the version number directly to this value.
		/// </summary>
		public static string FEED_URL = null;
		/// <summary>
		/// Used as a format string with {0} as the version and {1} as the client id; "&amp;token="
		/// is appended after formatting.
		/// </summary>
		public static string FILTERED_FEED_URL;  
		/// <summary>
		/// For each listed table and column, an extra "&lt;column&gt;Idx" column receives the
		/// lower-cased value on insert and update.
		/// </summary>
		public static Dictionary<string, string[]> indexFields;
		/// <summary>
		/// Maps table to incoming key to local column name. For example, goodvariant's
		/// "variantName" is written to "name".
		/// </summary>
		public static Dictionary<string,Dictionary<string,string>> tableAttrMap;
		/// <summary>
		/// Shared counter, bumped once per download. For example, if instance A downloads (counter
		/// 1, A's copy 1) and then instance B downloads (counter 2), A sees 2 ≠ 1 in Import and
		/// returns without parsing.
		/// </summary>
		private static int jsonDownloadIneration = 0;
		private int jsonDownloadInerationCurrent = 0;
		/// <summary>
		/// Lives in memory only, while DbUpdateRunningWas is persisted and survives a restart.
		/// </summary>
		private static bool DbUpdateRunningNow = false;
		private string tempUpdateFile = "update.json";
		/// <summary>
		/// This lock belongs to the instance, so it serialises Import calls on one SyncParser but
		/// not calls on different instances.
		/// </summary>
		private object lockImport = new object();

		public SyncParser() {
			String tempDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			tempUpdateFile = Path.Combine(tempDir, tempUpdateFile);
			if (indexFields == null)
			{
				indexFields = new Dictionary<string, string[]>();
				indexFields.Add	("good", new string[] 	{"name", "description"});
				indexFields.Add ("category", new string[] 	{"name"});
				indexFields.Add ("vendor", new string[] 	{"name"});
			}
			
			if (tableAttrMap == null)
			{
				tableAttrMap = new Dictionary<string, Dictionary<string, string>>();
				Dictionary<string, string> goodVariantMap = new Dictionary<string, string>();
				goodVariantMap.Add("Add","Addid");
				goodVariantMap.Add("variantName","name");
				tableAttrMap.Add("goodvariant",goodVariantMap);
			}
		}
		
		/// <summary>
		/// Set before Parse and cleared after it, so a crash mid-parse leaves it true and the next
		/// Import recreates the database.
		/// </summary>
		bool DbUpdateRunningWas
		{
			get
			{
				return IPlatformUtility.Instance.GetDefaultBool("DBUpdateInProcess");
			}
			set
			{
				IPlatformUtility.Instance.SaveDefaultBool("DBUpdateInProcess",value);
			}
		}
		
		public void Import()
		{
			Import(null);
		}
		/// <summary>
		/// A WebException returns without touching the flags. Any other failure while reading the
		/// version or downloading sets the persisted flag, so the recovery branch below runs.
		/// </summary>
		public void Import(int? idClient)
		{
			lock (lockImport)
			{
				
				Console.WriteLine("DbUpdateRanningWas=" + (DbUpdateRunningWas)  + 
				                  "; DbUpdateRanningNow=" + DbUpdateRunningNow);
				
				try
				{
					string dbVersionStr = DBManager.GetScalar("SELECT value FROM "+
					                                          "constants " + 
					                                          "WHERE key = 'db_version'");
					// A missing db_version row is treated as version 0.
					int version = dbVersionStr == null ? 
					                      0 : 
					                      Int32.Parse(dbVersionStr);
					GetData(version, idClient);
				}
				catch (System.Net.WebException ex)
				{
					Console.WriteLine(ex.Message);
					Console.WriteLine(ex.StackTrace);
					return;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
					Console.WriteLine(ex.StackTrace);
					DbUpdateRunningWas = true;
				}
				
				Console.WriteLine("jsonDownloadIneration="+ jsonDownloadIneration +
				                  "; jsonDownloadInerationCurrent="+ jsonDownloadInerationCurrent);
				
				// Stops if another download has started since this one or if an update is marked
				// as running.
				if (jsonDownloadIneration != jsonDownloadInerationCurrent ||
				    DbUpdateRunningNow)
					return;
					
				if (DbUpdateRunningWas)
				{
					try
					{
						// If recreation succeeds, both flags become false and the nested Import
						// downloads again for the new database; the nested call re-enters
						// lockImport, which the same thread may do. If recreation reports failure,
						// DbUpdateRunningNow stays true, so the nested call downloads and then
						// stops at the check above.
						DbUpdateRunningNow = !DBManager.RecreateDB(false);
						DbUpdateRunningWas = DbUpdateRunningNow; 
						Import(idClient);
					}
					catch (Exception)
					{
						DbUpdateRunningWas = true;
					}
				}
				else
				{
					// If Parse throws, it resets DbUpdateRunningNow and the exception leaves
					// Import with the persisted flag still true and the temp file kept.
					DbUpdateRunningNow = true;
					DbUpdateRunningWas = true; 
					Parse();
					DbUpdateRunningNow = false;
					DbUpdateRunningWas = false; 
					ClearTempData();
				}
			}
		}
		
		
		/// <summary>
		/// Without a client id, or in upload mode, it uses the plain feed. Otherwise it builds the
		/// filtered URL and appends the token from the signed parameters. When there is no
		/// signature, Get("token") is null and the URL ends in "&amp;token=".
		/// </summary>
		protected void GetData(int version, int? idClient) 
		{
			Console.WriteLine("idUser = " + idClient);
			string feedURL = null;
			if (idClient == null || App.Configuration.UPLOAD_DB_MODE)
				feedURL = FEED_URL + version.ToString();
			else
			{
				string signature = ClientService.Signature;
				var parameters = new System.Collections.Specialized.NameValueCollection();
				
				parameters.Add("db_version", version.ToString());
				parameters.Add("idClient",idClient.ToString());
				if (signature != null)
					parameters = HttpUtil.SignValues(parameters, signature);
				feedURL = String.Format(FILTERED_FEED_URL,version,idClient) + "&token=" + parameters.Get("token");
			}
			// The counter is bumped before the download, so Import's comparison reflects this
			// request even if the download later throws.
			jsonDownloadInerationCurrent = ++jsonDownloadIneration;
			
			// Removes any earlier file so that DownloadFile writes a fresh copy.
			ClearTempData();
			
			WebClient webClient = new WebClient();
			webClient.Encoding = Encoding.UTF8;
			Console.WriteLine("DownloadFile "+ feedURL);
			webClient.DownloadFile(feedURL, tempUpdateFile);
			
			IPlatformUtility.Instance.SetSkipBackupAttribute(tempUpdateFile);
		}
		
		/// <summary>
		/// A file of 2 bytes or fewer, such as "{}", counts as no changes: it raises the
		/// not-updated event and returns, and Import then still clears both flags. Otherwise it
		/// raises the started event, applies the JSON, and raises the finished event, which also
		/// triggers ActionController's usage recount.
		/// </summary>
		protected void Parse()
		{
			try
			{
				using (FileStream fileStream = new FileStream(tempUpdateFile, FileMode.Open))
				{
					Console.WriteLine("fileStream.Length=" + fileStream.Length);
					if (fileStream.Length > 2)
						EventsHandler.ReachedOnDataUpdateStarted(null);
					else {
						EventsHandler.ReachedOnDataNotUpdated(null);
						return;
					}
					
					JsonObject myRootObject = (JsonObject) JsonValue.Load(fileStream);
					
					ParseJson(myRootObject);
					
					EventsHandler.ReachedOnDataUpdateFinished(null);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
				DbUpdateRunningNow = false;
				throw;
			}
		}
		
		/// <summary>
		/// Holds DBManager.DBLocker for the whole run and issues each statement through
		/// ExecuteWithoutLock. Tables are processed in the JSON key order, and each statement runs
		/// on its own.
		/// </summary>
		public void ParseJson(JsonObject rootObject)
		{
			var dbConnection = DBManager.GetConnection();
			lock (DBManager.DBLocker)
			{
				try
				{
					foreach (string tableName in rootObject.Keys)
					{
						Console.WriteLine("Change structure");
						var bigObject = (JsonObject) rootObject[tableName];
						if (tableName == "__meta")
						{
							foreach (string op in bigObject.Keys)
							{
								Console.WriteLine("Operation " + op);
								if (op.ToLower() == "delete")
								{
									var bigArray = (JsonArray) bigObject[op];
									foreach (JsonValue v in bigArray)
									{
										var obj = (JsonObject)v;
										foreach (var attribute in obj)
										{
											// A value such as "good.price" splits into table
											// "good" and column "price".
											string[] tbl_col = ((string) attribute.Value).Split(new char[]{'.'});
											Console.WriteLine("delete column " + (string) attribute.Value);
											DBMetaManager.DeleteColumn(tbl_col[0],tbl_col[1]);
										}
									}
								}
								else if (op.ToLower() == "insert")
								{
									var bigArray = (JsonArray) bigObject[op];
									foreach (JsonValue v in bigArray)
									{
										var obj = (JsonObject)v;
										Console.WriteLine("create column " + (string)obj["table"] + "." + (string)obj["column"]);
										// isKey is true only when the field is the string "1".
										DBMetaManager.AddColumn(
											(string)obj["table"],
											(string)obj["column"],
											(string)obj["type"],
											(string)obj["isKey"] =="1"?true:false,
											false,
											(string)obj["defaultValue"]
										);
									}
								}
							}
						}
						else
						{
							foreach (string op in bigObject.Keys)
							{
								Console.WriteLine("Operation " + op);
								if (op.ToLower() == "delete")
								{
									var bigArray = (JsonArray) bigObject[op];
									foreach (JsonValue v in bigArray)
									{
										var obj = (JsonObject)v;
										foreach (var attribute in obj)
										{
											// Each key/value pair becomes its own DELETE, so
											// {"idgood":"5"} yields DELETE FROM good WHERE idgood
											// = '5'.
											string commandStr = "DELETE FROM " + tableName + " WHERE " + attribute.Key + " = '" + EscapeSqlValue((string) attribute.Value) + "'";
											DBManager.ExecuteWithoutLock(commandStr);
										}
									}
								}
								else if (op.ToLower() == "update")
								{
									// The update object is keyed by the row's key value, and each
									// entry holds column-to-value pairs.
									var bigUpdateObject = (JsonObject) bigObject[op];
									foreach (var bigArray in bigUpdateObject)
									{
										string commandStr = "UPDATE " + tableName + " SET ";
										
										var bFirst = true;
										foreach (var attribute in (JsonObject)bigArray.Value)
										{
											// A column is skipped when the table's known create
											// command text, lower-cased, does not contain its
											// name, unless tableAttrMap maps it to a name that
											// does appear there. This is a substring test.
											if (DBManager.createCommandsMap.ContainsKey(tableName.ToLower()) && 
											    !DBManager.createCommandsMap[tableName.ToLower()].ToLower().Contains(attribute.Key.ToLower()))
											{
												if (!tableAttrMap.ContainsKey(tableName.ToLower()) ||
												    !tableAttrMap[tableName.ToLower()].ContainsKey(attribute.Key) ||
												    !DBManager.createCommandsMap[tableName.ToLower()].ToLower().Contains(tableAttrMap[tableName.ToLower()][attribute.Key])
												   )
												{
													Console.WriteLine("table " + tableName + " has not column "+attribute);
													continue;
												}
											}
				
											if (!bFirst)
											{
												commandStr += ", ";
											} else
											{
												bFirst = false;
											}
											
											var val = string.Empty;
											if (attribute.Value != null)
											{
												// ToString gives JSON text, so strings arrive
												// wrapped in double quotes and are rebuilt below as
												// single-quoted SQL from the raw, trimmed string.
												// Numbers and booleans stay unquoted: "O'Neil"
												// becomes 'O''Neil', and 5 stays 5.
												val = attribute.Value.ToString().Replace("'", "''");
												
												val = val.Replace("\\\"","\""); // json unescape quotes
												if (val.StartsWith("\""))
													val = "'" + ((string) attribute.Value).Replace("'", "''").Trim() + "'";
												
												
												
											}
											else
											{
												val = "NULL";
											}

											if (tableAttrMap.ContainsKey(tableName.ToLower()) &&
											    tableAttrMap[tableName.ToLower()].ContainsKey(attribute.Key))
											{
												commandStr += tableAttrMap[tableName.ToLower()][attribute.Key] + " = " + val;
											}
											else
											{
												commandStr += attribute.Key + " = " + val;
											}
											
											if (indexFields.ContainsKey(tableName.ToLower()))
											{
												var indexFieldsList = new ArrayList(indexFields[tableName.ToLower()]);
												if (indexFieldsList.Contains(attribute.Key))
												{
													// val already carries its quotes, so a name of "Tea"
													// adds nameIdx = 'tea'.
													commandStr += ", " + attribute.Key + "Idx = " + val.ToLower();
												}
											}
										}
										// The key column comes from DBManager.keys or falls back
										// to "id" plus the table name, for example idgood.
										if (DBManager.keys.ContainsKey(tableName.ToLower()))
											commandStr += " WHERE " + DBManager.keys[tableName.ToLower()] + " = '" + EscapeSqlValue(bigArray.Key) + "'";  
										else
											commandStr += " WHERE " + formKeyField(tableName) + " = '" + EscapeSqlValue(bigArray.Key) + "'";  
										
										DBManager.ExecuteWithoutLock(commandStr);
									}
								}
								else if (op.ToLower() == "insert")
								{	
									var bigArray = (JsonArray) bigObject[op];
									foreach (JsonValue v in bigArray)
									{
										// Unlike update, every non-null value is single-quoted
										// here, including numbers: 5 becomes '5'.
										string commandStr = "INSERT INTO " + tableName;
										string commandValues = string.Empty;
										string commandColumns = string.Empty;
										
										bool bFirst = true;
										var obj = (JsonObject)v;
										foreach (var attribute in obj)
										{
											if (DBManager.createCommandsMap.ContainsKey(tableName.ToLower()) && 
											    !DBManager.createCommandsMap[tableName.ToLower()].ToLower().Contains(attribute.Key.ToLower()))
											{
												if (!tableAttrMap.ContainsKey(tableName.ToLower()) ||
												    !tableAttrMap[tableName.ToLower()].ContainsKey(attribute.Key) ||
												    !DBManager.createCommandsMap[tableName.ToLower()].ToLower().Contains(tableAttrMap[tableName.ToLower()][attribute.Key])
												   )	
												{
													Console.WriteLine("table " + tableName + " has not column "+attribute);
													continue;
												}
											}
											
											if (!bFirst)
											{ 
												commandValues += ", "; 
												commandColumns += ", ";
											}
											else
											{
												bFirst = false;
											}
											
											if (tableAttrMap.ContainsKey(tableName.ToLower()) &&
											    tableAttrMap[tableName.ToLower()].ContainsKey(attribute.Key))
											 {
												 commandColumns += "'" + tableAttrMap[tableName.ToLower()][attribute.Key] + "'";
											}
											else
											{
												commandColumns += "'" + attribute.Key + "'";
											}


											var val = string.Empty;
											if (attribute.Value != null)
											{
												val = attribute.Value.ToString().Replace("'", "''");
												val = val.Replace("\\\"","\""); // json unescape quotes
												if (val.StartsWith("\""))
													val = ((string) attribute.Value).Replace("'", "''").Trim();
												
												commandValues += "'" + val + "'";
											}
											else
											{
												commandValues += "NULL";
											}
												
											if (indexFields.ContainsKey(tableName.ToLower()))
											{
												var indexFieldsList = new ArrayList(indexFields[tableName.ToLower()]);
												// The Idx column is added only for non-null values,
												// so the column and value lists stay the same
												// length.
												if (attribute.Value != null && indexFieldsList.Contains(attribute.Key))
												{
													commandColumns += ", '" + attribute.Key + "Idx'";
													commandValues += ", '" + val.ToLower() + "'";
												}
											}
										}
										commandStr += " (" + commandColumns + ") VALUES (" + commandValues + ")";
										DBManager.ExecuteWithoutLock(commandStr);
									}
								}	
							}
						}	
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// For example, "vendor" gives "idvendor".
		/// </summary>
		protected string formKeyField(string table)
		{
			return "id" + table;
		}

		/// <summary>
		/// Doubles single quotes, so O'Neil becomes O''Neil; null passes through as null.
		/// </summary>
		protected static string EscapeSqlValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Called before each download and after a successful parse, but not when parsing throws.
		/// </summary>
		protected void ClearTempData()
		{
			if(File.Exists(tempUpdateFile))
				File.Delete(tempUpdateFile);
		}
	}
	
}
