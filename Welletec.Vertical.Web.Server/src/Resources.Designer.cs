using System.Globalization;
using System.Resources;
namespace Welletec.Vertical.Web.Server {
    /// <summary>
    ///     Класс, представляющий ресурсные строки
    /// </summary>
    public static class Resources {

        private static ResourceManager _ResourceManager;
        internal static CultureInfo Culture { get; set; }


        /// <summary>
        ///     Менеджер ресурсов
        /// </summary>
        public static ResourceManager ResourceManager =>
            _ResourceManager ?? (_ResourceManager = new ResourceManager(typeof(Resources)));

        private static string GetString(string resourceKey, string defaultValue = null) =>
            ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;

        public static string FailedToDetermineObjectType => GetString("FailedToDetermineObjectType", string.Empty);

        public static string DefaultSettingsNotFoundInProfile => GetString("DefaultSettingsNotFoundInProfile", string.Empty);

        public static string FailedToParseApplicationSettings => GetString("FailedToParseApplicationSettings", string.Empty);

        public static string NoObjectsAvailableToDelete => GetString("NoObjectsAvailableToDelete", string.Empty);

        public static string CantChangeAttributesOriginalObject => GetString("CantChangeAttributesOriginalObject", string.Empty);

        public static string FailedToDeleteLinkById => GetString("FailedToDeleteLinkById", string.Empty);

        public static string NotFoundLinkBetweenObjectAndParentObject => GetString("NotFoundLinkBetweenObjectAndParentObject", string.Empty);

        public static string NotFoundObjectById => GetString("NotFoundObjectById", string.Empty);

        public static string NotFilledGroupName => GetString("NotFilledGroupName", string.Empty);

        public static string NotFilledVariantName => GetString("NotFilledVariantName", string.Empty);

        public static string NotFilledChangeVariantLinkId => GetString("NotFilledChangeVariantLinkId", string.Empty);

        public static string NotFoundChangeGroup => GetString("NotFoundChangeGroup", string.Empty);

        public static string NotFoundChangeVariant => GetString("NotFoundChangeVariant", string.Empty);

        public static string ObjectIsNotRoot => GetString("ObjectIsNotRoot", string.Empty);

        public static string ObjectDoesNotContainsExternalAttributes => GetString("ObjectDoesNotContainsExternalAttributes", string.Empty);

        public static string NotFoundCheckOutById => GetString("NotFoundCheckOutById", string.Empty);

        public static string ObjectIsInAnotherCheckout => GetString("ObjectIsInAnotherCheckout", string.Empty);

        public static string ObjectIsNotTechnology => GetString("ObjectIsNotTechnology", string.Empty);

        public static string NotFoundObjectTypeById => GetString("NotFoundObjectTypeById", string.Empty);

        public static string NotFoundObjectByType => GetString("NotFoundObjectByType", string.Empty);

        public static string NotFoundParentObjectById => GetString("NotFoundParentObjectById", string.Empty);

        public static string FailedToDeleteSomeObjects => GetString("FailedToDeleteSomeObjects", string.Empty);

        public static string ObjectLockedByAnotherCheckout => GetString("ObjectLockedByAnotherCheckout", string.Empty);

        public static string ObjectIsReadOnly => GetString("ObjectIsReadOnly", string.Empty);

        public static string FileWithThatNameAlreadyAdded => GetString("FileWithThatNameAlreadyAdded", string.Empty);

        public static string NotFoundDocumentById => GetString("NotFoundDocumentById", string.Empty);

        public static string NotFoundFileByName => GetString("NotFoundFileByName", string.Empty);

        public static string NotFoundFileByNameForThatDocument => GetString("NotFoundFileByNameForThatDocument", string.Empty);

        public static string FormatDataNotMatchAttributeType => GetString("FormatDataNotMatchAttributeType", string.Empty);

        public static string NoDataToUpdateObjectAttribute => GetString("NoDataToUpdateObjectAttribute", string.Empty);

        public static string NoFileToUpdateObjectAttribute => GetString("NoFileToUpdateObjectAttribute", string.Empty);

        public static string ObjectAttributeNotFound => GetString("ObjectAttributeNotFound", string.Empty);

        public static string AttributeType_NotFound => GetString("AttributeType_NotFound", string.Empty);

        public static string Object_Attribute_NotFound => GetString("Object_Attribute_NotFound", string.Empty);

        public static string ItIsNotAllowedToRunMoreThanOneModelImportProcess => GetString("ItIsNotAllowedToRunMoreThanOneModelImportProcess", string.Empty);

        public static string ImportModelProcessNotFound => GetString("ImportModelProcessNotFound", string.Empty);

        public static string AdministrationProcessIsNotExists => GetString("AdministrationProcessIsNotExists", string.Empty);

        public static string TheContentOfTheFileIsNotSpecified => GetString("TheContentOfTheFileIsNotSpecified", string.Empty);

        public static string NotFoundFileByIdForThatDocument => GetString("NotFoundFileByIdForThatDocument", string.Empty);

        public static string LinkAttributeNotFound => GetString("LinkAttributeNotFound", string.Empty);

        public static string SimilarObjectAlreadyExistsInDatabase => GetString("SimilarObjectAlreadyExistsInDatabase", string.Empty);

        public static string ObjectCannotChangedToThisState => GetString("ObjectCannotChangedToThisState", string.Empty);

        public static string ThisStateNoInModel => GetString("ThisStateNoInModel", string.Empty);

        public static string NotFoundTypeById => GetString("NotFoundTypeById", string.Empty);

        public static string ObjectNameMustNotBeEmpty => GetString("ObjectNameMustNotBeEmpty", string.Empty);

        public static string CantAddLinkThisTypeByObjects => GetString("CantAddLinkThisTypeByObjects", string.Empty);

        public static string CantAdd_LinkType_ByObjects => GetString("CantAdd_LinkType_ByObjects", string.Empty);

        public static string NotFoundChildObjectById => GetString("NotFoundChildObjectById", string.Empty);

        public static string NotFoundLinkTypeById => GetString("NotFoundLinkTypeById", string.Empty);

        public static string NotFoundLinkById => GetString("NotFoundLinkById", string.Empty);

        public static string LinkIdIsEmpty => GetString("LinkIdIsEmpty", string.Empty);

        public static string NeedLoodsmanForDelete => GetString("NeedLoodsmanForDelete", string.Empty);

        public static string ProhibitedMovementBetweenProjects => GetString("ProhibitedMovementBetweenProjects", string.Empty);

        public static string SeveralObjectsDontExistsInCurrentProject => GetString("SeveralObjectsDontExistsInCurrentProject", string.Empty);

        public static string ObjectCannotEdit => GetString("ObjectCannotEdit", string.Empty);

        public static string CannotAddLinkByThisTypeToObjects => GetString("CannotAddLinkByThisTypeToObjects", string.Empty);

        public static string ThisLinkNotApplyToMovingObject => GetString("ThisLinkNotApplyToMovingObject", string.Empty);

        public static string ObjectNotCreatedByTechnology => GetString("ObjectNotCreatedByTechnology", string.Empty);

        public static string ThisLinkNotApplyToObject => GetString("ThisLinkNotApplyToObject", string.Empty);

        public static string NoAccessToCreateObjectOfThisTypeInDefaultState => GetString("NoAccessToCreateObjectOfThisTypeInDefaultState", string.Empty);

        public static string NoAccessToCreateObjectOfTypeInDefaultState => GetString("NoAccessToCreateObjectOfTypeInDefaultState", string.Empty);

        public static string NoAccessToChangeAttributeType => GetString("NoAccessToChangeAttributeType", string.Empty);

        public static string CantExcludeObject => GetString("CantExcludeObject", string.Empty);

        public static string CantChangeObject => GetString("CantChangeObject", string.Empty);

        public static string DataFormatNotSupported => GetString("DataFormatNotSupported", string.Empty);

        public static string SingleTechnologyLinksSeveralTemplatedTechnologies => GetString("SingleTechnologyLinksSeveralTemplatedTechnologies", string.Empty);

        public static string ThisLinkNotApplyToCopyingObject => GetString("ThisLinkNotApplyToCopyingObject", string.Empty);

        public static string FailedToGetComplexParameters => GetString("FailedToGetComplexParameters", string.Empty);

        public static string FailedToGetHttpContext => GetString("FailedToGetHttpContext", string.Empty);

        public static string FailedToDetermineLoodsmanLocation => GetString("FailedToDetermineLoodsmanLocation", string.Empty);

        public static string FailedToDetermineDatabaseName => GetString("FailedToDetermineDatabaseName", string.Empty);

        public static string PartOfTypesLinkIdIsNotNumber => GetString("PartOfTypesLinkIdIsNotNumber", string.Empty);

        public static string TypesLinkIdShouldConsistOfThreeNumbers => GetString("TypesLinkIdShouldConsistOfThreeNumbers", string.Empty);

        public static string FailedToCreateObjectCopy => GetString("FailedToCreateObjectCopy", string.Empty);

        public static string InsufficientPermissionError => GetString("InsufficientPermissionError", string.Empty);

        public static string ThisObjectIsNotDocument => GetString("ThisObjectIsNotDocument", string.Empty);

        public static string ThisObjectIsNotTechnology => GetString("ThisObjectIsNotTechnology", string.Empty);

        public static string NotFoundLinkTypeInModel => GetString("NotFoundLinkTypeInModel", string.Empty);

        public static string TechnologyIsNotSingle => GetString("TechnologyIsNotSingle", string.Empty);

        public static string NotFoundTypeInModel => GetString("NotFoundTypeInModel", string.Empty);

        public static string ObjectCreatingRestrictedByModelSettings => GetString("ObjectCreatingRestrictedByModelSettings", string.Empty);

        public static string NotFoundTechnologyById => GetString("NotFoundTechnologyById", string.Empty);

        public static string CantCompleteOperation => GetString("CantCompleteOperation", string.Empty);

        public static string ObjectAttributeChangeRestrictedByModelSettings => GetString("ObjectAttributeChangeRestrictedByModelSettings", string.Empty);

        public static string AddLinkRestrictedByModelSettings => GetString("AddLinkRestrictedByModelSettings", string.Empty);

        public static string AddObjectRestrictedByModelSettings => GetString("AddObjectRestrictedByModelSettings", string.Empty);

        public static string CopyObjectRestrictedByModelSettings => GetString("CopyObjectRestrictedByModelSettings", string.Empty);

        public static string MoveObjectRestrictedByModelSettings => GetString("MoveObjectRestrictedByModelSettings", string.Empty);

        public static string MoveObjectInLinkedOperationRestrictedByModelSettings => GetString("MoveObjectInLinkedOperationRestrictedByModelSettings", string.Empty);

        public static string LinkAttributeChangeRestrictedByModelSettings => GetString("LinkAttributeChangeRestrictedByModelSettings", string.Empty);

        public static string ThisObjectTypeCannotAddedToChildrenObjects => GetString("ThisObjectTypeCannotAddedToChildrenObjects", string.Empty);

        public static string ObjectIsAlreadyChanged => GetString("ObjectIsAlreadyChanged", string.Empty);

        public static string ObjectIsAlreadyExcluded => GetString("ObjectIsAlreadyExcluded", string.Empty);

        public static string ErrorOccurredDuringOperation => GetString("ErrorOccurredDuringOperation", string.Empty);

        public static string LinkIsMissingOrNotConfiguredInModel => GetString("LinkIsMissingOrNotConfiguredInModel", string.Empty);

        public static string NotFoundDseById => GetString("NotFoundDseById", string.Empty);

        public static string ObjectNoLinkToType => GetString("ObjectNoLinkToType", string.Empty);

        public static string ModelHaventLinkType => GetString("ModelHaventLinkType", string.Empty);

        public static string UnsupportedObjectType => GetString("UnsupportedObjectType", string.Empty);

        public static string SingleTechnologyExpected => GetString("SingleTechnologyExpected", string.Empty);

        public static string TemplateTechnologyExpected => GetString("TemplateTechnologyExpected", string.Empty);

        public static string WorkshopEntryMustBePartOfTemplateTechnology => GetString("WorkshopEntryMustBePartOfTemplateTechnology", string.Empty);

        public static string WorkshopEntryMustBePartOfSingleTechnology => GetString("WorkshopEntryMustBePartOfSingleTechnology", string.Empty);

        public static string WorkshopEntryDetected => GetString("WorkshopEntryDetected", string.Empty);

        public static string TechnologyInstanseDetected => GetString("TechnologyInstanseDetected", string.Empty);

        public static string WorkshopIsNotPartOfTechnology => GetString("WorkshopIsNotPartOfTechnology", string.Empty);

        public static string TemplateEqualsToTarget => GetString("TemplateEqualsToTarget", string.Empty);

        public static string TargetAlreadyDependsOnTemplate => GetString("TargetAlreadyDependsOnTemplate", string.Empty);

        public static string ColumnsListEmpty => GetString("ColumnsListEmpty", string.Empty);

        public static string IncorrectColumnInfo => GetString("IncorrectColumnInfo", string.Empty);

        public static string UnknownColumnType => GetString("UnknownColumnType", string.Empty);

        public static string UnknownObjectProperty => GetString("UnknownObjectProperty", string.Empty);

        public static string ObjectIsReadonly => GetString("ObjectIsReadonly", string.Empty);

        public static string Object_IsReadonly => GetString("Object_IsReadonly", string.Empty);

        public static string Attribute_IsReadonly => GetString("Attribute_IsReadonly", string.Empty);

        public static string NotFoundObjectWithId => GetString("NotFoundObjectWithId", string.Empty);

        public static string NotFoundLinkWithId => GetString("NotFoundLinkWithId", string.Empty);

        public static string ObjectNoFunction => GetString("ObjectNoFunction", string.Empty);

        public static string NoFunctionName => GetString("NoFunctionName", string.Empty);

        public static string FailedToGetDataRepository => GetString("FailedToGetDataRepository", string.Empty);

        public static string LinkIsMissingBetweenSelectedObjectAndTechnologyInModel => GetString("LinkIsMissingBetweenSelectedObjectAndTechnologyInModel", string.Empty);

        public static string FailedToGetServerParameters => GetString("FailedToGetServerParameters", string.Empty);

        public static string FailedToGetLoodsmanClient => GetString("FailedToGetLoodsmanClient", string.Empty);

        public static string FailedToGetTechModelsManager => GetString("FailedToGetTechModelsManager", string.Empty);

        public static string TechModelNotFound => GetString("TechModelNotFound", string.Empty);

        public static string ForCompleteOperationUserMustBeAdmin => GetString("ForCompleteOperationUserMustBeAdmin", string.Empty);

        public static string NotFoundNumeratorById => GetString("NotFoundNumeratorById", string.Empty);

        public static string FailedToReadVerticalGlobalSettings => GetString("FailedToReadVerticalGlobalSettings", string.Empty);

        public static string UserDontHavePermissionToDeleteObjectInCurrentState => GetString("UserDontHavePermissionToDeleteObjectInCurrentState", string.Empty);

        public static string FailedToWriteVerticalGlobalSettings => GetString("FailedToWriteVerticalGlobalSettings", string.Empty);

        public static string FailedToReadVerticalUserSettings => GetString("FailedToReadVerticalUserSettings", string.Empty);

        public static string FailedToWriteVerticalUserSettings => GetString("FailedToWriteVerticalUserSettings", string.Empty);

        public static string RightSubjectNotFoundWhenAssigningAccess => GetString("RightSubjectNotFoundWhenAssigningAccess", string.Empty);

        public static string ThisObjectIsNotControlOperation => GetString("ThisObjectIsNotControlOperation", string.Empty);

        public static string LinkTypePropertyNotDefinedBetweenObjectTypes => GetString("LinkTypePropertyNotDefinedBetweenObjectTypes", string.Empty);

        public static string CantAssignThisOrder => GetString("CantAssignThisOrder", string.Empty);

        public static string FailedToGetGlobalSettings => GetString("FailedToGetGlobalSettings", string.Empty);

        public static string FailedToGetDefaultSettings => GetString("FailedToGetDefaultSettings", string.Empty);

        public static string FailedToReadGlobalSettings => GetString("FailedToReadGlobalSettings", string.Empty);

        public static string FailedToGetDefaultPresentationModels => GetString("FailedToGetDefaultPresentationModels", string.Empty);

        public static string FailedToReadPresentationModels => GetString("FailedToReadPresentationModels", string.Empty);

        public static string FailedToGetUserSettings => GetString("FailedToGetUserSettings", string.Empty);

        public static string FailedToGetTechModel => GetString("FailedToGetTechModel", string.Empty);

        public static string FailedToGetDatabaseName => GetString("FailedToGetDatabaseName", string.Empty);

        public static string CantUpdateControlledParametersInSingleTechnology => GetString("CantUpdateControlledParametersInSingleTechnology", string.Empty);

        public static string NotFoundReportTemplate => GetString("NotFoundReportTemplate", string.Empty);

        public static string NotFoundLinkToChangedParent => GetString("NotFoundLinkToChangedParent", string.Empty);

        public static string FailedToDetermineProductsKit => GetString("FailedToDetermineProductsKit", string.Empty);

        public static string IncorrectSequenceOfLinks => GetString("IncorrectSequenceOfLinks", string.Empty);

        public static string CantChangeAttributeLinkType => GetString("CantChangeAttributeLinkType", string.Empty);

        public static string CantChangeAttributeType => GetString("CantChangeAttributeType", string.Empty);

        public static string ObjectIsExternal => GetString("ObjectIsExternal", string.Empty);

        public static string ReportBuilderConfigrationNotFound => GetString("ReportBuilderConfigrationNotFound", string.Empty);

        public static string BuildReportSessionNotFound => GetString("BuildReportSessionNotFound", string.Empty);

        public static string ReportsListIsEmpty => GetString("ReportsListIsEmpty", string.Empty);

        public static string BuildReportFileNotFound => GetString("BuildReportFileNotFound", string.Empty);

        public static string File_ExistsInSessionRepository => GetString("File_ExistsInSessionRepository", string.Empty);

        public static string BuildReport_File_NotFound => GetString("BuildReport_File_NotFound", string.Empty);

        public static string AccessDenied => GetString("AccessDenied", string.Empty);

        public static string ProductsKitIdNotSpecified => GetString("ProductsKitIdNotSpecified", string.Empty);

        public static string ProductsKitIdHasInvalidFormat => GetString("ProductsKitIdHasInvalidFormat", string.Empty);

        public static string ProductsKitNotFound => GetString("ProductsKitNotFound", string.Empty);

        public static string ProductsKitDoesNotContainServerDescription => GetString("ProductsKitDoesNotContainServerDescription", string.Empty);

        public static string ServerIdentifierDoesNotMatchTheIdentifierFromCurrentProductsKit => GetString("ServerIdentifierDoesNotMatchTheIdentifierFromCurrentProductsKit", string.Empty);

        public static string AuthorizationRequred => GetString("AuthorizationRequred", string.Empty);

        public static string WrongDefaultVersionSegmentIndex => GetString("WrongDefaultVersionSegmentIndex", string.Empty);

        public static string SingleTechnologyHasChangedReadOnlyObjects => GetString("SingleTechnologyHasChangedReadOnlyObjects", string.Empty);

        public static string NoKeyAttributeValue => GetString("NoKeyAttributeValue", string.Empty);

        public static string CantChangeObjectKeyAttribute => GetString("CantChangeObjectKeyAttribute", string.Empty);

        public static string NotFoundLinkEntryById => GetString("NotFoundLinkEntryById", string.Empty);

        public static string NotFoundLinkEntryAttribute => GetString("NotFoundLinkEntryAttribute", string.Empty);

        public static string ReportBuilderSessionIsNotCompleted => GetString("ReportBuilderSessionIsNotCompleted", string.Empty);

        public static string IncorrectPolynomBindingSettingsForTypes => GetString("IncorrectPolynomBindingSettingsForTypes", string.Empty);

        public static string AutoGenerationKeyAttrMarkerUsedToNotAllTypes => GetString("AutoGenerationKeyAttrMarkerUsedToNotAllTypes", string.Empty);

        public static string WrongGatherActionType => GetString("WrongGatherActionType", string.Empty);

        public static string FailedToGather => GetString("FailedToGather", string.Empty);

        public static string TechnologyToDocumentsPackageLinkExpected => GetString("TechnologyToDocumentsPackageLinkExpected", string.Empty);

        public static string HaveNotAccessLevelForObject => GetString("HaveNotAccessLevelForObject", string.Empty);

        public static string UnComplectReportsSavingNotImplemented => GetString("UnComplectReportsSavingNotImplemented", string.Empty);

        public static string GettingLicenseError => GetString("GettingLicenseError", string.Empty);

        public static string NotFoundLinkAttribute => GetString("NotFoundLinkAttribute", string.Empty);

        public static string FailedToCreateLinkEntries => GetString("FailedToCreateLinkEntries", string.Empty);

        public static string FailedToCreateLink => GetString("FailedToCreateLink", string.Empty);

        public static string FailedToReadReportBuilderPresentationModel => GetString("FailedToReadReportBuilderPresentationModel", string.Empty);

        public static string FailedToGetReportBuilderConfiguration => GetString("FailedToGetReportBuilderConfiguration", string.Empty);

        public static string FailedToBuildReport => GetString("FailedToBuildReport", string.Empty);

        public static string DocumentationParameters => GetString("DocumentationParameters", string.Empty);

        public static string LinkedTechnologyNotFound => GetString("LinkedTechnologyNotFound", string.Empty);

        public static string DocumentsPackageExpected => GetString("DocumentsPackageExpected", string.Empty);

        public static string ReportBuilderSessionFaulted => GetString("ReportBuilderSessionFaulted", string.Empty);

        public static string ReportBuilderSessionComplete => GetString("ReportBuilderSessionComplete", string.Empty);

        public static string DesignationNotRestoredFromDatabase => GetString("DesignationNotRestoredFromDatabase", string.Empty);

        public static string ReportBuilderResultsNotProcessed => GetString("ReportBuilderResultsNotProcessed", string.Empty);

        public static string DesignationsProcessingComplete => GetString("DesignationsProcessingComplete", string.Empty);

        public static string DesignationSessionNotFound => GetString("DesignationSessionNotFound", string.Empty);

        public static string DocumentsPackageParametersNotLoaded => GetString("DocumentsPackageParametersNotLoaded", string.Empty);

        public static string DocumentsDesignationSessionNotStarted => GetString("DocumentsDesignationSessionNotStarted", string.Empty);

        public static string ReportEssentialsLoadingFailed => GetString("ReportEssentialsLoadingFailed", string.Empty);

        public static string RegistrationCardNotCreated => GetString("RegistrationCardNotCreated", string.Empty);

        public static string RegistrationCardExists => GetString("RegistrationCardExists", string.Empty);

        public static string DocumentsDesignationsNotUnique => GetString("DocumentsDesignationsNotUnique", string.Empty);

        public static string ReportTableOfContentsMissing => GetString("ReportTableOfContentsMissing", string.Empty);

        public static string DesignationsProcessingFailed => GetString("DesignationsProcessingFailed", string.Empty);

        public static string ReportsTableOfContentsMissing => GetString("ReportsTableOfContentsMissing", string.Empty);

        public static string DocumentsPackageDocumentRenameFailed => GetString("DocumentsPackageDocumentRenameFailed", string.Empty);

        public static string NotFoundDseByLink => GetString("NotFoundDseByLink", string.Empty);

        public static string ObjectLockInAnotherCheckout => GetString("ObjectLockInAnotherCheckout", string.Empty);

        public static string FailedToRegisterDocumentDesignation => GetString("FailedToRegisterDocumentDesignation", string.Empty);

        public static string FailedToGenerateDocumentDesignation => GetString("FailedToGenerateDocumentDesignation", string.Empty);

        public static string FailedToDeleteObsoleteCards => GetString("FailedToDeleteObsoleteCards", string.Empty);

        public static string FailedToUpdateDocumentsPackageParameters => GetString("FailedToUpdateDocumentsPackageParameters", string.Empty);

        public static string ReportBuilderStarted => GetString("ReportBuilderStarted", string.Empty);

        public static string DesignationsProcessingStarted => GetString("DesignationsProcessingStarted", string.Empty);

        public static string CompleteSuccessfully => GetString("CompleteSuccessfully", string.Empty);

        public static string CompleteWithErrors => GetString("CompleteWithErrors", string.Empty);

        public static string DesignationRestoreFailed => GetString("DesignationRestoreFailed", string.Empty);

        public static string RegistrationCardNotFound => GetString("RegistrationCardNotFound", string.Empty);

        public static string ThisVersionNotEqualCurrentGlobalSettingsVersion => GetString("ThisVersionNotEqualCurrentGlobalSettingsVersion", string.Empty);

        public static string ThisVersionNotEqualCurrentModelVersion => GetString("ThisVersionNotEqualCurrentModelVersion", string.Empty);

        public static string UnsupportedGatheringPrototype => GetString("UnsupportedGatheringPrototype", string.Empty);

        public static string DocumentsPackageDocumentParametersNotLoaded => GetString("DocumentsPackageDocumentParametersNotLoaded", string.Empty);

        public static string Attribute_ValueType_Expected => GetString("Attribute_ValueType_Expected", string.Empty);

        public static string NotFoundAttributeContent => GetString("NotFoundAttributeContent", string.Empty);

        public static string NotFoundObjectAttribute => GetString("NotFoundObjectAttribute", string.Empty);

        public static string TechnologyIsNotNormal => GetString("TechnologyIsNotNormal", string.Empty);

        public static string TechnologyIsNotPrototypeOrSingle => GetString("TechnologyIsNotPrototypeOrSingle", string.Empty);

        public static string NotFoundVersionCreationSettings => GetString("NotFoundVersionCreationSettings", string.Empty);

        public static string Object_VersionNotCreated => GetString("Object_VersionNotCreated", string.Empty);

        public static string Report_HasNoChanges => GetString("Report_HasNoChanges", string.Empty);

        public static string Report_Version_Created => GetString("Report_Version_Created", string.Empty);

        public static string ReportDocument_StartProcessing => GetString("ReportDocument_StartProcessing", string.Empty);

        public static string PreviousPackageDocument => GetString("PreviousPackageDocument", string.Empty);

        public static string PackageDocumentCreated => GetString("PackageDocumentCreated", string.Empty);

        public static string PackageDocumentRenamed_NewName => GetString("PackageDocumentRenamed_NewName", string.Empty);

        public static string PackageDocumentAttributesUpdated => GetString("PackageDocumentAttributesUpdated", string.Empty);

        public static string PackageDocumentFilesUpdated => GetString("PackageDocumentFilesUpdated", string.Empty);

        public static string PackageDocument_Excluded_From => GetString("PackageDocument_Excluded_From", string.Empty);

        public static string PackageDocument_Removed => GetString("PackageDocument_Removed", string.Empty);

        public static string Package_ParametersUpdated => GetString("Package_ParametersUpdated", string.Empty);

        public static string Package_EssentialsUpdated => GetString("Package_EssentialsUpdated", string.Empty);

        public static string TechnologyIsReadonlyLinkNotCreatedInDynamicMode => GetString("TechnologyIsReadonlyLinkNotCreatedInDynamicMode", string.Empty);

        public static string ModelNeedsToBeUpdated => GetString("ModelNeedsToBeUpdated", string.Empty);

        public static string GlobalSettingsNeedsToBeUpdated => GetString("GlobalSettingsNeedsToBeUpdated", string.Empty);

        public static string DocumentsPackage => GetString("DocumentsPackage", string.Empty);
    }
}
