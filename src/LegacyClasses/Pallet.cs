/*
 * Serializable link from a child pallet id to its parent pallet id.
 */
using System;

namespace MigrationLegacy.LegacyClasses {
    [Serializable]
    public class Pallet {
        public int ChildPalletID { get; set; }
        public int ParentPalletID { get; set; }
    }
}
