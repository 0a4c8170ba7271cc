/*
 * Reads every row of the Pallets table into Pallet objects over a connection that the caller
 * supplies and must already have opened.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb {
    public class PalletDb {
        private readonly SqlConnection mDbConnection;

        /// <summary>
        /// Internal, so only this assembly can build it; the connection is stored here but never
        /// opened or disposed.
        /// </summary>
        internal PalletDb(SqlConnection dbConnection) {
            mDbConnection = dbConnection;
        }

        public List<Pallet> GetListOfAll() {
            const string cmdText = "SELECT * FROM Pallets";

            using (var dynSqlCmd = new SqlCommand(cmdText, mDbConnection)) {
                using (var readerSql = dynSqlCmd.ExecuteReader()) {
                    var objList = new List<Pallet>();
                    while (readerSql.Read()) {
                        objList.Add(ExtractFromDataReader(readerSql));
                    }
                    return objList;
                }
            }
        }

        private static Pallet ExtractFromDataReader(DbDataReader dr) {
            // Both ids are required: a NULL in either column makes Convert.ToInt32 throw, which
            // aborts the whole read.
            return new Pallet {ChildPalletID = System.Convert.ToInt32(dr["ChildPalletId"]), ParentPalletID = System.Convert.ToInt32(dr["ParentPalletId"])};
        }
    }
}
