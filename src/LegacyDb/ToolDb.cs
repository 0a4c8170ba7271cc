/*
 * Loads every Tools row into Tool objects, first checking the schema for a ColorTag column so that
 * tables without it still load. The check runs as its own scalar query. Its result goes to the
 * per-row conversion, which reads ColorTag only when the column exists.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb {
    class ToolDb {
        private readonly SqlConnection mDbConnection;

        public ToolDb(SqlConnection dbConnection) {
            mDbConnection = dbConnection;
        }

        public List<Tool> GetListOfAll() {
            // Runs before the reader opens, so the scalar query does not overlap the Tools reader
            // on the shared connection.
            var includeColorTagColumn = DoesColorTagColumnExist();

            const string SQL = "SELECT * FROM Tools";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    var dbList = new List<Tool>();
                    while (readerSql.Read()) {
                        dbList.Add(ExtractFromDataReader(readerSql, includeColorTagColumn));
                    }
                    return dbList;
                }
            }
        }

        /// <summary>
        /// Asks INFORMATION_SCHEMA for a Tools table with a ColorTag column, and the server returns
        /// 1 or 0 as an int that the cast unboxes. The lookup is not limited to one schema, so a
        /// Tools table in any schema counts.
        /// </summary>
        private bool DoesColorTagColumnExist() {
            const string SQL = @"IF EXISTS
                (select column_name from INFORMATION_SCHEMA.columns WHERE table_name = 'Tools' and column_name = 'ColorTag')
                SELECT 1 ELSE SELECT 0";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                return (int)dynamicSql.ExecuteScalar() == 1;
            }
        }

        /// <summary>
        /// The five required columns convert directly: a NULL in ToolName or PartNumber becomes an
        /// empty string through Convert.ToString, and the others throw. The remaining columns map
        /// NULL to null. When includeColorTagColumn is false, the conditional never evaluates
        /// dr["ColorTag"], because reading an absent column by name throws.
        /// </summary>
        private static Tool ExtractFromDataReader(DbDataReader dr, bool includeColorTagColumn) {
            return new Tool {
                ToolID = System.Convert.ToInt32(dr["ToolID"]),
                ToolName = System.Convert.ToString(dr["ToolName"]),
                PartNumber = System.Convert.ToString(dr["PartNumber"]),
                Drawer = System.Convert.ToInt32(dr["Drawer"]),
                VerificationRequired = System.Convert.ToBoolean(dr["VerificationRequired"]),
                UserDefined01 = (System.Convert.IsDBNull(dr["UserDefined01"])) ? null : System.Convert.ToString(dr["UserDefined01"]),
                UserDefined02 = (System.Convert.IsDBNull(dr["UserDefined02"])) ? null : System.Convert.ToString(dr["UserDefined02"]),
                DefaultPartNumber = (System.Convert.IsDBNull(dr["DefaultPartNumber"])) ? null : System.Convert.ToString(dr["DefaultPartNumber"]),
                DefaultToolName = (System.Convert.IsDBNull(dr["DefaultToolName"])) ? null : System.Convert.ToString(dr["DefaultToolName"]),
                PocketID = (System.Convert.IsDBNull(dr["PocketId"])) ? (int?)null : System.Convert.ToInt32(dr["PocketId"]),
                Tag = (System.Convert.IsDBNull(dr["Tag"])) ? null : System.Convert.ToString(dr["Tag"]),
                ImageTimeStamp = (System.Convert.IsDBNull(dr["ImageTimeStamp"])) ? (System.DateTime?)null : System.Convert.ToDateTime(dr["ImageTimeStamp"]),
                ColorTag = (!includeColorTagColumn) ? (int?)null : ((System.Convert.IsDBNull(dr["ColorTag"])) ? (int?)null : System.Convert.ToInt32(dr["ColorTag"]))
            };
        }
    }
}
