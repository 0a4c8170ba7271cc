/*
 * Command-line driver: it takes a connection string, an output folder and primary or secondary,
 * imports the legacy database through one Importer and writes it to the output folder. It then
 * copies three legacy folders below the chosen root into fixed subfolders of that output, skipping
 * any folder that is absent. Finally it reads the written files back through
 * Serializer.ReadFromFiles and prints their counts and each tool region's log line. Bad arguments
 * return 2 and success returns 0, while any other failure leaves Main as an unhandled exception.
 */
using System;
using System.IO;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy.Example
{
    /// <summary>
    /// Runs the whole migration the way the cabinet software does: database, data files, foam
    /// files and trained drawer images, then reads the data files back.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly three arguments are needed, and the third must be primary or secondary in
            // lower case, since the comparison is exact; anything else prints usage and returns 2
            // before any database work.
            if (args.Length != 3 || (args[2] != "primary" && args[2] != "secondary"))
            {
                Console.Error.WriteLine("usage: MigrationLegacy.Example <connection string> <output folder> primary|secondary");
                return 2;
            }
            string connectionString = args[0];
            string outputFolder = args[1];
            bool usePrimaryRoot = args[2] == "primary";

            var importer = new Importer();
            // The import fills this Importer, and WriteLegacyDbDataToFile depends on it: called on
            // a fresh Importer, it throws, as SerializerTests checks.
            Console.WriteLine("Serial number: " + importer.ImportLegacyDbData(connectionString));
            importer.WriteLegacyDbDataToFile(outputFolder);

            Copy("Aligned foam files", importer.GetLegacyAlignedFoamFileFolderPath(usePrimaryRoot),
                path => importer.ImportFoamFiles(path, Path.Combine(outputFolder, Importer.IMPORTED_FOAM_FILES_ALIGNED_FOLDER)));
            Copy("Unaligned foam files", importer.GetLegacyUnalignedFoamFileFolderPath(usePrimaryRoot),
                path => importer.ImportFoamFiles(path, Path.Combine(outputFolder, Importer.IMPORTED_FOAM_FILES_UNALIGNED_FOLDER)));
            Copy("Trained drawer images", importer.GetLegacyTrainedDrawerImageFolderPath(usePrimaryRoot),
                path => importer.ImportTrainedDrawerImageFiles(path, Path.Combine(outputFolder, Importer.IMPORTED_DRAWER_IMAGES_FOLDER)));

            // Reads back what WriteLegacyDbDataToFile just wrote, so the counts below report the
            // files and not the in-memory import.
            LegacyData data = Serializer.ReadFromFiles(outputFolder);
            Console.WriteLine("Colors {0}, drawers trained {1}, pallets {2}, pockets {3}, tools {4}, tool regions {5}, maintenance {6}",
                data.ColorList.Count, data.DrawerTrainedDataList.Count, data.PalletList.Count, data.PocketList.Count,
                data.ToolList.Count, data.RegionList.Count, data.MaintenanceList.Count);
            Console.WriteLine("Tool statuses {0}, employees {1}, issued tools {2}, parent locations {3}, child locations {4}",
                data.ToolStatusList.Count, data.EmployeeList.Count, data.IssuedToolList.Count,
                data.ParentLocationList.Count, data.ChildLocationList.Count);
            Console.WriteLine("Box name: " + data.BoxParameters.BoxName);
            foreach (ToolRegion region in data.RegionList)
            {
                Console.WriteLine(region.LogInfo());
            }
            return 0;
        }

        private static void Copy(string what, string legacyFolder, Func<string, int> copy)
        {
            // A missing legacy folder is reported and skipped, not passed to the copy; the copy
            // runs inside the WriteLine arguments, and its return value is printed as the number
            // copied.
            if (Directory.Exists(legacyFolder))
            {
                Console.WriteLine("{0} copied from {1}: {2}", what, legacyFolder, copy(legacyFolder));
            }
            else
            {
                Console.WriteLine("{0}: no folder {1}, skipped", what, legacyFolder);
            }
        }
    }
}
