/*
 * Loads every ToolStatuses row into ToolStatus objects through the caller's open connection and
 * returns an empty list when the table is empty.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb {
    class ToolStatusDb {
        private readonly SqlConnection mDbConnection;

        public ToolStatusDb(SqlConnection dbConnection) {
            mDbConnection = dbConnection;
        }

        /// <summary>
        /// The reader and command are disposed on every exit, including when a row conversion
        /// throws.
        /// </summary>
        public List<ToolStatus> GetListOfAll() {
            const string SQL = "SELECT * FROM ToolStatuses";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    var dbList = new List<ToolStatus>();
                    while (readerSql.Read()) {
                        dbList.Add(ExtractFromDataReader(readerSql));
                    }
                    return dbList;
                }
            }
        }

        /// <summary>
        /// Only EmployeeId may be NULL, and it becomes null; a NULL in ToolId, StatusId,
        /// DateApplied, State or Notify makes the Convert call throw.
        /// </summary>
        private static ToolStatus ExtractFromDataReader(DbDataReader dr) {
            return new ToolStatus {
                ToolId = System.Convert.ToInt32(dr["ToolId"]),
                StatusId = System.Convert.ToInt32(dr["StatusId"]),
                EmployeeId = (System.Convert.IsDBNull(dr["EmployeeId"])) ? (int?)null : System.Convert.ToInt32(dr["EmployeeId"]),
                DateApplied = System.Convert.ToDateTime(dr["DateApplied"]),
                State = System.Convert.ToInt32(dr["State"]),
                Notify = System.Convert.ToInt32(dr["Notify"])
            };
        }
    }

}
