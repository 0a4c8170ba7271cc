/*
 * Loads the IssuedTools table into IssuedTool objects over a connection the caller owns and has
 * already opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb
{
    class IssuedToolDb
    {
        private readonly SqlConnection mDbConnection;

        public IssuedToolDb(SqlConnection dbConnection)
        {
            mDbConnection = dbConnection;
        }

        public List<IssuedTool> GetListOfAll()
        {
            // Reads every row, then disposes the reader so the shared connection can serve the
            // next query.
            using (SqlCommand command = new SqlCommand("SELECT * FROM IssuedTools", mDbConnection))
            using (var dataReader = command.ExecuteReader())
            {
                var list = new List<IssuedTool>();

                while (dataReader.Read())
                {
                    list.Add(ExtractFromDataReader(dataReader));
                }

                return list;
            }
        }

        private static IssuedTool ExtractFromDataReader(System.Data.Common.DbDataReader dr)
        {
            // ToolID, DateIssued and EmployeeId must be present or the conversion throws.
            // ParentId, ChildId and WorkOrder map NULL to null. WorkOrder is checked explicitly so
            // that a NULL stays null instead of becoming an empty string.
            return new IssuedTool
            {
                ToolID = Convert.ToInt32(dr["ToolID"]),
                DateIssued = Convert.ToDateTime(dr["DateIssued"]),
                EmployeeId = Convert.ToInt32(dr["EmployeeId"]),
                ParentId = Convert.IsDBNull(dr["ParentId"]) ? null : (int?)Convert.ToInt32(dr["ParentId"]),
                ChildId = Convert.IsDBNull(dr["ChildId"]) ? null : (int?)Convert.ToInt32(dr["ChildId"]),
                WorkOrder = Convert.IsDBNull(dr["WorkOrder"]) ? null : Convert.ToString(dr["WorkOrder"]),
            };
        }
    }
}
