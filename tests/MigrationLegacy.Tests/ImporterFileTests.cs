/*
 * Checks the Importer's file copying and folder paths, and ToolRegion's drawer number and log
 * line, using real files in temporary folders. Foam files and trained drawer images are expected
 * to be copied only for drawers one to fourteen, and the three legacy folders must lie below the
 * chosen root. Each test makes its own folder, named by a new GUID under the temp path, and leaves
 * it behind.
 */
using System;
using System.IO;
using System.Linq;
using MigrationLegacy.LegacyClasses;
using Xunit;

namespace MigrationLegacy.Tests
{
    public class ImporterFileTests
    {
        private static string MakeFolder(params string[] fileNames)
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            foreach (var name in fileNames)
            {
                File.WriteAllText(Path.Combine(folder, name), name);
            }
            return folder;
        }

        private static string[] NamesIn(string folder)
        {
            // Ordinal order puts upper case first, so DRAWER3.txt sorts before Drawer14.foam, and
            // both before drawer1.txt.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void FoamFilesOfDrawersOneToFourteenAreCopied()
        {
            // Three of the eight files are expected to be copied, whatever their case or
            // extension; drawer0 and drawer15 fall outside one to fourteen, and drawer.3, drawer7
            // and notes.txt are left behind too.
            var search = MakeFolder("drawer1.txt", "Drawer14.foam", "DRAWER3.txt", "drawer0.txt", "drawer15.txt", "drawer.3", "drawer7", "notes.txt");
            // The put folder does not exist yet, so NamesIn succeeds only if the import creates
            // it.
            var put = Path.Combine(search, "out");

            Assert.Equal(3, new Importer().ImportFoamFiles(search, put));
            Assert.Equal(new[] { "DRAWER3.txt", "Drawer14.foam", "drawer1.txt" }, NamesIn(put));
        }

        [Fact]
        public void WrongToolImagesOfDrawersOneToFourteenAreCopiedInAnyCase()
        {
            var search = MakeFolder("drawer2WrongTool.jpg", "drawer4wrongtool.jpg", "drawer15WrongTool.jpg", "drawer3WrongTool.png", "drawer9.jpg");
            var put = Path.Combine(search, "out");

            Assert.Equal(2, new Importer().ImportTrainedDrawerImageFiles(search, put));
            Assert.Equal(new[] { "drawer2WrongTool.jpg", "drawer4wrongtool.jpg" }, NamesIn(put));
        }

        [Fact]
        public void LegacyFoldersLieBelowTheChosenRoot()
        {
            var importer = new Importer();
            foreach (var usePrimaryRoot in new[] { true, false })
            {
                var root = usePrimaryRoot ? Importer.PRIMARY_IMPORT_PATH_ROOT : Importer.SECONDARY_IMPORT_PATH_ROOT;
                Assert.Equal(Path.Combine(root, "Images"), importer.GetLegacyTrainedDrawerImageFolderPath(usePrimaryRoot));
                Assert.Equal(Path.Combine(root, @"Box_Config\aligned foam files"), importer.GetLegacyAlignedFoamFileFolderPath(usePrimaryRoot));
                Assert.Equal(Path.Combine(root, @"Box_Config\unaligned foam files"), importer.GetLegacyUnalignedFoamFileFolderPath(usePrimaryRoot));
            }
        }

        [Fact]
        public void ToolRegionNamesItsDrawerInTheLog()
        {
            // All four expected drawer numbers here and below match CameraID / 4000 + 1 in integer
            // division; for example, 8500 / 4000 + 1 = 3 and 4007 / 4000 + 1 = 2.
            Assert.Equal(new[] { 1, 1, 3 }, new[] { 0, 3999, 8500 }.Select(id => new ToolRegion { CameraID = id }.GetDrawerNumber()));
            Assert.Equal("Drawer 2 CameraId 4007, Camera 1, PixelCount 2500, PocketID 3",
                new ToolRegion { CameraID = 4007, Camera = 1, PixelCount = 2500, PocketID = 3 }.LogInfo());
            Assert.Equal("Drawer 3 CameraId 8500, Camera , PixelCount , PocketID ", new ToolRegion { CameraID = 8500 }.LogInfo());
        }
    }
}
