/*
 * Builds one Parameters object from a name-value table by issuing a separate query for each
 * setting on the caller's open connection. Each lookup selects a single typed value column for one
 * name. It opens and disposes its own reader before the next lookup runs. A missing row or a NULL
 * value becomes null.
 */
using System;
using System.Data.SqlClient;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.LegacyDb {
    class ParametersDb {
        private readonly SqlConnection mDbConnection;

        public ParametersDb(SqlConnection dbConnection) {
            mDbConnection = dbConnection;
        }

        /// <summary>
        /// Makes ten round trips in this order; if any of them throws, no partial object is
        /// returned.
        /// </summary>
        public Parameters GetListOfAll() {

            return new Parameters {
                LockDelayCount = GetParamLongValue("LockDelayCount"),
                UnlockDelayCount = GetParamLongValue("UnlockDelayCount"),
                RfidReadTimeMilliSecs = GetParamLongValue("RfidReadTimeMilliSecs"),
                ScannerConfiguration = GetParamLongValue("ScannerConfiguration"),
                DefaultTolerance = GetParamLongValue("DefaultTolerance"),
                CameraTargetIntensity = GetParamLongValue("CameraTargetIntensity"),
                RfidDiagnosticTag = GetParamStringValue("RfidDiagnosticTag"),
                BoxId = GetParamStringValue("BoxId"),
                BoxName = GetParamStringValue("BoxName"),
                InspectionDate = GetParamDateTimeValue("InspectionDate")
            };

        }

        /// <summary>
        /// Only the first matching row is read, so with duplicate names the value depends on the
        /// server's row order; a ValueLong outside the Int32 range makes Convert.ToInt32 throw
        /// OverflowException.
        /// </summary>
        private int? GetParamLongValue(string paramName) {
            const string SQL = "SELECT ValueLong FROM Parameters WHERE Name = @paramName";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                // The name is sent as a parameter, so it is never spliced into the SQL text.
                dynamicSql.Parameters.Add(new SqlParameter("@paramName", paramName));
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    if (readerSql.Read()) {
                        // IsDBNull is checked first because Convert.ToInt32 throws on DBNull.
                        return Convert.IsDBNull(readerSql[0]) ? (int?)null : System.Convert.ToInt32(readerSql[0]);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Same pattern as GetParamLongValue, but reads ValueText.
        /// </summary>
        private string GetParamStringValue(string paramName) {
            const string SQL = "SELECT ValueText FROM Parameters WHERE Name = @paramName";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                dynamicSql.Parameters.Add(new SqlParameter("@paramName", paramName));
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    if (readerSql.Read()) {
                        return Convert.IsDBNull(readerSql[0]) ? null : System.Convert.ToString(readerSql[0]);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Same pattern again, reading ValueDateTime and converting it with Convert.ToDateTime.
        /// </summary>
        private DateTime? GetParamDateTimeValue(string paramName) {
            const string SQL = "SELECT ValueDateTime FROM Parameters WHERE Name = @paramName";
            using (var dynamicSql = new SqlCommand(SQL, mDbConnection)) {
                dynamicSql.Parameters.Add(new SqlParameter("@paramName", paramName));
                using (var readerSql = dynamicSql.ExecuteReader()) {
                    if (readerSql.Read()) {
                        return Convert.IsDBNull(readerSql[0]) ? (DateTime?)null : System.Convert.ToDateTime(readerSql[0]);
                    }
                    return null;
                }
            }
        }
    }
}
