/*
 * Stores a LegacyData object as fourteen separate binary files in one folder and rebuilds it from
 * them, using one shared BinaryFormatter. WriteToFiles writes each member to its own fixed file
 * name, replacing any earlier file. ReadFromFiles opens the same files and casts each result back
 * to its type. Seven list files and sn.bin must exist to read; the other six may be absent and are
 * replaced by empty lists or a new Parameters object. A nested binder limits which types
 * deserialization may create.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MigrationLegacy.LegacyClasses;

namespace MigrationLegacy
{
    public static class Serializer
    {
        /// <summary>
        /// Shared by both methods; the binder takes effect only during Deserialize, where it checks
        /// each type named in a file before that type is created.
        /// </summary>
        private static readonly BinaryFormatter mFormatter = new BinaryFormatter { Binder = new LegacyTypeBinder() };

        /// <summary>
        /// Each file name is paired with one LegacyData member, so renaming one stops files written
        /// under the old name from being read.
        /// </summary>
        private const String COLOR_FILE_NAME = "colors.bin";
        private const String TRAINED_FILE_NAME = "trained.bin";
        private const String PALLET_FILE_NAME = "pallets.bin";
        private const String POCKET_FILE_NAME = "pockets.bin";
        private const String TOOL_FILE_NAME = "tools.bin";
        private const String REGIONS_FILE_NAME = "regions.bin";
        private const String MAINTENANCE_FILE_NAME = "maintenance.bin";
        private const String TOOL_STATUS_FILE_NAME = "statuses.bin";
        private const String EMPLOYEES_FILE_NAME = "employees.bin";
        private const String ISSUEDTOOLS_FILE_NAME = "issued.bin";
        private const String PARENT_FILE_NAME = "parents.bin";
        private const String CHILD_FILE_NAME = "childs.bin";
        private const String PARAMETERS_FILE_NAME = "boxParameters.bin";
        /// <summary>
        /// Public, so it can be referenced outside this class.
        /// </summary>
        public const String SN_FILE_NAME = "sn.bin";

        /// <summary>
        /// Resolves each type named in the stream and rejects any type that IsAllowedType does not
        /// accept, so an unexpected type stops deserialization with a SerializationException.
        /// </summary>
        private sealed class LegacyTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Joins the two names into an assembly-qualified name. This Type.GetType overload
                // returns null rather than throwing when the type cannot be found, and the same
                // check catches that case.
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowedType(type))
                {
                    throw new SerializationException("Unexpected type in legacy data file: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Recursive allow-list: arrays are judged by their element type, and generic types by
            /// their definition plus every type argument. So List&lt;Color&gt;[] passes only if
            /// Color does, and List&lt;object&gt; fails because object is not listed.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowedType(type.GetElementType());
                }

                if (type.IsGenericType)
                {
                    var definition = type.GetGenericTypeDefinition();
                    // Besides the four collection definitions, any System.Collections.Generic type
                    // whose name ends in EqualityComparer`1 is accepted, such as the comparer a
                    // Dictionary stores with its entries.
                    var isKnownGeneric = definition == typeof(List<>) || definition == typeof(Nullable<>)
                        || definition == typeof(Dictionary<,>) || definition == typeof(KeyValuePair<,>)
                        || (definition.Namespace == "System.Collections.Generic" && definition.Name.EndsWith("EqualityComparer`1"));
                    return isKnownGeneric && type.GetGenericArguments().All(IsAllowedType);
                }

                // Non-generic types pass if they live in this assembly, are primitive or enum, or
                // are string or one of the listed value types; for example, Dictionary<string,
                // int> passes because string and int both do.
                return type.Assembly == typeof(Serializer).Assembly || type.IsPrimitive || type.IsEnum
                    || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal)
                    || type == typeof(TimeSpan) || type == typeof(Guid);
            }
        }
       
        /// <summary>
        /// Creates the folder if it is missing. FileMode.Create truncates any existing file, so a
        /// rerun replaces all fourteen files. If a write throws partway, the files written before
        /// it remain, and later ones keep their old contents or stay absent.
        /// </summary>
        public static void WriteToFiles(LegacyData data, String directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Each stream is closed before the next file is opened, so only one file is held open
            // at a time.
            using (Stream stream = File.Open(Path.Combine(directoryPath, COLOR_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.ColorList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, TRAINED_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.DrawerTrainedDataList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, PALLET_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.PalletList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, POCKET_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.PocketList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, TOOL_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.ToolList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, REGIONS_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.RegionList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, MAINTENANCE_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.MaintenanceList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, TOOL_STATUS_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.ToolStatusList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, EMPLOYEES_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.EmployeeList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, ISSUEDTOOLS_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.IssuedToolList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, PARENT_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.ParentLocationList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, CHILD_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.ChildLocationList);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, PARAMETERS_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.BoxParameters);
            }

            // The serial number is written last, as a single string rather than a list.
            using (Stream stream = File.Open(Path.Combine(directoryPath, SN_FILE_NAME), FileMode.Create))
            {
                mFormatter.Serialize(stream, data.SerialNumber);
            }
        }

        /// <summary>
        /// Reads the files back into a new LegacyData. FileMode.Open throws FileNotFoundException
        /// when a required file is missing, and a file holding a different type throws
        /// InvalidCastException at the cast.
        /// </summary>
        public static LegacyData ReadFromFiles(String directoryPath)
        {
            var data = new LegacyData();

            // The seven required list files are read first, so a folder lacking any of them fails
            // before the optional files are checked.
            using (Stream stream = File.Open(Path.Combine(directoryPath, COLOR_FILE_NAME), FileMode.Open))
            {
                data.ColorList = (List<Color>)mFormatter.Deserialize(stream);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, TRAINED_FILE_NAME), FileMode.Open))
            {
                data.DrawerTrainedDataList = (List<DrawerTrainedData>)mFormatter.Deserialize(stream);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, PALLET_FILE_NAME), FileMode.Open))
            {
                data.PalletList = (List<Pallet>)mFormatter.Deserialize(stream);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, POCKET_FILE_NAME), FileMode.Open))
            {
                data.PocketList = (List<Pocket>)mFormatter.Deserialize(stream);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, TOOL_FILE_NAME), FileMode.Open))
            {
                data.ToolList = (List<Tool>)mFormatter.Deserialize(stream);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, REGIONS_FILE_NAME), FileMode.Open))
            {
                data.RegionList = (List<ToolRegion>)mFormatter.Deserialize(stream);
            }

            using (Stream stream = File.Open(Path.Combine(directoryPath, MAINTENANCE_FILE_NAME), FileMode.Open))
            {
                data.MaintenanceList = (List<CombinedMaintenance>)mFormatter.Deserialize(stream);
            }

            // Optional files start here, read them after mandatory files

            var legacyFilePath = Path.Combine(directoryPath, TOOL_STATUS_FILE_NAME);

            // A missing optional file gives an empty list, so callers never see a null list here;
            // the path variable is reused for each optional file.
            if (File.Exists(legacyFilePath))
            {
                using (Stream stream = File.Open(legacyFilePath, FileMode.Open))
                {
                    data.ToolStatusList = (List<ToolStatus>)mFormatter.Deserialize(stream);
                }
            }
            else
            {
                data.ToolStatusList = new List<ToolStatus>();
            }

            legacyFilePath = Path.Combine(directoryPath, EMPLOYEES_FILE_NAME);

            if (File.Exists(legacyFilePath))
            {
                using (Stream stream = File.Open(legacyFilePath, FileMode.Open))
                {
                        data.EmployeeList = (List<Employee>)mFormatter.Deserialize(stream);
                }
            }
            else
            {
                data.EmployeeList = new List<Employee>();
            }

            legacyFilePath = Path.Combine(directoryPath, ISSUEDTOOLS_FILE_NAME);

            if (File.Exists(legacyFilePath))
            {
                using (Stream stream = File.Open(legacyFilePath, FileMode.Open))
                {
                    data.IssuedToolList = (List<IssuedTool>)mFormatter.Deserialize(stream);
                }
            }
            else
            {
                data.IssuedToolList = new List<IssuedTool>();
            }

            legacyFilePath = Path.Combine(directoryPath, PARENT_FILE_NAME);

            if (File.Exists(legacyFilePath))
            {
                using (Stream stream = File.Open(legacyFilePath, FileMode.Open))
                {
                    data.ParentLocationList = (List<ParentLocation>)mFormatter.Deserialize(stream);
                }
            }
            else
            {
                data.ParentLocationList = new List<ParentLocation>();
            }

            legacyFilePath = Path.Combine(directoryPath, CHILD_FILE_NAME);

            if (File.Exists(legacyFilePath))
            {
                using (Stream stream = File.Open(legacyFilePath, FileMode.Open))
                {
                    data.ChildLocationList = (List<ChildLocation>)mFormatter.Deserialize(stream);
                }
            }
            else
            {
                data.ChildLocationList = new List<ChildLocation>();
            }

            legacyFilePath = Path.Combine(directoryPath, PARAMETERS_FILE_NAME);

            // A missing parameters file gives a default-constructed Parameters object rather than
            // null.
            if (File.Exists(legacyFilePath))
            {
                using (Stream stream = File.Open(legacyFilePath, FileMode.Open))
                {
                    data.BoxParameters = (Parameters)mFormatter.Deserialize(stream);
                }
            }
            else
            {
                data.BoxParameters = new Parameters();
            }

            // sn.bin is required even though it is read after the optional files, so its absence
            // throws after everything else has loaded.
            using (Stream stream = File.Open(Path.Combine(directoryPath, SN_FILE_NAME), FileMode.Open))
            {
                data.SerialNumber = (string)mFormatter.Deserialize(stream);
            }

            return data;        
        }
    }
}
