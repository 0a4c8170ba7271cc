/*
 * Serializable color record tied by ToolRegionId to a tool region, with nullable hue, saturation,
 * intensity and amount, plus an enum of signature types.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class Color {
        public int ColorID { get; set; }
        public int? Hue { get; set; }
        public int? Saturation { get; set; }
        public int? Intensity { get; set; }
        public int? Amount { get; set; }
        public int Type { get; set; }
        public int ToolRegionId { get; set; }
    }

    /// <summary>
    /// Absent is 0 and the present kinds run from 10 to 13.
    /// </summary>
    public enum ColorSignatureTypes {
        Absent = 0,
        Present = 10,
        Present1 = 11,
        Present2 = 12,
        Present3 = 13
    }


}
