namespace Welletec.Vertical.Web.Administration {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public static class Resources {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return Resources._resourceManager ?? (Resources._resourceManager = new global::System.Resources.ResourceManager(typeof(Welletec.Vertical.Web.Administration.Resources)));
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture { get; set; }


        private static string GetString(string resourceKey, string defaultValue = null) =>
            ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        
        /// <summary>
        ///  Looks up a localized string similar to AdminTask_ImportModel.
        /// </summary>
        public static string ImportModelAction => GetString("ImportModelAction", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to AdminTask_RestoreModel.
        /// </summary>
        public static string RestoreModelAction => GetString("RestoreModelAction", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to AdminTask_RestorePresentationModel.
        /// </summary>
        public static string RestorePresentationModelsAction => GetString("RestorePresentationModelsAction", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to AdminTask_RestoreGlobalSettings.
        /// </summary>
        public static string RestoreGlobalSettingsAction => GetString("RestoreGlobalSettingsAction", string.Empty);

        public static string RestoreSettingsAction => GetString("RestoreSettingsAction", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to AdminTask_RestoreTreeConfigurations.
        /// </summary>
        public static string RestoreTreeConfigurationsAction => GetString("RestoreTreeConfigurationsAction", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Distributive settings file not found..
        /// </summary>
        public static string DistributiveSettingsFileNotFound => GetString("DistributiveSettingsFileNotFound", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Can&apos;t restore &quot;{Settings}&quot; settings from file. Reason: {Message}.
        /// </summary>
        public static string CantRestoreSettings => GetString("CantRestoreSettings", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Cant&apos;t import &quot;{Model}&quot; model from file. Reason: {Message}.
        /// </summary>
        public static string CantImportModel => GetString("CantImportModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to File format is not xml..
        /// </summary>
        public static string IncorrectFileFormat => GetString("IncorrectFileFormat", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Attached &apos;Model&apos; file format is not correct.
        /// </summary>
        public static string CantReadDistributiveModelFile => GetString("CantReadDistributiveModelFile", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Import not allowed. Using settings version and current version are differents..
        /// </summary>
        public static string ModelFileVersionAndCurrentVersionAreDifferent => GetString("ModelFileVersionAndCurrentVersionAreDifferent", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Attached &apos;Tree Configuration&apos; file format is not correct.
        /// </summary>
        public static string CantReadDistributiveTreeConfigurationFile => GetString("CantReadDistributiveTreeConfigurationFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Attached &apos;Presentation Model&apos; file format is not correct.
        /// </summary>
        public static string CantReadDistributivePresentationModelFile => GetString("CantReadDistributivePresentationModelFile", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Attached &apos;GlobalSettings&apos; file format is not correct.
        /// </summary>
        public static string CantReadGlobalSettingsFile => GetString("CantReadGlobalSettingsFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Downloading model..
        /// </summary>
        public static string DownloadingModel => GetString("DownloadingModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Downloading model from file..
        /// </summary>
        public static string DownloadModelFromFile => GetString("DownloadModelFromFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Downloading presentation models from file..
        /// </summary>
        public static string DownloadPresentationModelsFromFile => GetString("DownloadPresentationModelsFromFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Downloading global settings from file..
        /// </summary>
        public static string DownloadGlobalSettingsFromFile => GetString("DownloadGlobalSettingsFromFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Downloading settings from file..
        /// </summary>
        public static string DownloadSettingsModelsFromFile => GetString("DownloadSettingsModelsFromFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Downloading tree configurations models from file..
        /// </summary>
        public static string DownloadTreeConfigurationsFromFile => GetString("DownloadTreeConfigurationsFromFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Sending model on server..
        /// </summary>
        public static string ProcessingImportModel => GetString("ProcessingImportModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Saving model on server..
        /// </summary>
        public static string ProcessingSaveModel => GetString("ProcessingSaveModel", string.Empty);
        
        public static string ItIsNotAllowedToRunMoreThanOneAdministrationProcess => GetString("ItIsNotAllowedToRunMoreThanOneAdministrationProcess", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Sending presentation model on server..
        /// </summary>
        public static string ProcessingSavePresentationModels => GetString("ProcessingSavePresentationModels", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Sending tree configuration models on server..
        /// </summary>
        public static string ProcessingSaveTreeConfigurations => GetString("ProcessingSaveTreeConfigurations", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Sending settings on server..
        /// </summary>
        public static string ProcessingSaveSettings => GetString("ProcessingSaveSettings", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Saving global settings..
        /// </summary>
        public static string SavingGlobalSettings => GetString("SavingGlobalSettings", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Distributive presentation model file not found..
        /// </summary>
        public static string DistributivePresentationModelFileNotFound => GetString("DistributivePresentationModelFileNotFound", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Distributive global settings file not found..
        /// </summary>
        public static string DistributiveGlobalSettingsFileNotFound => GetString("DistributiveGlobalSettingsFileNotFound", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Can&apos;t restore &quot;{Presentation}&quot; presentation model from file. Reason: {Message}.
        /// </summary>
        public static string CantRestorePresentationModel => GetString("CantRestorePresentationModel", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Can&apos;t restore &quot;{GlobalSettings}&quot; global settings from file. Reason: {Message}.
        /// </summary>
        public static string CantRestoreGlobalSettings => GetString("CantRestoreGlobalSettings", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Can&apos;t save report builder configuration with name &quot;{configName}&quot;. Reason: {Message}.
        /// </summary>
        public static string CantSaveReportBuilderConfiguration => GetString("CantSaveReportBuilderConfiguration", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Distributive model file not found..
        /// </summary>
        public static string DistributiveModelFileNotFound => GetString("DistributiveModelFileNotFound", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Distributive tree configuration file not found..
        /// </summary>
        public static string DistributiveTreeConfigurationFileNotFound => GetString("DistributiveTreeConfigurationFileNotFound", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Receiving data for connection to server..
        /// </summary>
        public static string ReceiveingSessionInfo => GetString("ReceiveingSessionInfo", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Can&apos;t import &quot;{Model}&quot; model from file. Reason: {Message}.
        /// </summary>
        public static string CantRestoreModel => GetString("CantRestoreModel", string.Empty);


        public static string CantGetModelFromStorage => GetString("CantGetModelFromStorage", string.Empty);
        
        public static string CantGetSessionInfo => GetString("CantGetSessionInfo", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Authentification not completed: no login or password provided..
        /// </summary>
        public static string AuthentificationNotCompleted => GetString("AuthentificationNotCompleted", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Model is restored..
        /// </summary>
        public static string ModelRestored => GetString("ModelRestored", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Global Settings is restored..
        /// </summary>
        public static string GlobalSettingsRestored => GetString("GlobalSettingsRestored", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Settings is restored..
        /// </summary>
        public static string SettingsRestored => GetString("SettingsRestored", string.Empty);

        public static string PresentationModelsRestored => GetString("PresentationModelsRestored", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Loodsman address is empty or invalid..
        /// </summary>
        public static string LoodsmanAddressIsEmpty => GetString("LoodsmanAddressIsEmpty", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Database {DatabaseName} does not exists.
        /// </summary>
        public static string DatabaseDoesntExists => GetString("DatabaseDoesntExists", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Failed to import {Model} model. Error: &apos;{Message}&apos;.
        /// </summary>
        public static string ImportModelError => GetString("ImportModelError", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Unknown type of administration action..
        /// </summary>
        public static string UnknownAdministrationActionType => GetString("UnknownAdministrationActionType", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to No any action started..
        /// </summary>
        public static string NoAnyActionStarted => GetString("NoAnyActionStarted", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Model not read.
        /// </summary>
        public static string FailedToReadModel => GetString("FailedToReadModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Vertical global settings not write.
        /// </summary>
        public static string FailedToWriteVerticalGlobalSettings => GetString("FailedToWriteVerticalGlobalSettings", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Presentation models not write.
        /// </summary>
        public static string FailedToWritePresentationModels => GetString("FailedToWritePresentationModels", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Tree configurations not write.
        /// </summary>
        public static string FailedToWriteTreeConfigurations => GetString("FailedToWriteTreeConfigurations", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Components not write.
        /// </summary>
        public static string FailedToWriteComponents => GetString("FailedToWriteComponents", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to SettingsRestore.
        /// </summary>
        public static string RestoreSettings => GetString("RestoreSettings", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ModelRestore.
        /// </summary>
        public static string RestoreModel => GetString("RestoreModel", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to PresentationModelsRestore.
        /// </summary>
        public static string RestorePresentationModels => GetString("RestorePresentationModels", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to databaseName.
        /// </summary>
        public static string DatabaseName => GetString("DatabaseName", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to userGuidId.
        /// </summary>
        public static string UserGuidId => GetString("UserGuidId", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to accessToken.
        /// </summary>
        public static string AccessToken => GetString("AccessToken", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Cant&apos;t start an new action. Another action is not completed yet..
        /// </summary>
        public static string ActionAlreadyStarted => GetString("ActionAlreadyStarted", string.Empty);

        public static string ActionProcessError => GetString("ActionProcessError", string.Empty);

        public static string ParamValueAlreadySet => GetString("ParamValueAlreadySet", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Action precondition failed..
        /// </summary>
        public static string ActionPreCheckError => GetString("ActionPreCheckError", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Authentication failed..
        /// </summary>
        public static string AuthenticationFailed => GetString("AuthenticationFailed", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Can`t get settings version..
        /// </summary>
        public static string SettingsVersionIsEmpty => GetString("SettingsVersionIsEmpty", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to No any numerator type in model.
        /// </summary>
        public static string ModelHaventNumeratorTypeError => GetString("ModelHaventNumeratorTypeError", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to No any numerator link type in model.
        /// </summary>
        public static string ModelHaventNumeratorLinkTypeError => GetString("ModelHaventNumeratorLinkTypeError", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to No any numerator attribute type in model.
        /// </summary>
        public static string ModelHaventNumeratorAttrTypeError => GetString("ModelHaventNumeratorAttrTypeError", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to RestoreReportBuilderSettings.
        /// </summary>
        public static string RestoreReportBuilderSettingsAction => GetString("RestoreReportBuilderSettingsAction", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Form editor 2.0. Distributive Report Templates directory not found..
        /// </summary>
        public static string DistributiveReportTemplatesDirectoryNotFound => GetString("DistributiveReportTemplatesDirectoryNotFound", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Can&apos;t restore Report Template data from file: &quot;{FileName}&quot;. Reason: {Message}.
        /// </summary>
        public static string CantRestoreReportTemplates => GetString("CantRestoreReportTemplates", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Form Editor 2.0: Expected &quot;RTEMPLATE&quot; xml root tag..
        /// </summary>
        public static string ReportTemplateExpected => GetString("ReportTemplateExpected", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Loodsman client not created.
        /// </summary>
        public static string LoodsmanClientNotCreated => GetString("LoodsmanClientNotCreated", string.Empty);
                
        /// <summary>
        ///  Looks up a localized string similar to Polynom client not created.
        /// </summary>
        public static string PolynomClientNotCreated => GetString("PolynomClientNotCreated", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Profiles service client not created.
        /// </summary>
        public static string ProfilesClientNotCreated => GetString("ProfilesClientNotCreated", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Technology model not loaded.
        /// </summary>
        public static string TechModelNotLoaded => GetString("TechModelNotLoaded", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Action context not fetched correctly.
        /// </summary>
        public static string ActionContextMissing => GetString("ActionContextMissing", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Technology data repository not opened.
        /// </summary>
        public static string TechDataRepositoryNotOpened => GetString("TechDataRepositoryNotOpened", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Report template document element not created..
        /// </summary>
        public static string ReportTemplateDocumentNotCreated => GetString("ReportTemplateDocumentNotCreated", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Standard templates preparation for restore..
        /// </summary>
        public static string RestoreReportBuilderSettingsPreparing => GetString("RestoreReportBuilderSettingsPreparing", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Report templates clearing..
        /// </summary>
        public static string TemplatesClearing => GetString("TemplatesClearing", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Report templates restoring..
        /// </summary>
        public static string DistributiveTemplatesRestoring => GetString("DistributiveTemplatesRestoring", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Restoring standard report configuration..
        /// </summary>
        public static string RestoreReportBuilderConfiguration => GetString("RestoreReportBuilderConfiguration", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Product not found. Key: &apos;{Key}&apos;..
        /// </summary>
        public static string Product_NotFound => GetString("Product_NotFound", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Product does not have database configuration section. ProductId: &apos;{ProductId}&apos;. Key: &apos;{Key}&apos;..
        /// </summary>
        public static string Product_DatabaseConfugurationMissing => GetString("Product_DatabaseConfugurationMissing", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Ошибка получения параметра, содержащего настройки репгена..
        /// </summary>
        public static string FailedToGetParameterWithBuilderSettings => GetString("FailedToGetParameterWithBuilderSettings", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Report templates clearing..
        /// </summary>
        public static string ReportTemplatesClearing => GetString("ReportTemplatesClearing", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ProfileNode not found. Key: &apos;{Key}&apos;..
        /// </summary>
        public static string ProfileNode_NotFound => GetString("ProfileNode_NotFound", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ProfileParameter not found. ProfileId: &apos;{ProfileId}&apos;. Key: &apos;{Key}&apos;. ParameterName: &apos;{ParameterName}&apos;..
        /// </summary>
        public static string ProfileParameter_NotFound => GetString("ProfileParameter_NotFound", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Tech model data not found in background process..
        /// </summary>
        public static string TechModelDataMissing => GetString("TechModelDataMissing", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to UpdateReportBuilderSettings.
        /// </summary>
        public static string UpdateReportBuilderSettingsAction => GetString("UpdateReportBuilderSettingsAction", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Updating report templates.
        /// </summary>
        public static string UpdateReportsTemplatesStep => GetString("UpdateReportsTemplatesStep", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Preparing for update..
        /// </summary>
        public static string UpdatePreparing => GetString("UpdatePreparing", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Не указано имя файла. Поле &quot;FileName&quot; содержит пустую строку..
        /// </summary>
        public static string FileNameCannotBeEmpty => GetString("FileNameCannotBeEmpty", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Loading server templates.
        /// </summary>
        public static string ServerTemplatesLoading => GetString("ServerTemplatesLoading", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Потеряны файлы стандартных шаблонов..
        /// </summary>
        public static string StandardTemplatesFilesMissing => GetString("StandardTemplatesFilesMissing", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Отчет добавлен. ReportTemplateId: &apos;{templId}&apos;..
        /// </summary>
        public static string ReportTemplateAdded => GetString("ReportTemplateAdded", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Current session not found..
        /// </summary>
        public static string CurrentSessionNotFound => GetString("CurrentSessionNotFound", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Шаблон отчета синхронизирован с файлом. ReportTemplateId: &apos;{templId}&apos;..
        /// </summary>
        public static string ReportTemplateUpdated => GetString("ReportTemplateUpdated", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Шаблон отчета модифицирован. ReportTemplateId: &apos;{templId}&apos;..
        /// </summary>
        public static string ReportTemplateModified => GetString("ReportTemplateModified", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Объект не найден. {typeName}: &apos;{objId}&apos;..
        /// </summary>
        public static string ObjectNotFoundById => GetString("ObjectNotFoundById", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Шаблон отчета с таким ключом уже существует. Ключ: &apos;{key}&apos;..
        /// </summary>
        public static string Report_Template_Key_NotUnique => GetString("Report_Template_Key_NotUnique", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Updating report builder configuration.
        /// </summary>
        public static string UpdateReportBuilderConfigurationStep => GetString("UpdateReportBuilderConfigurationStep", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Стандартные файлы конфигурации не найдены. Папка &quot;{0}&quot; содержит {1} файлов..
        /// </summary>
        public static string StandardConfigurationNotLoaded => GetString("StandardConfigurationNotLoaded", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Стандартные файлы пользовательской конфигурации не найдены. Папка &quot;{0}&quot; содержит {1} файлов..
        /// </summary>
        public static string UserStandardConfigurationNotLoaded => GetString("UserStandardConfigurationNotLoaded", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Версия формы отчета новее файла конфигурации отчетов. reportTemplate.Guid: &apos;{templGuid}&apos;. reportTemplate.Version: &apos;{templVersion}&apos;. Config.Version: &apos;{configVersion}&apos;..
        /// </summary>
        public static string ReportBuilderConfigVersionIsNewerThenCurrent => GetString("ReportBuilderConfigVersionIsNewerThenCurrent", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Потеряны файлы пользовательской конфигурации..
        /// </summary>
        public static string UserConfugurationMissing => GetString("UserConfugurationMissing", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Updating main report builder parameters.
        /// </summary>
        public static string ConfigurationParametersUpdateStep => GetString("ConfigurationParametersUpdateStep", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to ReportTemplate. Updating report global scripts library.
        /// </summary>
        public static string GlobalScriptsUpdateStep => GetString("GlobalScriptsUpdateStep", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Добавление параметра. ParameterName: &apos;{param.Name}&apos;..
        /// </summary>
        public static string AddingParameter => GetString("AddingParameter", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Модификация функции. FunctionName: &apos;{stFunc.Name}&apos;..
        /// </summary>
        public static string FunctionModified => GetString("FunctionModified", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Модификация параметра. ParameterName: &apos;{stParam.Name}&apos;..
        /// </summary>
        public static string ParameterModified => GetString("ParameterModified", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновлениефункции. FunctionName: &apos;{userFuncName}&apos;..
        /// </summary>
        public static string UpdatingFunction => GetString("UpdatingFunction", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление параметра. ParemeterName: &apos;{userParam.Name}&apos;..
        /// </summary>
        public static string UpdatingParameter => GetString("UpdatingParameter", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Добавление функции. FunctionName: &apos;{stFunc.Name}&apos;..
        /// </summary>
        public static string AddingFunction => GetString("AddingFunction", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Шаблон отчета актуален. ReportTemplateId: &apos;{templId}&apos;..
        /// </summary>
        public static string ReportTemplateIsActual => GetString("ReportTemplateIsActual", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to RestoreModelGroupName.
        /// </summary>
        public static string RestoreGroupName => GetString("RestoreGroupName", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to UpdateGroupName.
        /// </summary>
        public static string UpdateGroupName => GetString("UpdateGroupName", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to ServiceGroupName.
        /// </summary>
        public static string ServiceGroupName => GetString("ServiceGroupName", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to MigrationGroupName.
        /// </summary>
        public static string MigrationGroupName => GetString("MigrationGroupName", string.Empty);
       
        /// <summary>
        ///  Looks up a localized string similar to UpdateModel.
        /// </summary>
        public static string UpdateModelAction => GetString("UpdateModelAction", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Нет дополнительных сценариев для переименований.
        /// </summary>
        public static string NoAdditionalRenamingScenarios => GetString("NoAdditionalRenamingScenarios", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Нет дополнительных сценариев для обновления типов.
        /// </summary>
        public static string NoAdditionalTypesUpdatingScenarios => GetString("NoAdditionalTypesUpdatingScenarios", string.Empty);

       /// <summary>
        ///  Looks up a localized string similar to Глобальная функция.
        /// </summary>
        public static string GlobalFunction => GetString("GlobalFunction", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Функция.
        /// </summary>
        public static string Function => GetString("Function", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Описание.
        /// </summary>
        public static string ErrorDescription => GetString("ErrorDescription", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Строка.
        /// </summary>
        public static string Line => GetString("Line", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Позиция.
        /// </summary>
        public static string Position => GetString("Position", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Тип.
        /// </summary>
        public static string Type => GetString("Type", string.Empty);
               
        /// <summary>
        ///  Looks up a localized string similar to Версия модели пользователя.
        /// </summary>
        public static string UserModelVersion => GetString("UserModelVersion", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Версия стандартной модели пользователя.
        /// </summary>
        public static string UserStandardModelVersion => GetString("UserStandardModelVersion", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Версия стандартной модели после обновления.
        /// </summary>
        public static string TargetStandardModelVersion => GetString("TargetStandardModelVersion", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Версия модели пользователя новее пакета установки.
        /// </summary>
        public static string UserModelIsNewer => GetString("UserModelIsNewer", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Версии модели и модели пакета установки совпадают. Обновление модели не требуется.
        /// </summary>
        public static string ModelVersionIsUpToDate => GetString("ModelVersionIsUpToDate", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Модель обновлена до версии.
        /// </summary>
        public static string ModelUpdatedToVersion => GetString("ModelUpdatedToVersion", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Не найдена версия модели пользователя в коллекции стандартных моделей.
        /// </summary>
        public static string UserStandardModelVersionNotFound => GetString("UserStandardModelVersionNotFound", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to При компиляции произошли ошибки:.
        /// </summary>
        public static string ScriptCompileFailed => GetString("ScriptCompileFailed", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Путь к папке стандартных схем установки не найден.
        /// </summary>
        public static string StandardModelsPathNotFound => GetString("StandardModelsPathNotFound", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление типов атрибутов модели.
        /// </summary>
        public static string ImportAttributesTypes => GetString("ImportAttributesTypes", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление типов объктов модели.
        /// </summary>
        public static string ImportTypes => GetString("ImportTypes", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление атрибутов типов объктов модели.
        /// </summary>
        public static string ImportTypesAttributes => GetString("ImportTypesAttributes", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление типов связей модели.
        /// </summary>
        public static string ImportLinksTypes => GetString("ImportLinksTypes", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление источника объктов модели.
        /// </summary>
        public static string ImportTypesLinks => GetString("ImportTypesLinks", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление атрибутов типов связей модели.
        /// </summary>
        public static string ImportTypesLinksAttributes => GetString("ImportTypesLinksAttributes", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление состояний модели.
        /// </summary>
        public static string ImportStates => GetString("ImportStates", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление источника состояний модели.
        /// </summary>
        public static string ImportTypesStates => GetString("ImportTypesStates", string.Empty);
        
        
        /// <summary>
        ///  Looks up a localized string similar to Заполнение пользовательскими данными.
        /// </summary>
        public static string FillCustomData => GetString("FillCustomData", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Синхронизация данных модели.
        /// </summary>
        public static string SynchronizeModel => GetString("SynchronizeModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Заполнение данных привязки полинома.
        /// </summary>
        public static string FillPolinomBindingData => GetString("FillPolinomBindingData", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Компиляция скриптов.
        /// </summary>
        public static string BuildScripts => GetString("BuildScripts", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление модели прервано.
        /// </summary>
        public static string ImportFailed => GetString("ImportFailed", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Сохранение изменений.
        /// </summary>
        public static string ModelSaving => GetString("ModelSaving", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Получение версии модели пользователя.
        /// </summary>
        public static string GettingUserModel => GetString("GettingUserModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Получение версии стандартной модели пользователя.
        /// </summary>
        public static string GettingUserStandardModel => GetString("GettingUserStandardModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Получение версии стандартной модели после обновления.
        /// </summary>
        public static string GettingTargetStandardModel => GetString("GettingTargetStandardModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Сравнение моделей.
        /// </summary>
        public static string ComparingUserAndStandardModel => GetString("ComparingUserAndStandardModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Выполнение дополнительных сценариев обновления.
        /// </summary>
        public static string ExecutingAdditionalUpdateScenarios => GetString("ExecutingAdditionalUpdateScenarios", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Начало обновления.
        /// </summary>
        public static string ImportStart => GetString("ImportStart", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление модели успешно завершено.
        /// </summary>
        public static string ImportComplete => GetString("ImportComplete", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Стандартные данные.
        /// </summary>
        public static string UpdatingModelWithStandardModelData => GetString("UpdatingModelWithStandardModelData", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Компиляция скриптов.
        /// </summary>
        public static string BuildScriptsUpdatingModel => GetString("BuildScriptsUpdatingModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Сохранение изменений.
        /// </summary>
        public static string SavingUpdatingModel => GetString("SavingUpdatingModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Не был выполнен шаг сценария обновления: {stepName}. Причина: {Message}.
        /// </summary>
        public static string StepNotCompleted => GetString("StepNotCompleted", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Обновление модели невозможно. Обновите модель до последней версии.
        /// </summary>
        public static string ImportImpossible_UpdateModel => GetString("ImportImpossible_UpdateModel", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Версия текущего импортирующего файла настроек:.
        /// </summary>
        public static string TechModelVersion => GetString("TechModelVersion", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Действия нельзя выполнить, т.е. не совпадает.
        /// </summary>
        public static string ThisVersionNotEqualCurrentModelVersion => GetString("ThisVersionNotEqualCurrentModelVersion", string.Empty);
        
        /// <summary>
        ///  Looks up a localized string similar to Действие нельзя выполнить. Версия файла настроек:.
        /// </summary>
        public static string IntegrityOfDataCorrupted => GetString("IntegrityOfDataCorrupted", string.Empty);
          
        /// <summary>
        ///  Looks up a localized string similar to Версия текущего хранилища:.
        /// </summary>
        public static string DistributiveModelFileVersion => GetString("DistributiveModelFileVersion", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to AdminTask_RestoreReportBuilderConfiguration.
        /// </summary>
        public static string RestoreReportBuilderConfigurationAction => GetString("RestoreReportBuilderConfigurationAction", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Can&apos;t restore report builder configuration from file.
        /// </summary>
        public static string CantRestoreReportBuilderConfiguration => GetString("CantRestoreReportBuilderConfiguration", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Saving report builder configuration..
        /// </summary>
        public static string SavingReportBuilderConfiguration => GetString("SavingReportBuilderConfiguration", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Downloading report builder configuration from file..
        /// </summary>
        public static string DownloadReportBuilderConfigurationFromFile => GetString("DownloadReportBuilderConfigurationFromFile", string.Empty);

        /// <summary>
        ///  Looks up a localized string similar to Distributive report builder configuration file not found..
        /// </summary>
        public static string DistributiveReportBuilderConfigurationFileNotFound => GetString("DistributiveReportBuilderConfigurationFileNotFound", string.Empty);
    }
}
