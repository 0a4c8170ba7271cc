/*
 * Serializable set of box settings: nullable integer counts and timings, a diagnostic tag, the box
 * id and name as strings, and an optional inspection date.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class Parameters {
        public int? LockDelayCount { get; set; }
        public int? UnlockDelayCount { get; set; }
        public int? RfidReadTimeMilliSecs { get; set; }
        public int? CameraTargetIntensity { get; set; }
        public string RfidDiagnosticTag { get; set; }
        public int? DefaultTolerance { get; set; }
        public int? ScannerConfiguration { get; set; }
        public string BoxId { get; set; }
        public string BoxName { get; set; }
        public DateTime? InspectionDate { get; set; }
    }
}
