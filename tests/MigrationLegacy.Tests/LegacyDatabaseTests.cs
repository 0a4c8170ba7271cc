using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using MigrationLegacy.Stubs.SqlServer;
using Xunit;

namespace MigrationLegacy.Tests
{
    /// <summary>
    /// Each test starts its own SQL Server stand-in (stubs/SqlServer) with the sample legacy database.
    /// </summary>
    public class LegacyDatabaseTests : IDisposable
    {
        private readonly TdsServer mServer;

        private readonly string mConnectionString;

        public LegacyDatabaseTests()
        {
            mServer = new TdsServer(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "legacy.sql")));
            mConnectionString = "Server=127.0.0.1," + mServer.Start(0) + ";User ID=sa;Password=unused";
        }

        public void Dispose()
        {
            // Closes the connections SqlClient keeps pooled for this connection string before the
            // server and its SQLite database go away.
            SqlConnection.ClearAllPools();
            mServer.Dispose();
        }

        private void Run(string sql, string name = null, string value = null)
        {
            using (var connection = new SqlConnection(mConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                if (name != null)
                {
                    command.Parameters.AddWithValue(name, value);
                }
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ImportedDatabaseIsWrittenAndReadBack()
        {
            var importer = new Importer();
            Assert.Equal("SN-2016-0457", importer.ImportLegacyDbData(mConnectionString));
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            importer.WriteLegacyDbDataToFile(folder);
            var data = Serializer.ReadFromFiles(folder);

            // The counts follow the order of the list: colors, trained drawers, pallets, pockets,
            // tools, regions, maintenance, statuses, employees, issued tools, parent locations and
            // child locations.
            Assert.Equal(new[] { 3, 2, 2, 3, 3, 3, 2, 2, 2, 2, 2, 2 }, new[]
            {
                data.ColorList.Count, data.DrawerTrainedDataList.Count, data.PalletList.Count, data.PocketList.Count,
                data.ToolList.Count, data.RegionList.Count, data.MaintenanceList.Count, data.ToolStatusList.Count,
                data.EmployeeList.Count, data.IssuedToolList.Count, data.ParentLocationList.Count, data.ChildLocationList.Count
            });
            Assert.Null(data.ColorList[1].Hue);
            Assert.Equal(new DateTime(2019, 3, 14, 9, 26, 53), data.ToolList[0].ImageTimeStamp);
            Assert.True(data.ToolList[0].VerificationRequired);
            Assert.False(data.ToolList[1].VerificationRequired);
            Assert.Equal(new int?[] { 3, null, 1 }, data.ToolList.Select(t => t.ColorTag));
            Assert.Equal(4007, data.RegionList[1].CameraID);
            Assert.Null(data.IssuedToolList[1].WorkOrder);
            Assert.Equal(new[] { 2, 1 }, data.ToolStatusList.Select(s => s.State));
            Assert.Equal(15, data.BoxParameters.DefaultTolerance);
            Assert.Null(data.BoxParameters.ScannerConfiguration);
            Assert.Equal("Line 3 Cabinet", data.BoxParameters.BoxName);
            Assert.Equal(new DateTime(2021, 9, 1, 10, 30, 0), data.BoxParameters.InspectionDate);
        }

        [Fact]
        public void OlderDatabasesAndFailingQueries()
        {
            // With ColorTag dropped from Tools, the import is expected to succeed and to give
            // every tool a null ColorTag.
            Run("ALTER TABLE Tools DROP COLUMN ColorTag");
            var importer = new Importer();
            importer.ImportLegacyDbData(mConnectionString);
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            importer.WriteLegacyDbDataToFile(folder);
            Assert.All(Serializer.ReadFromFiles(folder).ToolList, tool => Assert.Null(tool.ColorTag));

            // With no SerialNumber row, ImportLegacyDbData is expected to return null and not
            // throw.
            Run("DELETE FROM Parameters WHERE Name = @name", "@name", "SerialNumber");
            Assert.Null(new Importer().ImportLegacyDbData(mConnectionString));

            Run("DROP TABLE Pallets");
            Assert.Throws<SqlException>(() => new Importer().ImportLegacyDbData(mConnectionString));
        }
    }
}
