// Stand-in for the phone suite's SDK, which is not part of this program.
using System;
using System.Data;
using System.Data.SQLite;

namespace PriviZo.SDK.Utility
{
    /// <summary>
    /// Runs SQL on an open SQLite connection; on failure msg holds the error.
    /// </summary>
    public static class SQLiteClass
    {
        /// <summary>
        /// Runs a query; null on failure.
        /// </summary>
        public static IDataReader ExecuteReader(string sql, SQLiteConnection conn, ref string msg)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(sql, conn);
                return command.ExecuteReader();
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Runs a statement, in the transaction and with the parameters where given; the rows changed, or -1 on failure.
        /// </summary>
        public static int ExecuteNoneQuery(string sql, SQLiteConnection conn, SQLiteTransaction trans, SQLiteParameter[] parameters, ref string msg)
        {
            try
            {
                using (SQLiteCommand command = new SQLiteCommand(sql, conn, trans))
                {
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return -1;
            }
        }
    }
}
