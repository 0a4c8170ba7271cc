/*
 * Serializable status entry for a tool: status id, optional employee id, date applied, and integer
 * state and notify values.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class ToolStatus {
        public int ToolId { get; set; }
        public int StatusId { get; set; }
        public int? EmployeeId { get; set; }
        public DateTime DateApplied { get; set; }
        public int State { get; set; }
        public int Notify { get; set; }
    }
}
