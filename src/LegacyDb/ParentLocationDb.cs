/*
 * Loads every ParentLocations row into ParentLocation objects through the caller's open
 * connection, using one reader per call.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb {
    class ParentLocationDb {
        private readonly SqlConnection mDbConnection;

        public ParentLocationDb(SqlConnection dbConnection) {
            mDbConnection = dbConnection;
        }

        /// <summary>
        /// Rows are built in reader order; an empty table gives an empty list, never null.
        /// </summary>
        public List<ParentLocation> GetListOfAll() {

            const string SQL = "SELECT * FROM ParentLocations";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    var dbList = new List<ParentLocation>();
                    while (readerSql.Read()) {
                        dbList.Add(ExtractFromDataReader(readerSql));
                    }
                    return dbList;
                }
            }
        }

        /// <summary>
        /// No column is checked for NULL here: a NULL Location becomes an empty string through
        /// Convert.ToString, while a NULL id or flag makes Convert throw.
        /// </summary>
        private static ParentLocation ExtractFromDataReader(DbDataReader dr) {
            return new ParentLocation {
                ParentId = System.Convert.ToInt32(dr["ParentId"]),
                Location = System.Convert.ToString(dr["Location"]),
                Deactivated = System.Convert.ToBoolean(dr["Deactivated"]),
                WorkOrderEntryEnabled = System.Convert.ToBoolean(dr["WorkOrderEntryEnabled"])
            };
        }
    }
}
