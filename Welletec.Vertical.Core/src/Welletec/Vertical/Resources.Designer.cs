namespace Welletec.Vertical {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   The Core's messages; the data layer reads some of them as Vertical.Resources.
    /// </summary>
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welletec.Vertical.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The scripts assembly is not set.
        /// </summary>
        public static string AssemblyValueIsntSet {
            get {
                return ResourceManager.GetString("AssemblyValueIsntSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Attribute types data (attributes.bin) not found.
        /// </summary>
        public static string AttributesDataNotFound {
            get {
                return ResourceManager.GetString("AttributesDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Canceled
        /// </summary>
        public static string Canceled {
            get {
                return ResourceManager.GetString("Canceled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object cannot be restored to its original state.
        /// </summary>
        public static string CannotRestoreObjectInStateOriginal {
            get {
                return ResourceManager.GetString("CannotRestoreObjectInStateOriginal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Class {0} not found in the scripts library.
        /// </summary>
        public static string Class_NotFoundInScriptsLibrary {
            get {
                return ResourceManager.GetString("Class_NotFoundInScriptsLibrary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object types data (types.bin) not found.
        /// </summary>
        public static string ClassesDataNotFound {
            get {
                return ResourceManager.GetString("ClassesDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Model configuration data (config.xml) not found.
        /// </summary>
        public static string ConfigurationDataNotFound {
            get {
                return ResourceManager.GetString("ConfigurationDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Constants data (constants.bin) not found.
        /// </summary>
        public static string ConstantsDataNotFound {
            get {
                return ResourceManager.GetString("ConstantsDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not create a copy of the original link.
        /// </summary>
        public static string CouldNotCreateCopyOriginalLink {
            get {
                return ResourceManager.GetString("CouldNotCreateCopyOriginalLink", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The model data storage version is newer than the current version.
        /// </summary>
        public static string DataStorageVersionGreaterThanCurrentVersion {
            get {
                return ResourceManager.GetString("DataStorageVersionGreaterThanCurrentVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to determine the name of the scripts assembly.
        /// </summary>
        public static string FailedToDetermineAssemblyName {
            get {
                return ResourceManager.GetString("FailedToDetermineAssemblyName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to invoke method {0} from the scripts library.
        /// </summary>
        public static string FailedToInvokeMethod_FromScriptsLibrary {
            get {
                return ResourceManager.GetString("FailedToInvokeMethod_FromScriptsLibrary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to load the scripts assembly.
        /// </summary>
        public static string FailedToLoadAssembly {
            get {
                return ResourceManager.GetString("FailedToLoadAssembly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed
        /// </summary>
        public static string Faulted {
            get {
                return ResourceManager.GetString("Faulted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filters data (filters.bin) not found.
        /// </summary>
        public static string FiltersDataNotFound {
            get {
                return ResourceManager.GetString("FiltersDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The global function has no script body.
        /// </summary>
        public static string GlobalFunctionDontHaveScriptBody {
            get {
                return ResourceManager.GetString("GlobalFunctionDontHaveScriptBody", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global function {0} failed: {1}
        /// </summary>
        public static string GlobalFunctionHasError {
            get {
                return ResourceManager.GetString("GlobalFunctionHasError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The global function was called with a wrong number of arguments.
        /// </summary>
        public static string GlobalFunctionHasWrongArgumentsCount {
            get {
                return ResourceManager.GetString("GlobalFunctionHasWrongArgumentsCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global functions data (functions.bin) not found.
        /// </summary>
        public static string GlobalFunctionsDataNotFound {
            get {
                return ResourceManager.GetString("GlobalFunctionsDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In progress
        /// </summary>
        public static string InProgress {
            get {
                return ResourceManager.GetString("InProgress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Link types data (links.bin) not found.
        /// </summary>
        public static string LinksDataNotFound {
            get {
                return ResourceManager.GetString("LinksDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Marker types data (markers.bin) not found.
        /// </summary>
        public static string MarkersDataNotFound {
            get {
                return ResourceManager.GetString("MarkersDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Method {0} not found in the scripts library.
        /// </summary>
        public static string Method_NotFoundInScriptsLibrary {
            get {
                return ResourceManager.GetString("Method_NotFoundInScriptsLibrary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The actual version of the changed parent object was not found.
        /// </summary>
        public static string NotFoundActualVersionOfChangedParentObject {
            get {
                return ResourceManager.GetString("NotFoundActualVersionOfChangedParentObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The actual version of the original object was not found.
        /// </summary>
        public static string NotFoundActualVersionOfOriginalObject {
            get {
                return ResourceManager.GetString("NotFoundActualVersionOfOriginalObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The model has no scripts assembly.
        /// </summary>
        public static string NotFoundAssembly {
            get {
                return ResourceManager.GetString("NotFoundAssembly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Checkout not found by id.
        /// </summary>
        public static string NotFoundCheckOutById {
            get {
                return ResourceManager.GetString("NotFoundCheckOutById", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global constant {0} not found or empty.
        /// </summary>
        public static string NotFoundGlobalConstant {
            get {
                return ResourceManager.GetString("NotFoundGlobalConstant", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not started
        /// </summary>
        public static string NotStarted {
            get {
                return ResourceManager.GetString("NotStarted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Numerators data (numerators.bin) not found.
        /// </summary>
        public static string NumeratorsDataNotFound {
            get {
                return ResourceManager.GetString("NumeratorsDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The model configuration record is corrupted.
        /// </summary>
        public static string RecorWithConfigurationIsCorrupted {
            get {
                return ResourceManager.GetString("RecorWithConfigurationIsCorrupted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The record with group attribute ids is corrupted.
        /// </summary>
        public static string RecorWithGroupAttributesIdsIsCorrupted {
            get {
                return ResourceManager.GetString("RecorWithGroupAttributesIdsIsCorrupted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to State types data not found.
        /// </summary>
        public static string StatesTypesDataNotFound {
            get {
                return ResourceManager.GetString("StatesTypesDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The stream is not available for reading.
        /// </summary>
        public static string StreamIsNotAvailableForReading {
            get {
                return ResourceManager.GetString("StreamIsNotAvailableForReading", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The stream is not available for seeking.
        /// </summary>
        public static string StreamIsNotAvailableForSeeking {
            get {
                return ResourceManager.GetString("StreamIsNotAvailableForSeeking", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The stream is not available for writing.
        /// </summary>
        public static string StreamIsNotAvailableForWriting {
            get {
                return ResourceManager.GetString("StreamIsNotAvailableForWriting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Completed
        /// </summary>
        public static string Succeed {
            get {
                return ResourceManager.GetString("Succeed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object type links data (typeslinks.bin) not found.
        /// </summary>
        public static string TypesLinksDataNotFound {
            get {
                return ResourceManager.GetString("TypesLinksDataNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Completed with warnings
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
