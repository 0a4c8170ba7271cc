/*
 * Loads the Colors table into Color objects over a connection the caller opened; this class does
 * not close it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb
{
    class ColorDb
    {
        private readonly SqlConnection mDbConnection;

        public ColorDb(SqlConnection dbConnection)
        {
            mDbConnection = dbConnection;
        }

        public List<Color> GetListOfAll()
        {
            // Rows come back in whatever order the server returns them; disposing the reader frees
            // the connection for the next table's query.
            using (SqlCommand command = new SqlCommand("SELECT * FROM Colors", mDbConnection))
            using (var dataReader = command.ExecuteReader())
            {
                var list = new List<Color>();

                while (dataReader.Read())
                {
                    list.Add(ExtractFromDataReader(dataReader));
                }

                return list;
            }
        }
       

        private static Color ExtractFromDataReader(System.Data.Common.DbDataReader dr)
        {
            // Hue, saturation, intensity and amount may be NULL and map to null. colorID, Type and
            // ToolRegionId are required, and a NULL there throws InvalidCastException. For
            // example, a row with hue NULL and saturation 40 gives Hue null and Saturation 40.
            return new Color
                                     {
                                         ColorID = Convert.ToInt32(dr["colorID"]),
                                         Hue = Convert.IsDBNull(dr["hue"]) ? null : (int?)Convert.ToInt32(dr["hue"]),
                                         Saturation = Convert.IsDBNull(dr["saturation"]) ? null : (int?)Convert.ToInt32(dr["saturation"]),
                                         Intensity = Convert.IsDBNull(dr["intensity"]) ? null : (int?)Convert.ToInt32(dr["intensity"]),
                                         Amount = Convert.IsDBNull(dr["amount"]) ? null : (int?)Convert.ToInt32(dr["amount"]),
                                         Type = Convert.ToInt32(dr["Type"]),
                                         ToolRegionId = Convert.ToInt32(dr["ToolRegionId"])
                                     };
        }
    }
}
