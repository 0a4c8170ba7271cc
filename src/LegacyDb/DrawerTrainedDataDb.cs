/*
 * Loads the DrawersTrained table into DrawerTrainedData objects over a connection that is opened
 * and closed elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb
{
    class DrawerTrainedDataDb
    {
        private readonly SqlConnection mDbConnection;

        public DrawerTrainedDataDb(SqlConnection dbConnection)
        {
            mDbConnection = dbConnection;
        }

        public List<DrawerTrainedData> GetListOfAll()
        {
            // Reads all rows into a list, which is empty when the table is empty, then disposes
            // the reader so the shared connection is free again.
            using (SqlCommand command = new SqlCommand("SELECT * FROM DrawersTrained", mDbConnection))
            using (var dataReader = command.ExecuteReader())
            {
                var list = new List<DrawerTrainedData>();

                while (dataReader.Read())
                {
                    list.Add(ExtractFromDataReader(dataReader));
                }

                return list;
            }
        }
        
        private static DrawerTrainedData ExtractFromDataReader(System.Data.Common.DbDataReader dr)
        {
            // Only NumTools may be NULL. A NULL DrawerId, CamerasTrained, AbsentSigTrained or
            // PresentSigTrained makes its Convert call throw, which aborts the whole legacy read.
            return new DrawerTrainedData
                       {
                           DrawerID = Convert.ToInt32(dr["DrawerId"]),
                           CamerasTrained = Convert.ToBoolean(dr["CamerasTrained"]),
                           NumTools = Convert.IsDBNull(dr["NumTools"]) ? null : (int?)Convert.ToInt32(dr["NumTools"]),
                           AbsentSigTrained = Convert.ToBoolean(dr["AbsentSigTrained"]),
                           PresentSigTrained = Convert.ToBoolean(dr["PresentSigTrained"])
                       };
        }
    }
}
