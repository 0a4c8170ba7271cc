/*
 * Round-trips a small LegacyData through Serializer.WriteToFiles and ReadFromFiles: every list,
 * the box parameters and the serial number each get their own .bin file. Six of those files may be
 * missing when reading, and a file holding a type the reader does not accept makes it throw.
 * WriteSample builds the data and writes it to a fresh folder, which each test then reads or
 * alters. The last test checks that an Importer with nothing imported refuses to write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MigrationLegacy.LegacyClasses;
using Xunit;

namespace MigrationLegacy.Tests
{
    public class SerializerTests
    {
        /// <summary>
        /// A serializable type that LegacyData does not use; it is written over colors.bin to
        /// exercise the reader's type check.
        /// </summary>
        [Serializable]
        public class Intruder
        {
            public int Value;
        }

        private static string WriteSample()
        {
            // Fields left unset, such as the second color's Hue and the second tool's ColorTag,
            // stay null, so the round trip covers nulls as well as set values.
            var data = new LegacyData
            {
                ColorList = new List<Color> { new Color { ColorID = 1, Hue = 120 }, new Color { ColorID = 2 } },
                DrawerTrainedDataList = new List<DrawerTrainedData> { new DrawerTrainedData { DrawerID = 1, CamerasTrained = true } },
                PalletList = new List<Pallet> { new Pallet { ChildPalletID = 2, ParentPalletID = 1 } },
                PocketList = new List<Pocket>(),
                ToolList = new List<Tool>
                {
                    new Tool { ToolID = 1, ToolName = "Socket", ImageTimeStamp = new DateTime(2019, 3, 14, 9, 26, 53), ColorTag = 3 },
                    new Tool { ToolID = 2, ToolName = "Wrench" }
                },
                RegionList = new List<ToolRegion> { new ToolRegion { CameraID = 4007, PocketID = 3 } },
                MaintenanceList = new List<CombinedMaintenance>(),
                ToolStatusList = new List<ToolStatus> { new ToolStatus { ToolId = 2, StatusId = 3 } },
                EmployeeList = new List<Employee> { new Employee { EmployeeId = 1, EmployeeName = "Ann" } },
                IssuedToolList = new List<IssuedTool>(),
                ParentLocationList = new List<ParentLocation>(),
                ChildLocationList = new List<ChildLocation> { new ChildLocation { ChildId = 1, Location = "Bay A" } },
                BoxParameters = new Parameters { BoxName = "Line 3", DefaultTolerance = 15 },
                SerialNumber = "SN-1"
            };
            // The last folder level does not exist, so WriteToFiles must create missing folders.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "not yet made");
            Serializer.WriteToFiles(data, folder);
            return folder;
        }

        [Fact]
        public void WrittenFilesReadBackEqual()
        {
            var folder = WriteSample();

            // Fourteen files: one for each of the twelve lists, empty ones included, plus one for
            // the box parameters and one for the serial number.
            Assert.Equal(14, Directory.GetFiles(folder, "*.bin").Length);
            var data = Serializer.ReadFromFiles(folder);
            Assert.Equal(new int?[] { 120, null }, data.ColorList.ConvertAll(c => c.Hue));
            Assert.Equal(new DateTime(2019, 3, 14, 9, 26, 53), data.ToolList[0].ImageTimeStamp);
            Assert.Equal(3, data.ToolList[0].ColorTag);
            Assert.Null(data.ToolList[1].ColorTag);
            Assert.Equal("Bay A", data.ChildLocationList[0].Location);
            Assert.Equal("Line 3", data.BoxParameters.BoxName);
            Assert.Equal(15, data.BoxParameters.DefaultTolerance);
            Assert.Equal("SN-1", data.SerialNumber);
        }

        [Fact]
        public void MissingOptionalFilesGiveEmptyDataAndMissingRequiredFileThrows()
        {
            var folder = WriteSample();
            // These six files are optional: their lists read back empty, and BoxParameters comes
            // back as an object with a null BoxName, not as null.
            foreach (var name in new[] { "statuses.bin", "employees.bin", "issued.bin", "parents.bin", "childs.bin", "boxParameters.bin" })
            {
                File.Delete(Path.Combine(folder, name));
            }

            var data = Serializer.ReadFromFiles(folder);
            Assert.Empty(data.ToolStatusList);
            Assert.Empty(data.EmployeeList);
            Assert.Empty(data.IssuedToolList);
            Assert.Empty(data.ParentLocationList);
            Assert.Empty(data.ChildLocationList);
            Assert.Null(data.BoxParameters.BoxName);
            Assert.Equal("SN-1", data.SerialNumber);

            // sn.bin is required, so reading without it throws FileNotFoundException.
            File.Delete(Path.Combine(folder, "sn.bin"));
            Assert.Throws<FileNotFoundException>(() => Serializer.ReadFromFiles(folder));
        }

        [Fact]
        public void TypeOutsideAllowListIsRejected()
        {
            var folder = WriteSample();
            using (var stream = File.Create(Path.Combine(folder, "colors.bin")))
            {
                new BinaryFormatter().Serialize(stream, new Intruder { Value = 1 });
            }

            Assert.Throws<SerializationException>(() => Serializer.ReadFromFiles(folder));
        }

        [Fact]
        public void WritingBeforeImportThrows()
        {
            // Assert.Throws matches the exact type, so the importer must throw System.Exception
            // itself, not a subclass.
            var error = Assert.Throws<Exception>(() => new Importer().WriteLegacyDbDataToFile(Path.GetTempPath()));
            Assert.Equal("Import data before writing to file", error.Message);
        }
    }
}
