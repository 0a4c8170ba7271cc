/*
 * Serializable record of a tool issued to an employee, with the issue date, optional parent and
 * child ids, and a work order.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class IssuedTool {
        public int ToolID { get; set; }
        public DateTime DateIssued { get; set; }
        public int EmployeeId { get; set; }
        public int? ParentId { get; set; }
        public int? ChildId { get; set; }
        public string WorkOrder { get; set; }
    }
}
