/*
 * Tests PortCheck.CheckServicePort against real SQLite files. The ini names the master and storage
 * databases, and the master's NetworkInfo row is the source. The check must copy that row into the
 * storage database and the master port into the ini. xUnit builds a new instance per test, so the
 * constructor's ini writes and Dispose's deletions bracket every test.
 */
using System;
using System.Data.Common;
using System.IO;
using MSLib.Control.DB;
using MSLib.Diagnostics.SOLRALIX;
using MSLib.MSInfo;
using Xunit;

namespace MSLib.Tests
{
    public class CheckServicePortTests : RootTest, IDisposable
    {
        // Under MONO_IOMAP Mono.Data.Sqlite maps the backslash too: the files are in <root>/system/.
        private static readonly string MasterDb = Root + @"system\TEST_MASTER.mdb";
        private static readonly string StorageDb = Root + @"system\TEST_STORAGE.mdb";
        /// <summary>
        /// The same provider OLEDBAdapter is switched to in the constructor, so the helpers and the
        /// code under test open the same files the same way.
        /// </summary>
        private static readonly DbProviderFactory Sqlite = DbProviderFactories.GetFactory("Mono.Data.Sqlite");

        public CheckServicePortTests()
        {
            OLEDBAdapter.ProviderName = "Mono.Data.Sqlite";
            Directory.CreateDirectory(Root + "system");
            // DBVersion and SSDBVersion name the database files, which points the check at the
            // test files instead of the default ones.
            MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "DBVersion", "TEST_MASTER");
            MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "SSDBVersion", "TEST_STORAGE");
            // MasterPort starts at 1 so each test can tell whether the check wrote the master's
            // port into the ini.
            MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "MasterPort", "1");
        }

        public void Dispose()
        {
            File.Delete(MasterDb);
            File.Delete(StorageDb);
        }

        /// <summary>
        /// A database made from the shipped schema, holding one row when ports are given.
        /// </summary>
        private static void MakeDb(string path, params object[] ports)
        {
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql"));
            Exec(path, schema);
            // The port values bind in order to the unnamed placeholders; with no ports the table
            // stays empty, like a storage database before its first copy.
            if (ports.Length > 0)
                Exec(path, "INSERT INTO NetworkInfo (MasterControlPort, StorageControlPort) VALUES (?, ?)", ports);
        }

        private static object[] Row(string path)
        {
            using (DbConnection conn = Open(path))
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT MasterControlPort, StorageControlPort FROM NetworkInfo";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // Exactly one row must exist; a second Read returning true would mean the
                    // check inserted a row instead of updating it.
                    Assert.True(reader.Read());
                    object[] row = { Convert.ToInt32(reader[0]), Convert.ToInt32(reader[1]) };
                    Assert.False(reader.Read());
                    return row;
                }
            }
        }

        private static void Exec(string path, string sql, params object[] values)
        {
            using (DbConnection conn = Open(path))
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                // Parameters are added without names, so they bind by position to the ? marks.
                foreach (object value in values)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.Value = value;
                    cmd.Parameters.Add(param);
                }
                cmd.ExecuteNonQuery();
            }
        }

        private static DbConnection Open(string path)
        {
            // Each helper call opens and closes its own connection, so no handle is left open when
            // Dispose deletes the files.
            DbConnection conn = Sqlite.CreateConnection();
            conn.ConnectionString = "Data Source=" + path;
            conn.Open();
            return conn;
        }

        [Fact]
        public void NetworkSettingsAreCopiedToTheStorageDatabase()
        {
            MakeDb(MasterDb, 4600, 4520);
            MakeDb(StorageDb);
            Assert.True(PortCheck.CheckServicePort());
            Assert.Equal(new object[] { 4600, 4520 }, Row(StorageDb));
            // The ini takes the master's port as text, replacing the sentinel 1.
            Assert.Equal("4600", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "MasterPort"));

            // a second run updates the row it wrote
            Exec(MasterDb, "UPDATE NetworkInfo SET StorageControlPort = ?", 4530);
            Assert.True(PortCheck.CheckServicePort());
            Assert.Equal(new object[] { 4600, 4530 }, Row(StorageDb));
        }

        [Fact]
        public void MissingStorageDatabaseFailsAfterMasterPortIsWritten()
        {
            MakeDb(MasterDb, 4600, 4520);
            // The ini has already changed even though the check fails, so the port write comes
            // before the storage copy.
            Assert.False(PortCheck.CheckServicePort());
            Assert.Equal("4600", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "MasterPort"));
        }

        [Fact]
        public void MissingMasterDatabaseFails()
        {
            MakeDb(StorageDb);
            Assert.False(PortCheck.CheckServicePort());
            // With no master database the ini keeps the sentinel, so nothing is written when the
            // source cannot be read.
            Assert.Equal("1", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "MasterPort"));
        }
    }
}
