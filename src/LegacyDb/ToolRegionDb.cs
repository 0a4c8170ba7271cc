/*
 * Loads every ToolRegions row into ToolRegion objects over the caller's open connection; an empty
 * table yields an empty list.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb {
    class ToolRegionDb {
        private readonly SqlConnection mDbConnection;

        public ToolRegionDb(SqlConnection dbConnection) {
            mDbConnection = dbConnection;
        }

        /// <summary>
        /// Each row is converted as it is read, so one bad row throws and the load returns nothing.
        /// </summary>
        public List<ToolRegion> GetListOfAll() {

            const string SQL = "SELECT * FROM ToolRegions";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    var dbList = new List<ToolRegion>();
                    while (readerSql.Read()) {
                        dbList.Add(ExtractFromDataReader(readerSql));
                    }
                    return dbList;
                }
            }
        }

        /// <summary>
        /// cameraID is required and throws through Convert.ToInt32 if NULL; camera, pixelCount and
        /// PocketId are each checked and become null when NULL.
        /// </summary>
        private static ToolRegion ExtractFromDataReader(DbDataReader dr) {
            return new ToolRegion {
                CameraID = System.Convert.ToInt32(dr["cameraID"]),
                Camera = (System.Convert.IsDBNull(dr["camera"])) ? (int?)null : System.Convert.ToInt32(dr["camera"]),
                PixelCount = (System.Convert.IsDBNull(dr["pixelCount"])) ? (int?)null : System.Convert.ToInt32(dr["pixelCount"]),
                PocketID = (System.Convert.IsDBNull(dr["PocketId"])) ? (int?)null : System.Convert.ToInt32(dr["PocketId"])
            };
        }
    }
}
