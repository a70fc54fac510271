namespace Welletec.Vertical.Core.Loodsman {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   The PLM data layer's messages.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Welletec.Vertical.Core.Loodsman.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Cannot change the link property: {0}
        /// </summary>
        public static string CantChangeLinkProperty {
            get {
                return ResourceManager.GetString("CantChangeLinkProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The key attribute of the object cannot be changed.
        /// </summary>
        public static string CantChangeObjectKeyAttribute {
            get {
                return ResourceManager.GetString("CantChangeObjectKeyAttribute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot complete the operation: {0}
        /// </summary>
        public static string CantCompleteOperation {
            get {
                return ResourceManager.GetString("CantCompleteOperation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot create a version of the parent object "{0}": {1}
        /// </summary>
        public static string CantCreateParentObjectVersion {
            get {
                return ResourceManager.GetString("CantCreateParentObjectVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The effectivity parameter is not found in the model.
        /// </summary>
        public static string EffectivityParameterNotFound {
            get {
                return ResourceManager.GetString("EffectivityParameterNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to add the file.
        /// </summary>
        public static string FailedToAddFile {
            get {
                return ResourceManager.GetString("FailedToAddFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to create a copy of the object "{0}": {1}
        /// </summary>
        public static string FailedToCreateObjectCopy {
            get {
                return ResourceManager.GetString("FailedToCreateObjectCopy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to determine the location of the reference-data object.
        /// </summary>
        public static string FailedToDeterminePolynomLocation {
            get {
                return ResourceManager.GetString("FailedToDeterminePolynomLocation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to create the copy of the object.
        /// </summary>
        public static string FailedToExecuteCreateCopyMethod {
            get {
                return ResourceManager.GetString("FailedToExecuteCreateCopyMethod", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to create the version of the object.
        /// </summary>
        public static string FailedToExecuteCreateVersionMethod {
            get {
                return ResourceManager.GetString("FailedToExecuteCreateVersionMethod", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to get the created object.
        /// </summary>
        public static string FailedToGetCreatedObject {
            get {
                return ResourceManager.GetString("FailedToGetCreatedObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to get the link.
        /// </summary>
        public static string FailedToGetLink {
            get {
                return ResourceManager.GetString("FailedToGetLink", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to get the list of the object's files.
        /// </summary>
        public static string FailedToGetListOfObjectFiles {
            get {
                return ResourceManager.GetString("FailedToGetListOfObjectFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to replace the file.
        /// </summary>
        public static string FailedToReplaceFile {
            get {
                return ResourceManager.GetString("FailedToReplaceFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file "{0}" already exists.
        /// </summary>
        public static string FileAlreadyExists {
            get {
                return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The link has no attribute "{0}".
        /// </summary>
        public static string LinkAttributeNotFound {
            get {
                return ResourceManager.GetString("LinkAttributeNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the link has entries.
        /// </summary>
        public static string LinkHasEntries {
            get {
                return ResourceManager.GetString("LinkHasEntries", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the link is not quantitative.
        /// </summary>
        public static string LinkIsNotQuantitative {
            get {
                return ResourceManager.GetString("LinkIsNotQuantitative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the link is not ordered.
        /// </summary>
        public static string LinkIsntOrdered {
            get {
                return ResourceManager.GetString("LinkIsntOrdered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No objects available to delete.
        /// </summary>
        public static string NoObjectsAvailableToDelete {
            get {
                return ResourceManager.GetString("NoObjectsAvailableToDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The link between the object and its parent object is not found.
        /// </summary>
        public static string NotFoundLinkBetweenObjectAndParentObject {
            get {
                return ResourceManager.GetString("NotFoundLinkBetweenObjectAndParentObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The attribute "{0}" of the object "{1}" is not found.
        /// </summary>
        public static string NotFoundObjectAttribute {
            get {
                return ResourceManager.GetString("NotFoundObjectAttribute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object type "{0}" is not found.
        /// </summary>
        public static string NotFoundObjectType {
            get {
                return ResourceManager.GetString("NotFoundObjectType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The parent object is not found by its id.
        /// </summary>
        public static string NotFoundParentObjectById {
            get {
                return ResourceManager.GetString("NotFoundParentObjectById", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reference-data object is not found at the location "{0}".
        /// </summary>
        public static string NotFoundPolynomObjectByLocation {
            get {
                return ResourceManager.GetString("NotFoundPolynomObjectByLocation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The templates package is not found by its id.
        /// </summary>
        public static string NotFoundTemplatesPackageById {
            get {
                return ResourceManager.GetString("NotFoundTemplatesPackageById", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The type link is not found.
        /// </summary>
        public static string NotFoundTypeLink {
            get {
                return ResourceManager.GetString("NotFoundTypeLink", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the object cannot be changed.
        /// </summary>
        public static string ObjectCantBeChanged {
            get {
                return ResourceManager.GetString("ObjectCantBeChanged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the PLM offers no call to add an object to an existing checkout.
        /// </summary>
        public static string NoCallToAddObjectToCheckout {
            get {
                return ResourceManager.GetString("NoCallToAddObjectToCheckout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only an original object of the variative technology can be changed or excluded.
        /// </summary>
        public static string ObjectCantBeChangedInVariativeTechnology {
            get {
                return ResourceManager.GetString("ObjectCantBeChangedInVariativeTechnology", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object is already locked in the checkout {0}.
        /// </summary>
        public static string ObjectIsAlreadyLockedInCheckout {
            get {
                return ResourceManager.GetString("ObjectIsAlreadyLockedInCheckout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object is changed in a variative technology and cannot be deleted from the prototype.
        /// </summary>
        public static string ObjectIsChangedInVariativeTechnology {
            get {
                return ResourceManager.GetString("ObjectIsChangedInVariativeTechnology", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object type "{0}" is not versioned.
        /// </summary>
        public static string ObjectTypeIsNotVersioned {
            get {
                return ResourceManager.GetString("ObjectTypeIsNotVersioned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The objects cannot be linked by the selected link type.
        /// </summary>
        public static string ObjectsCantBeLinkedBySelectedLinkType {
            get {
                return ResourceManager.GetString("ObjectsCantBeLinkedBySelectedLinkType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The parent object "{0}" is locked.
        /// </summary>
        public static string ParentObjectIsLocked {
            get {
                return ResourceManager.GetString("ParentObjectIsLocked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The post is not found when assigning access.
        /// </summary>
        public static string PostNotFoundWhenAssigningAccess {
            get {
                return ResourceManager.GetString("PostNotFoundWhenAssigningAccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The report template "{0}" is not loaded.
        /// </summary>
        public static string ReportTemplateNotLoaded {
            get {
                return ResourceManager.GetString("ReportTemplateNotLoaded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A similar object already exists in the database.
        /// </summary>
        public static string SimilarObjectAlreadyExistsInDatabase {
            get {
                return ResourceManager.GetString("SimilarObjectAlreadyExistsInDatabase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The technology is not a variant of a prototype technology.
        /// </summary>
        public static string TechnologyIsNotVariative {
            get {
                return ResourceManager.GetString("TechnologyIsNotVariative", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The template name is empty.
        /// </summary>
        public static string TemplateNameIsEmpty {
            get {
                return ResourceManager.GetString("TemplateNameIsEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None of the types is defined for the reference-data object "{0}".
        /// </summary>
        public static string TypeNotDefinedOfTypesForPolynomObject {
            get {
                return ResourceManager.GetString("TypeNotDefinedOfTypesForPolynomObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The unit is not found when assigning access.
        /// </summary>
        public static string UnitNotFoundWhenAssigningAccess {
            get {
                return ResourceManager.GetString("UnitNotFoundWhenAssigningAccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown owner type.
        /// </summary>
        public static string UnknownOwnerType {
            get {
                return ResourceManager.GetString("UnknownOwnerType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The user has no permission to create an object in the default state.
        /// </summary>
        public static string UserDontHavePermissionToCreateObjectInDefaultState {
            get {
                return ResourceManager.GetString("UserDontHavePermissionToCreateObjectInDefaultState", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The user has no permission to delete the object in its current state.
        /// </summary>
        public static string UserDontHavePermissionToDeleteObjectInCurrentState {
            get {
                return ResourceManager.GetString("UserDontHavePermissionToDeleteObjectInCurrentState", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The user is not found when assigning access.
        /// </summary>
        public static string UserNotFoundWhenAssigningAccess {
            get {
                return ResourceManager.GetString("UserNotFoundWhenAssigningAccess", resourceCulture);
            }
        }
    }
}
