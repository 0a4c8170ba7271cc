/*
 * Loads every Pockets row into Pocket objects over the caller's open connection and returns an
 * empty list for an empty table.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb {
    class PocketDb {
        private readonly SqlConnection mDbConnection;

        public PocketDb(SqlConnection dbConnection) {
            mDbConnection = dbConnection;
        }

        /// <summary>
        /// Each row is converted as soon as it is read, so a bad value in any row aborts the load
        /// and discards the rows read before it.
        /// </summary>
        public List<Pocket> GetListOfAll() {

            const string SQL = "SELECT * FROM Pockets";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    var dbList = new List<Pocket>();
                    while (readerSql.Read()) {
                        dbList.Add(ExtractFromDataReader(readerSql));
                    }
                    return dbList;
                }
            }
        }

        /// <summary>
        /// The id, drawer and four geometry columns are required and throw on NULL through
        /// Convert.ToInt32; only Tolerance is checked, and a NULL there becomes null.
        /// </summary>
        private static Pocket ExtractFromDataReader(DbDataReader dr) {
            return new Pocket {
                PocketID = System.Convert.ToInt32(dr["PocketId"]),
                Drawer = System.Convert.ToInt32(dr["Drawer"]),
                X = System.Convert.ToInt32(dr["X"]),
                Y = System.Convert.ToInt32(dr["Y"]),
                Width = System.Convert.ToInt32(dr["Width"]),
                Height = System.Convert.ToInt32(dr["Height"]),
                Tolerance = (System.Convert.IsDBNull(dr["Tolerance"])) ? (int?)null : System.Convert.ToInt32(dr["Tolerance"])
            };
        }
    }
}
