/*
 * Gathers the whole legacy database into one LegacyData object. It runs one table reader after
 * another on a single open connection supplied by the caller, then looks up the serial number in
 * the Parameters table.
 */
using System;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb
{
    public class LegacyDataDb
    {
        private readonly SqlConnection mDbConnection;

        public LegacyDataDb(SqlConnection dbConnection)
        {
            mDbConnection = dbConnection;
        }

        public LegacyData Read()
        {
            // Object initializer assignments run in written order, so the queries run one at a
            // time and each reader is closed before the next starts. Any failing query throws out
            // of Read, and no partial object is returned.
            return new LegacyData
                       {
                           ColorList = new ColorDb(mDbConnection).GetListOfAll(),
                           DrawerTrainedDataList = new DrawerTrainedDataDb(mDbConnection).GetListOfAll(),
                           PalletList = new PalletDb(mDbConnection).GetListOfAll(),
                           PocketList = new PocketDb(mDbConnection).GetListOfAll(),
                           RegionList = new ToolRegionDb(mDbConnection).GetListOfAll(),
                           ToolList = new ToolDb(mDbConnection).GetListOfAll(),
                           MaintenanceList = new CombinedMaintenanceDb(mDbConnection).GetListOfAll(),
                           ToolStatusList = new ToolStatusDb(mDbConnection).GetListOfAll(),
                           EmployeeList = new EmployeeDb(mDbConnection).GetListOfAll(),
                           IssuedToolList = new IssuedToolDb(mDbConnection).GetListOfAll(),
                           ParentLocationList = new ParentLocationDb(mDbConnection).GetListOfAll(),
                           ChildLocationList = new ChildLocationDb(mDbConnection).GetListOfAll(),
                           BoxParameters = new ParametersDb(mDbConnection).GetListOfAll(),
                           SerialNumber = ReadSerialNumber()
                       };
        }

        /// <summary>
        /// Returns ValueText from the first matching row, or null if there is none. A row whose
        /// ValueText is NULL yields an empty string instead, because Convert.ToString turns DBNull
        /// into one.
        /// </summary>
        private string ReadSerialNumber()
        {
            using (SqlCommand command = new SqlCommand("SELECT ValueText FROM Parameters WHERE Name = 'SerialNumber'", mDbConnection))
            using (SqlDataReader dr = command.ExecuteReader())
            {
                if (dr.Read())
                {
                    return Convert.ToString(dr[0]);
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
