/*
 * Serializable parent location record: id, location text, a deactivated flag and a work order
 * entry flag.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class ParentLocation {
        public int ParentId { get; set; }
        public string Location { get; set; }
        public bool Deactivated { get; set; }
        public bool WorkOrderEntryEnabled { get; set; }
    }
}
