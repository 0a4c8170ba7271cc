/*
 * Copies a legacy installation's data out for migration. ImportLegacyDbData reads the legacy
 * tables over one SQL connection into an in-memory LegacyData, and WriteLegacyDbDataToFile then
 * passes that object to Serializer, which writes one binary file per list. These two calls must
 * run in that order, because the second reads the field the first fills. The two Import...Files
 * methods separately copy drawer-numbered files from a legacy folder into a destination folder.
 * The path getters build those source folders under one of two fixed roots.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using MigrationLegacy.LegacyClasses;
using MigrationLegacy.LegacyDb;

namespace MigrationLegacy
{
    public class Importer
    {
        /// <summary>
        /// Null until ImportLegacyDbData succeeds; each later successful call replaces it with a
        /// fresh read.
        /// </summary>
        private LegacyData mImportedData;

        public const String IMPORTED_FOAM_FILES_ALIGNED_FOLDER = "AlignedFoamFiles";

        public const String IMPORTED_FOAM_FILES_UNALIGNED_FOLDER = "UnalignedFoamFiles";

        public const String IMPORTED_DRAWER_IMAGES_FOLDER = "DrawerImages";

        public const String PRIMARY_IMPORT_PATH_ROOT = @"E:\";

        public const String SECONDARY_IMPORT_PATH_ROOT = @"C:\ATC";

        private const String TRAINED_DRAWER_IMAGES_PATH_FROM_ROOT = "Images";

        private const string FOAM_FILE_ALIGNED_PATH_FROM_ROOT = @"Box_Config\aligned foam files";

        private const string FOAM_FILE_UNALIGNED_PATH_FROM_ROOT = @"Box_Config\unaligned foam files";

        /// <summary>
        /// Picks the root by the flag: true gives E:\Images and false gives C:\ATC\Images.
        /// </summary>
        public string GetLegacyTrainedDrawerImageFolderPath(bool usePrimaryRoot)
        {
            if (usePrimaryRoot)
            {
                return Path.Combine(PRIMARY_IMPORT_PATH_ROOT, TRAINED_DRAWER_IMAGES_PATH_FROM_ROOT);
            }
            else
            {
                return Path.Combine(SECONDARY_IMPORT_PATH_ROOT, TRAINED_DRAWER_IMAGES_PATH_FROM_ROOT);
            }
        }

        /// <summary>
        /// Path.Combine keeps the backslash inside the relative part, so true gives
        /// E:\Box_Config\aligned foam files.
        /// </summary>
        public string GetLegacyAlignedFoamFileFolderPath(bool usePrimaryRoot)
        {
            if (usePrimaryRoot)
            {
                return Path.Combine(PRIMARY_IMPORT_PATH_ROOT, Importer.FOAM_FILE_ALIGNED_PATH_FROM_ROOT);
            }
            else
            {
                return Path.Combine(SECONDARY_IMPORT_PATH_ROOT, Importer.FOAM_FILE_ALIGNED_PATH_FROM_ROOT);
            }
        }

        /// <summary>
        /// Uses the same root choice as the aligned path, with the unaligned subfolder.
        /// </summary>
        public string GetLegacyUnalignedFoamFileFolderPath(bool usePrimaryRoot)
        {
            if (usePrimaryRoot)
            {
                return Path.Combine(PRIMARY_IMPORT_PATH_ROOT, Importer.FOAM_FILE_UNALIGNED_PATH_FROM_ROOT);
            }
            else
            {
                return Path.Combine(SECONDARY_IMPORT_PATH_ROOT, Importer.FOAM_FILE_UNALIGNED_PATH_FROM_ROOT);
            }
        }

        public Importer()
        {

        }

        /// <summary>
        /// The connection is opened, used by LegacyDataDb for every query, and disposed before
        /// returning, so all rows are already held in lists. Returns the stored serial number,
        /// which is null when Parameters has no SerialNumber row.
        /// </summary>
        public string ImportLegacyDbData(string dbConnectionString)
        {
            // read data from legacy database
            using (var dbConnection = new SqlConnection(dbConnectionString))
            {
                dbConnection.Open();
                var dbReader = new LegacyDataDb(dbConnection);
                mImportedData = dbReader.Read();
            }

            return mImportedData.SerialNumber;
        }

        public int ImportFoamFiles(string searchDirectoryPath, string putDirectoryPath)
        {
            // Copy each drawer file with a valid drawer number
            var dInfo = new DirectoryInfo(searchDirectoryPath);
            // GetFiles lists only the top level of the search folder; a missing search folder
            // throws here, before the destination is created.
            var info = dInfo.GetFiles();

            // The destination folder is created even when no file ends up being copied.
            if (!Directory.Exists(putDirectoryPath))
            {
                Directory.CreateDirectory(putDirectoryPath);
            }

            int numCopied = 0;

            // The prefix test ignores case, so Drawer3.foam and DRAWER3.foam both pass.
            var files = info.Where(f => f.Name.StartsWith("drawer", StringComparison.OrdinalIgnoreCase)).Select(f => f.FullName);
            foreach (var srcFilePath in files)
            {
                String srcFileName = Path.GetFileName(srcFilePath);
                // The first dot ends the drawer number, so drawer3.v2.foam yields 3.
                int extensionIndex = srcFileName.IndexOf(".");

                // if no ".", ignore
                if (extensionIndex != -1)
                {
                    // The number starts right after the last "drawer": for Drawer12.foam,
                    // LastIndexOf gives 0, the start is 6 and the dot is at 8, so the substring is
                    // "12".
                    int drawerNumberIndex = ("drawer".Length) + srcFileName.LastIndexOf("drawer", StringComparison.OrdinalIgnoreCase);
                    string dstFileIndex = srcFileName.Substring(drawerNumberIndex, extensionIndex - drawerNumberIndex);

                    // Only 1 to 14 are copied. drawer.foam gives an empty substring, which fails
                    // TryParse, and drawer15.foam is out of range, so both are skipped.
                    int drawerNumber = -1;

                    // Is this a valid drawer number
                    if (int.TryParse(dstFileIndex, out drawerNumber) && drawerNumber >= 1 && drawerNumber <= 14)
                    {
                        // Overwrites a same-named file in the destination, and the count includes
                        // such replaced files.
                        File.Copy(srcFilePath, Path.Combine(putDirectoryPath, srcFileName), true);
                        ++numCopied;
                    }
                }
            }
            return numCopied;
        }

        /// <summary>
        /// Follows the same flow as ImportFoamFiles, but only for names that start with "drawer"
        /// and end with "WrongTool.jpg". The number runs from after the last "drawer" up to the
        /// first "WrongTool".
        /// </summary>
        public int ImportTrainedDrawerImageFiles(string searchDirectoryPath, string putDirectoryPath)
        {
            // Copy each wrong tool image file with a valid drawer number
            var dInfo = new DirectoryInfo(searchDirectoryPath);
            var info = dInfo.GetFiles();

            if (!Directory.Exists(putDirectoryPath))
            {
                Directory.CreateDirectory(putDirectoryPath);
            }

            int numCopied = 0;

            var files = info.Where(
                f =>
                f.Name.StartsWith("drawer", StringComparison.OrdinalIgnoreCase)
                && f.Name.EndsWith("WrongTool.jpg", StringComparison.OrdinalIgnoreCase)).Select(f => f.FullName);
            foreach (var filepath in files)
            {
                String fileName = Path.GetFileName(filepath);
                int wrongToolIndex = fileName.IndexOf("WrongTool", StringComparison.OrdinalIgnoreCase);

                // if no "WrongTool", ignore
                if (wrongToolIndex != -1)
                {

                    int drawerNumberIndex = ("drawer".Length) + fileName.LastIndexOf("drawer", StringComparison.OrdinalIgnoreCase);
                    // For drawer7WrongTool.jpg the number starts at 6 and WrongTool is at 7, so
                    // the number is "7".
                    string dstFileIndex= fileName.Substring(drawerNumberIndex, wrongToolIndex - drawerNumberIndex);

                    // Applies the same 1 to 14 range as the foam files.
                    int drawerNumber = -1;

                    // Is this a valid drawer number
                    if (int.TryParse(dstFileIndex, out drawerNumber) && drawerNumber >= 1 && drawerNumber <= 14)
                    {
                        // Overwrites any existing file of that name in the destination.
                        File.Copy(filepath, Path.Combine(putDirectoryPath, fileName), true);
                        ++numCopied;
                    }
                }
            }
            return numCopied;
        }

        /// <summary>
        /// Requires ImportLegacyDbData to have run on this instance; otherwise it throws before
        /// touching the folder.
        /// </summary>
        public void WriteLegacyDbDataToFile(string directoryPath)
        {
            if (mImportedData == null)
            {
                // data hasn't been imported yet
                throw new Exception("Import data before writing to file");
            }

            // Serializer creates the folder if needed and overwrites any existing data files in
            // it.
            Serializer.WriteToFiles(mImportedData, directoryPath);
        }
    }
}
