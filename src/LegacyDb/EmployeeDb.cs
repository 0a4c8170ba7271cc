/*
 * Loads the Employees table into Employee objects over a connection the caller has opened and will
 * close.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb
{
    class EmployeeDb
    {
        private readonly SqlConnection mDbConnection;

        public EmployeeDb(SqlConnection dbConnection)
        {
            mDbConnection = dbConnection;
        }

        public List<Employee> GetListOfAll()
        {
            // Every row is read, and the reader is disposed before returning because other readers
            // run on the same connection afterwards.
            using (SqlCommand command = new SqlCommand("SELECT * FROM Employees", mDbConnection))
            using (var dataReader = command.ExecuteReader())
            {
                var list = new List<Employee>();

                while (dataReader.Read())
                {
                    list.Add(ExtractFromDataReader(dataReader));
                }

                return list;
            }
        }

        private static Employee ExtractFromDataReader(System.Data.Common.DbDataReader dr)
        {
            // The three text columns use Convert.ToString, so a NULL number, badge or name becomes
            // an empty string rather than null, while a NULL EmployeeId throws.
            return new Employee
                       {
                            EmployeeId = Convert.ToInt32(dr["EmployeeId"]),
                            EmployeeNumber = Convert.ToString(dr["EmployeeNumber"]),
                            BadgeNumber = Convert.ToString(dr["BadgeNumber"]),
                            EmployeeName = Convert.ToString(dr["EmployeeName"])
                       };
        }



    }
}
