/*
 * Serializable child location record: id, location text, a deactivated flag and a work order entry
 * flag.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class ChildLocation {
        public int ChildId { get; set; }
        public string Location { get; set; }
        public bool Deactivated { get; set; }
        public bool WorkOrderEntryEnabled { get; set; }
    }
}
