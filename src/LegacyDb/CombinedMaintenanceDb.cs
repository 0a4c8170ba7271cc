/*
 * Loads the CombinedMaintenance table into CombinedMaintenance objects over a connection that the
 * caller opens and closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb
{
    class CombinedMaintenanceDb
    {
        private readonly SqlConnection mDbConnection;

        public CombinedMaintenanceDb(SqlConnection dbConnection)
        {
            mDbConnection = dbConnection;
        }

        public List<CombinedMaintenance> GetListOfAll()
        {
            // Each call runs one full-table query and closes its reader before returning, because
            // the connection is shared with the other table readers.
            using (SqlCommand command = new SqlCommand("SELECT * FROM CombinedMaintenance", mDbConnection))
            using (var dataReader = command.ExecuteReader())
            {
                var list = new List<CombinedMaintenance>();

                while (dataReader.Read())
                {
                    list.Add(ExtractFromDataReader(dataReader));
                }

                return list;
            }
        }

        private static CombinedMaintenance ExtractFromDataReader(System.Data.Common.DbDataReader dr)
        {
            // ToolId and Type must be non-NULL or the conversion throws. DueDate, Interval, Uses
            // and Interval2 each map NULL to null, so a row with no due date but Interval 30 gives
            // DueDate null and Interval 30.
            return new CombinedMaintenance
                       {
                           ToolId = Convert.ToInt32(dr["ToolId"]),
                           Type = Convert.ToInt32(dr["Type"]),
                           DueDate = Convert.IsDBNull(dr["DueDate"])? null: (DateTime?)Convert.ToDateTime(dr["DueDate"]),
                           Interval = Convert.IsDBNull(dr["Interval"]) ? null : (int?)Convert.ToInt32(dr["Interval"]),
                           Uses = Convert.IsDBNull(dr["Uses"]) ? null : (int?)Convert.ToInt32(dr["Uses"]),
                           Interval2 = Convert.IsDBNull(dr["Interval2"]) ? null : (int?)Convert.ToInt32(dr["Interval2"])
                       };
        }
    }
}
