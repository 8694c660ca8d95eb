// Stand-in for the scheduler business layer's task processes (fetching correspondence,
// notification and escalation mails, PDF publishing, thumbnails, replication and the rest),
// which are not part of this source. It names each task that it is handed on standard output.
using System;
using System.Data;

namespace WEntSchedulerBL
{
    public class CTools
    {
        /// <summary>
        /// Writes one line for each column of each row of the first table whose value is not 0,
        /// naming that column, and returns 1.
        /// </summary>
        public int CallProcessFunctions(ref DataSet oDs, ref string sErr)
        {
            foreach (DataRow oRow in oDs.Tables[0].Rows)
            {
                foreach (DataColumn oCol in oDs.Tables[0].Columns)
                {
                    if (Convert.ToString(oRow[oCol]) != "0")
                        Console.WriteLine(oCol.ColumnName);
                }
            }
            return 1;
        }
    }
}
