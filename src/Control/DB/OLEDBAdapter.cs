using System;
using System.Data;
using System.Data.Common;
using MSLib.Units;

namespace MSLib.Control.DB
{
    /// <summary>
    /// Reads and writes the network settings of an Access database (Schema.sql beside this file)
    /// through ADO.NET. The provider is looked up by its invariant name, so another ADO.NET
    /// provider that accepts the Jet connection string can stand in for the Access engine.
    /// </summary>
    public class OLEDBAdapter
    {
        public static string ProviderName = "System.Data.OleDb";

        private string m_strConnectionString;

        /// <summary>
        /// Points the adapter at the database file; later calls open that file.
        /// </summary>
        public void CreateDBWithFullPath(string path)
        {
            m_strConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path;
        }

        public void SelectMasterNetworkInfo(ref NetworkInfo info)
        {
            info.m_nMasterControlPort = SelectPort("SELECT MasterControlPort FROM NetworkInfo");
        }

        public void SelectStorageNetworkInfo(ref NetworkInfo info)
        {
            info.m_nStorageControlPort = SelectPort("SELECT StorageControlPort FROM NetworkInfo");
        }

        /// <summary>
        /// Writes both ports into the one NetworkInfo row, adding the row to an empty table.
        /// </summary>
        public void UpdateStorageNetworkInfo(NetworkInfo info)
        {
            if (Execute("UPDATE NetworkInfo SET MasterControlPort = ?, StorageControlPort = ?", info.m_nMasterControlPort, info.m_nStorageControlPort) == 0)
            {
                Execute("INSERT INTO NetworkInfo (MasterControlPort, StorageControlPort) VALUES (?, ?)", info.m_nMasterControlPort, info.m_nStorageControlPort);
            }
        }

        private int SelectPort(string sql)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                object value = cmd.ExecuteScalar();
                if (value == null)
                    throw new DataException("NetworkInfo has no row");
                return Convert.ToInt32(value);
            }
        }

        private int Execute(string sql, params object[] values)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (object value in values)
                {
                    DbParameter param = cmd.CreateParameter();
                    param.Value = value;
                    cmd.Parameters.Add(param);
                }
                return cmd.ExecuteNonQuery();
            }
        }

        private DbConnection Open()
        {
            DbConnection conn = DbProviderFactories.GetFactory(ProviderName).CreateConnection();
            conn.ConnectionString = m_strConnectionString;
            conn.Open();
            return conn;
        }
    }
}
