/*
 * Reads every row of the ChildLocations table into ChildLocation objects, using a connection the
 * caller owns and has already opened; this class neither opens nor closes it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb
{
    class ChildLocationDb
    {
        private readonly SqlConnection mDbConnection;

        public ChildLocationDb(SqlConnection dbConnection)
        {
            mDbConnection = dbConnection;
        }

        public List<ChildLocation> GetListOfAll()
        {
            // The reader is disposed before returning so the shared connection can run the next
            // query; an empty table gives an empty list.
            using (SqlCommand command = new SqlCommand("SELECT * FROM ChildLocations", mDbConnection))
            using (var dataReader = command.ExecuteReader())
            {
                var list = new List<ChildLocation>();

                while (dataReader.Read())
                {
                    list.Add(ExtractFromDataReader(dataReader));
                }

                return list;
            }
        }

        private static ChildLocation ExtractFromDataReader(System.Data.Common.DbDataReader dr)
        {
            // A NULL Location becomes an empty string through Convert.ToString, while a NULL in
            // any other column throws.
            return new ChildLocation
            {
                ChildId = Convert.ToInt32(dr["ChildId"]),
                Location = Convert.ToString(dr["Location"]),
                Deactivated = Convert.ToBoolean(dr["Deactivated"]),
                WorkOrderEntryEnabled = Convert.ToBoolean(dr["WorkOrderEntryEnabled"])
            };
        }
    }
}
