/*
 * Serializable per-drawer training state: flags for cameras, absent and present signatures, and an
 * optional tool count.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class DrawerTrainedData {
        public int DrawerID { get; set; }
        public bool CamerasTrained { get; set; }
        public bool AbsentSigTrained { get; set; }
        public bool PresentSigTrained { get; set; }
        public int? NumTools { get; set; }
    }
}
