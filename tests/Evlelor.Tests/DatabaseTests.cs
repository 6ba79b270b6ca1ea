/*
 * Checks DBManager, DBMetaManager, Constants and Contacts against the SQLite file that
 * Platform.Install sets up for each test, with no server. SQL goes in as plain strings, and
 * results come back as strings, lists or objects mapped from each row. The "core" collection keeps
 * these tests from running in parallel with the other classes that share the platform.
 */
using System.Collections.Generic;
using Evlelor.Core;
using Xunit;

namespace Evlelor.Tests
{
	// [C1] constants, [C2] DBManager and DBMetaManager, [C16] contacts, on a real SQLite file.
	[Collection ("core")]
	public class DatabaseTests
	{
		public DatabaseTests ()
		{
			Platform.Install (GetType ().Name);
		}

		[Fact]
		public void NewInstallRestoresTheBundledDatabaseAndANewAppVersionRecreatesIt ()
		{
			// A fresh install holds the bundled version 1 and records the app version as the
			// current one.
			Assert.Equal ("1", Constants.GetStringConstant ("db_version"));
			Assert.Equal (IPlatformUtility.Instance.AppVersion, IPlatformUtility.Instance.CurrentVersion);
			DBMetaManager.AddColumn ("note", "idNote", "integer", true);

			// An older current version plus a reopen makes the next GetConnection drop the added
			// table and store the app version again.
			IPlatformUtility.Instance.CurrentVersion = "20150101";
			Platform.ReopenDatabase ();
			DBManager.GetConnection ();

			Assert.False (DBMetaManager.IsTableExists ("note"));
			Assert.Equal (IPlatformUtility.Instance.AppVersion, IPlatformUtility.Instance.CurrentVersion);
		}

		[Fact]
		public void QueriesReturnScalarsListsAndObjects ()
		{
			DBManager.Execute (VendorController.createTableQuery);
			DBManager.Execute ("INSERT INTO vendor (idVendor, name) VALUES (1, 'Alpha')");
			// Each Execute overload returns true on success. With true as the second argument, a
			// duplicate key returns false instead of throwing.
			Assert.True (DBManager.Execute ("INSERT INTO vendor (idVendor, name) VALUES (2, 'Beta')", false));
			Assert.True (DBManager.Execute ("INSERT INTO vendor (idVendor, name) VALUES (@id, @name)",
				new Dictionary<string, object> { { "@id", 3 }, { "@name", "Gamma" } }));
			Assert.False (DBManager.Execute ("INSERT INTO vendor (idVendor, name) VALUES (1, 'Again')", true));

			Assert.Equal ("3", DBManager.GetScalar ("SELECT count(*) FROM vendor"));
			// A missing row and a missing table both give null.
			Assert.Null (DBManager.GetScalar ("SELECT name FROM vendor WHERE idVendor = 9"));
			Assert.Null (DBManager.GetScalar ("SELECT name FROM nowhere"));
			Assert.Equal (new[] { "Alpha", "Beta", "Gamma" }, DBManager.GetStringList ("SELECT name FROM vendor ORDER BY idVendor"));
			// A missing table gives an empty list.
			Assert.Empty (DBManager.GetStringList ("SELECT name FROM nowhere"));
			// GetOject maps the first row with the given function, or gives null when there is no
			// row.
			Assert.Equal ("Beta", DBManager.GetOject ("SELECT * FROM vendor WHERE idVendor = 2", r => r ["name"].ToString ()));
			Assert.Null (DBManager.GetOject ("SELECT * FROM vendor WHERE idVendor = 9", r => r ["name"].ToString ()));
			Assert.Equal (3, DBManager.GetOjectList ("SELECT * FROM vendor", r => r ["name"].ToString ()).Count);
			var names = new List<string> ();
			DBManager.ProcessResult ("SELECT name FROM vendor ORDER BY name DESC", r => names.Add (r.GetString (0)));
			Assert.Equal (new[] { "Gamma", "Beta", "Alpha" }, names);
		}

		[Fact]
		public void ParameterizedWritesAndReadsOnOtherThreadsShareTheConnection ()
		{
			DBManager.Execute (VendorController.createTableQuery);
			// A pool thread writes 300 rows while this thread keeps reading. All 300 rows must be
			// there at the end, even though both threads use the same shared connection.
			var writer = System.Threading.Tasks.Task.Run (() => {
				for (int i = 0; i < 300; i++)
					DBManager.Execute ("INSERT INTO vendor (idVendor, name) VALUES (@id, 'V')", new Dictionary<string, object> { { "@id", i } });
			});
			while (!writer.IsCompleted)
				DBManager.GetOject ("SELECT count(*) FROM vendor", r => r.GetInt64 (0));
			writer.Wait ();
			Assert.Equal ("300", DBManager.GetScalar ("SELECT count(*) FROM vendor"));
		}

		[Fact]
		public void MetaManagerAddsTablesAndColumnsOnceAndEmptiesDeletedColumns ()
		{
			// Adding a column to a missing table creates the table. The true flag makes idNote the
			// key, which the inserts below fill with 1 and 2.
			DBMetaManager.AddColumn ("note", "idNote", "integer", true);
			DBMetaManager.AddColumn ("note", "text", "text", false, false, "нет текста");
			// A second call for an existing column must leave the table as it is.
			DBMetaManager.AddColumn ("note", "text", "text");
			DBMetaManager.AddColumn ("note", "count", "int", false, false, "7");
			Assert.True (DBMetaManager.IsTableExists ("note"));
			Assert.True (DBMetaManager.IsColumnExists ("note", "text"));
			Assert.False (DBMetaManager.IsColumnExists ("note", "other"));
			// Table names match regardless of case, and a name with a quote gives false.
			Assert.True (DBMetaManager.IsTableExists ("Note"));
			Assert.False (DBMetaManager.IsTableExists ("note's"));

			DBManager.Execute ("INSERT INTO note (text) VALUES ('первая')");
			DBManager.Execute ("INSERT INTO note DEFAULT VALUES");
			Assert.Equal (new[] { "1", "2" }, DBManager.GetStringList ("SELECT idNote FROM note ORDER BY idNote"));
			// Column defaults fill the row that was inserted with no values.
			Assert.Equal ("нет текста", DBManager.GetScalar ("SELECT text FROM note WHERE idNote = 2"));
			Assert.Equal ("7", DBManager.GetScalar ("SELECT count FROM note WHERE idNote = 2"));

			DBMetaManager.DeleteColumn ("note", "text");
			// After DeleteColumn the column holds only nulls, so count(text) is 0.
			Assert.Equal ("0", DBManager.GetScalar ("SELECT count(text) FROM note"));
		}

		[Fact]
		public void ConstantsAreReadByNameAndThePagesNamed ()
		{
			DBManager.Execute ("INSERT INTO constants (key, value) VALUES ('deliveryPage', 'Привезём за час')");
			Assert.Equal ("Привезём за час", Constants.GetStringConstant ("deliveryPage"));
			// A key with a quote gives null.
			Assert.Null (Constants.GetStringConstant ("it's not there"));
			Assert.Equal ("Доставка", Constants.GetConstantsNames () ["deliveryPage"]);
			Assert.Equal (5, Constants.GetConstantsNames ().Count);
		}

		[Fact]
		public void ContactsComeFromTheFeedsConstants ()
		{
			DBManager.Execute ("INSERT INTO constants (key, value) VALUES ('contactsPage', 'Тверская, 7'), ('phoneForCall', '+74951234567'), " +
				"('feedbackEmail', 'hello@evlelor.example'), ('locationLatitude', '55,758'), ('locationLongitude', 'восток')");
			// Each field comes from a constants row. The comma-decimal latitude parses, and the
			// longitude that is not a number becomes 0.
			Contacts contacts = Contacts.GetFromFeed ();
			Assert.Equal ("Тверская, 7", contacts.Text);
			Assert.Equal ("+74951234567", contacts.Phone);
			Assert.Equal ("hello@evlelor.example", contacts.Email);
			Assert.Equal (55.758, contacts.LocationLatitude);
			Assert.Equal (0, contacts.LocationLongitude);
		}
	}
}
