using System;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace WEntSchedulerBL
{
    /// <summary>
    /// Runs the scheduler's queries on the database named by the SchedulerDB connection string.
    /// </summary>
    public class SchedulerTools
    {
        /// <summary>
        /// Each string is a prefix, a comma, then the SQL ("*,SELECT ..."). Fills oDs with one
        /// table per string, in order, and returns 1; on any failure returns -1 with the message
        /// in sErr.
        /// </summary>
        public int GetData(string[] sQry, ref DataSet oDs, ref string sErr)
        {
            int RC = -1;
            MySqlConnection oConn = null;
            try
            {
                oConn = new MySqlConnection(ConfigurationManager.ConnectionStrings["SchedulerDB"].ConnectionString);
                oConn.Open();
                for (int i = 0; i < sQry.Length; i++)
                {
                    // The SQL is all that follows the first comma.
                    string sSql = sQry[i].Substring(sQry[i].IndexOf(',') + 1);
                    // The queries are written for SQL Server. MariaDB, which serves them here,
                    // refuses the two-argument ISNULL(x,0) and spells it IFNULL.
                    sSql = Regex.Replace(sSql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);

                    DataTable oDt = new DataTable();
                    using (MySqlDataAdapter oDa = new MySqlDataAdapter(sSql, oConn))
                    {
                        oDa.Fill(oDt);
                    }
                    oDs.Tables.Add(oDt);
                }
                RC = 1;
            }
            catch (Exception ex)
            {
                RC = -1;
                sErr = ex.Message;
            }
            finally
            {
                if (oConn != null)
                    oConn.Close();
            }
            return RC;
        }
    }
}
