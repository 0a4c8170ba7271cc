/*
 * Plain container that gathers each legacy record list, the serial number and the box parameters
 * into one object; it is not marked serializable, and its public fields stay null until a caller
 * assigns them.
 */
using System.Collections.Generic;

namespace MigrationLegacy.LegacyClasses {
    public class LegacyData {
        public List<Color> ColorList;
        public List<DrawerTrainedData> DrawerTrainedDataList;
        public List<Pallet> PalletList;
        public List<Pocket> PocketList;
        public List<Tool> ToolList;
        public List<ToolRegion> RegionList;
        public List<CombinedMaintenance> MaintenanceList;
        public string SerialNumber;
        public List<ToolStatus> ToolStatusList;
        public List<Employee> EmployeeList;
        public List<IssuedTool> IssuedToolList;
        public List<ParentLocation> ParentLocationList;
        public List<ChildLocation> ChildLocationList;
        public Parameters BoxParameters;
    }
}
