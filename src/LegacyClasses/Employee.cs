/*
 * Serializable employee record: a numeric id plus employee number, badge number and name as
 * strings.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class Employee {
        public int EmployeeId { get; set; }
        public string EmployeeNumber { get; set; }
        public string BadgeNumber { get; set; }
        public string EmployeeName { get; set; }

    }
}
