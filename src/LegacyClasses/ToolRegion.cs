/*
 * Serializable camera region record that can report which drawer it belongs to and format itself
 * for logging.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class ToolRegion {
        public int CameraID { get; set; }
        public int? Camera { get; set; }
        public int? PixelCount { get; set; }
        public int? PocketID { get; set; }

        /// <summary>
        /// Null nullable values are formatted as empty text.
        /// </summary>
        public string LogInfo() {
            return string.Format("Drawer {0} CameraId {1}, Camera {2}, PixelCount {3}, PocketID {4}", GetDrawerNumber(), CameraID, Camera, PixelCount, PocketID);
        }

        /// <summary>
        /// Uses integer division by 4000 plus one: CameraID 8500 gives 8500 / 4000 = 2, so drawer
        /// 3, and ids 0 to 3999 give drawer 1.
        /// </summary>
        public int GetDrawerNumber() {
            const int Multiplier = 4000;
            return (CameraID / Multiplier) + 1;
        }
}
}
