/*
 * Serializable maintenance record for one tool: an int type, plus an optional due date, interval,
 * use count and second interval.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class CombinedMaintenance {
        public int ToolId { get; set; }
        public int Type { get; set; }
        public DateTime? DueDate { get; set; }
        public int? Interval { get; set; }
        public int? Uses { get; set; }
        public int? Interval2 { get; set; }
    }
}
